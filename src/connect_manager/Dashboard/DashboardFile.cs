using Newtonsoft.Json;
using System.Collections.Generic;

namespace GarviTor.Connect.Dashboard
{
    /// <summary>
    /// Used to show users key metrics about processed / collected data, helping them determine the quality of the output.
    /// </summary>
    public class DashboardFile
    {
        /// <summary>
        /// Required as the first element in the json file. Provides information about the creating system and what
        /// product version produced the file (if applicable)
        /// </summary>
        [JsonProperty(PropertyName = "metadata")]
        public DashboardMetaData MetaData { get; set; }
        /// <summary>
        /// Optional attribute to suggest a 'page layout' of charts on the dashboard.
        /// </summary>
        [JsonProperty(PropertyName = "layoutHints")]
        public DashboardLayout LayoutHints { get; set; }
        /// <summary>
        /// The charts to render. Currently only [@swimlane/ngx-charts] are supported for rendering
        /// </summary>
        [JsonProperty(PropertyName = "charts")]
        public List<NGXChart> Charts { get; set; }
    }
}
