using System;
using System.IO;
using Newtonsoft.Json;

namespace GarviTor.General.JsonUtilities
{
    /// <summary>
    /// Reads JSON files into objects of type T.
    /// </summary>
    public static class JsonFileIO<T>
    {
        /// <summary>
        /// Read and deserialise the file. On failure returns default(T) and an error message naming the file description.
        /// </summary>
        public static T ReadFromFile(string filePath, string fileDescription, out string errorMessage)
        {
            if (!File.Exists(filePath))
            {
                errorMessage = "The " + fileDescription + " file does not exist: " + filePath;
                return default;
            }

            try
            {
                T contents = JsonConvert.DeserializeObject<T>(File.ReadAllText(filePath));
                errorMessage = "";
                return contents;
            }
            catch (Exception ex)
            {
                errorMessage = "Could not read the " + fileDescription + " file " + filePath + ": " + ex.Message;
                return default;
            }
        }
    }
}
