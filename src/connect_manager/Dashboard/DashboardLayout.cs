using Newtonsoft.Json;

namespace GarviTor.Connect.Dashboard
{
    /// <summary>
    /// Suggested grid of charts on the dashboard.
    /// </summary>
    public class DashboardLayout
    {
        /// <summary>
        /// Number of rows of charts
        /// </summary>
        [JsonProperty(PropertyName = "rows")]
        public int Rows { get; set; }
        /// <summary>
        /// Number of columns of charts
        /// </summary>
        [JsonProperty(PropertyName = "cols")]
        public int Columns { get; set; }
    }
}
