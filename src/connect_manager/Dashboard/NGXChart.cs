using Newtonsoft.Json;
using System.Collections.Generic;

namespace GarviTor.Connect.Dashboard
{
    /// <summary>
    /// Chart that is set up to be rendered using the angular package https://github.com/swimlane/ngx-charts
    /// </summary>
    public class NGXChart
    {
        /// <summary>
        /// Meatadata about what the chart shows
        /// </summary>
        [JsonProperty(PropertyName = "metadata")]
        public NGXChartMetaData Metadata { get; set; }
        /// <summary>
        /// The actual data to show in the chart
        /// </summary>
        [JsonProperty(PropertyName = "data")]
        public List<NGXChartSeries> SeriesCollection { get; set; }
    }

    /// <summary>
    /// Metadata that controls how the NGX chart will be displayed    
    /// </summary>
    public class NGXChartMetaData
    {
        /// <summary>
        /// The type of chart to display, can be chosen from NGXChartTypes
        /// </summary>
        [JsonProperty(PropertyName = "chartType")]
        public string ChartType { get; set; }
        /// <summary>
        /// Title to show in the chart
        /// </summary>
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }
        /// <summary>
        /// Description of the chart axes
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }
    }

    /// <summary>
    /// A named series of points in the NGX chart
    /// </summary>
    public class NGXChartSeries
    {
        /// <summary>
        /// Name of the series
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        /// <summary>
        /// The points to show on the graph
        /// </summary>
        [JsonProperty(PropertyName = "series")]
        public List<NGXDataPoint> Points { get; set; }
    }

    public class NGXDataPoint
    {
        /// <summary>
        /// For barcharts and linecharts
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        /// <summary>
        /// For bubble charts
        /// </summary>
        [JsonProperty(PropertyName = "x", NullValueHandling = NullValueHandling.Ignore)]
        public double? XPosition { get; set; }
        /// <summary>
        /// For bubble charts. For linecharts
        /// </summary>
        [JsonProperty(PropertyName = "y", NullValueHandling = NullValueHandling.Ignore)]
        public double? YPosition { get; set; }
        /// <summary>
        /// For bubble charts
        /// </summary>
        [JsonProperty(PropertyName = "r", NullValueHandling = NullValueHandling.Ignore)]
        public double? Radius { get; set; }
        /// <summary>
        /// For barcharts value = same value as y
        /// </summary>
        [JsonProperty(PropertyName = "value", NullValueHandling = NullValueHandling.Ignore)]
        public double? Value { get; set; }
    }
}
