using System;
using System.IO;
using System.Linq;

namespace GarviTor.Utilities.FileHandling
{
    /// <summary>
    /// Helpers for file paths.
    /// </summary>
    public static class FileUtilities
    {
        private static readonly char[] s_Separators = { '\\', '/' };

        /// <summary>
        /// The deepest folder holding every file, without a trailing separator and in the paths' own separators.
        /// "" for no paths or no common folder.
        /// </summary>
        public static string CommonParentFolder(string[] filePaths)
        {
            if (filePaths == null || filePaths.Length == 0)
            {
                return "";
            }

            string commonFolder = ParentFolder(filePaths[0]);
            foreach (string filePath in filePaths.Skip(1))
            {
                while (commonFolder.Length > 0 && !IsInFolder(filePath, commonFolder))
                {
                    commonFolder = ParentFolder(commonFolder);
                }
            }
            return commonFolder;
        }

        /// <summary>
        /// True when the path is set and its folder exists; otherwise false with a message naming the file description.
        /// </summary>
        public static bool ValidateFilePath(string filePath, string fileDescription, ref string errorMessage)
        {
            if (String.IsNullOrEmpty(filePath))
            {
                errorMessage = "No " + fileDescription + " file path specified.";
                return false;
            }

            string folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
            if (!Directory.Exists(folder))
            {
                errorMessage = "The folder for the " + fileDescription + " file does not exist: " + folder;
                return false;
            }
            return true;
        }

        private static string ParentFolder(string path) => path.Substring(0, Math.Max(0, path.LastIndexOfAny(s_Separators)));

        private static bool IsInFolder(string path, string folder) =>
            path.Length > folder.Length && path.StartsWith(folder, StringComparison.Ordinal) && s_Separators.Contains(path[folder.Length]);
    }
}
