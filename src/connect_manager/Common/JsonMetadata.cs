using GarviTor.General.Extensions;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace GarviTor.Connect.Common
{
    /// <summary>
    /// The first attribute in JSON files should be a metadata attribute that informs the receiver how to read the file.
    /// E.g., at the very least the metadata should inform a reader what version of the file is, what product wrote out the
    /// file, and even what dates the file was first started, last updated.
    /// </summary>
    public class JsonMetadata
    {
        /// <summary>
        /// Format of the file
        /// </summary>
        [JsonProperty(PropertyName = "format", Required = Required.Always)]
        public string Format { get; set; }

        /// <summary>
        /// Version of this format
        /// </summary>
        [JsonProperty(PropertyName = "version", Required = Required.Always)]
        public string Version { get; set; }

        /// <summary>
        /// Optional single name that identifies the Session. Primarily for file identification.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Description of what the session contains. Optional.
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// Unix time in seconds from when the file was created.
        /// </summary>
        [JsonProperty(PropertyName = "createdTime")]
        public int CreatedTime { get; set; }

        /// <summary>
        /// Information about the software / hardware that wrote out the file
        /// </summary>
        [JsonProperty(PropertyName = "source")]
        public Source Source { get; set; }

        /// <summary>
        /// Create an instance
        /// </summary>
        public JsonMetadata(string format, string version, string name, string description)
        {
            Format = format;
            Version = version;
            Name = name;
            Description = description;
            CreatedTime = (int)DateTime.Now.ToUnixSeconds();
            Source = new Source();
        }
    }

    public class Source
    {
        [JsonProperty(PropertyName = "product")]
        public string Product { get { return Path.GetFileName(Assembly.GetEntryAssembly().CodeBase); } }
        [JsonProperty(PropertyName = "productVersion")]
        public string ProductVersion { get { return FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion; } }
    }
}
