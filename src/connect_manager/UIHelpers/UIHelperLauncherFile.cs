using GarviTor.General.Extensions;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using GarviTor.General.JsonUtilities;
using GarviTor.Connect.Common;

namespace GarviTor.Connect.UIHelpers
{
    /// <summary>
    /// Launcher file for applications that Connect launches to do something (e.g. remote control or resegment).
    /// The launcher file will be what connect uses to direct how to launch the application. Also functions
    /// as an audit trail in that it can be persisted alongside the output file from the application.
    /// </summary>
    public class UIHelperLauncherFile<T>
    {
        public enum FileVersion
        {
            [Description("1.0")] V1Point0
        }

        /// <summary>
        /// Info about the launcher file.
        /// </summary>
        [JsonProperty(PropertyName = "metadata")]
        [JsonRequired]
        public UIHelperLauncherMetadata Metadata { get; set; }

        /// <summary>
        /// Options that are for the application that is going to be launched.
        /// </summary>
        [JsonProperty(PropertyName = "options")]
        public T Options { get; set; }

        /// <summary>
        /// Specifies the path of the file that the output of the UI Helper should be written to. This will be the same as the path of the
        /// launcher file that Connect will read to get the result of the process that was launched.
        /// </summary>
        [JsonProperty(PropertyName = "outputFilePath")]
        public string OutputFilePath { get; set; }

        /// <summary>
        /// Read the launcher file in to get the UI helper options.
        /// </summary>
        /// <param name="fileToRead">File to read</param>
        /// <param name="errorMessage">Error message if something went wrong</param>
        public static UIHelperLauncherFile<T> Read(string fileToRead, out string errorMessage)
        {
            var launcherFile = JsonFileIO<UIHelperLauncherFile<T>>.ReadFromFile(fileToRead, "Connect UI helper", out errorMessage);
            if (!string.IsNullOrEmpty(errorMessage) || launcherFile == null)
            {
                return null;
            }

            if (launcherFile.Metadata == null)
            {
                errorMessage = "No metadata in the UI helper launcher file.";
                return null;
            }

            var fileVersion = FileVersion.V1Point0;
            if (!launcherFile.Metadata.Version.EnumValueFromDescription(ref fileVersion))
            {
                errorMessage = "Could not recognise the file version: " + launcherFile.Metadata.Version + ".";
                return null;
            }

            return launcherFile;
        }
    }

    /// <summary>
    /// Metadata about the launcher file that launches a UI helper
    /// </summary>
    public class UIHelperLauncherMetadata : JsonMetadata
    {
        private const string s_Format = "connect_ui_helper";
        private const string s_Version = "1.0";
        private const string s_Name = "";
        private const string s_Description = "UI helper";

        /// <summary>
        /// Name of the 'helper' that the Connect process should launch in order to perform the task it needs.
        /// </summary>
        [JsonProperty(PropertyName = "targetHelper")]
        public string TargetHelper { get; set; }

        /// <summary>
        /// Extension(s) of files that are accepted to be output from the task that the UI helper was launched.
        /// E.g. SRX to export, LGF to remote control.
        /// </summary>
        [JsonProperty(PropertyName = "acceptedOutputExtensions")]
        public List<string> AcceptedOutputExtensions { get; set; }

        /// <summary>
        /// Create an instance
        /// </summary>
        public UIHelperLauncherMetadata() : base(s_Format, s_Version, s_Name, s_Description)
        {
        }

        /// <summary>
        /// Validate the metadata, ensuring it's in the correct format for the current version.
        /// </summary>
        /// <param name="metadata">The metadata to validate.</param>
        /// <param name="errorMessage">Error message.</param>
        public static bool Validate(UIHelperLauncherMetadata metadata, out string errorMessage)
        {
            //Check version
            if (metadata.Version != s_Version)
            {
                errorMessage = "Launcher file version is " + metadata.Version + " but should be 1.0.";
                return false;
            }

            //Check format
            if (metadata.Format != s_Format)
            {
                errorMessage = "Launcher file format is '" + metadata.Format + "' but should be 'connect_ui_helper'.";
                return false;
            }

            errorMessage = "";
            return true;
        }
    }
}
