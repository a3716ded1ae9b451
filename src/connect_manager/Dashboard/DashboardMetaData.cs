using GarviTor.General.Extensions;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace GarviTor.Connect.Dashboard
{
    public class DashboardMetaData
    {
        /// <summary>
        /// Required. Allows for different formats of outputs in the future.
        /// </summary>
        [JsonProperty(PropertyName = "format")]
        public string Format { get { return "gs-chart"; } }
        /// <summary>
        /// Required. Denotes the version of the format schema.
        /// </summary>
        [JsonProperty(PropertyName = "version")]
        public int Version { get { return 1; } }
        /// <summary>
        /// For display title
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        /// <summary>
        /// For display subtitle / description if required
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }
        /// <summary>
        /// Details about the platform / version that generated the dashboard.
        /// </summary>
        [JsonProperty(PropertyName = "source")]
        public DashboardDataSource Source { get; set; }
    }

    public class DashboardDataSource
    {
        /// <summary>
        /// Suffixed with exe
        /// </summary>
        [JsonProperty(PropertyName = "product")]
        public string Product { get { return Path.GetFileName(Assembly.GetEntryAssembly().CodeBase); } }
        /// <summary>
        /// Number of seconds since epoch when the file was created
        /// </summary>
        [JsonProperty(PropertyName = "time")]
        public string Time { get{ return DateTime.Now.ToUnixSeconds().ToString("0.000");} }
        /// <summary>
        /// The version of the product. If the product was Monitor at version 1.2.0.0 this would be set to "1.2.0.0"
        /// </summary>
        [JsonProperty(PropertyName = "productVersion")]
        public string ProductVersion { get { return FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion; } }
    }
}
