using System;
using System.Linq;

namespace GarviTor.General.Extensions
{
    /// <summary>
    /// Extensions for file and folder paths written with either '\' or '/' separators.
    /// </summary>
    public static class PathExtensions
    {
        /// <summary>
        /// The path relative to basePath, with '/' separators. A basePath that ends in a separator is a folder; otherwise it is
        /// a file and the path is taken from its folder. Where the two share no root the path itself is returned, with '/'.
        /// </summary>
        public static string UniversalRelativePathFrom(this string path, string basePath)
        {
            string universalPath = path.Replace('\\', '/');
            string universalBase = basePath.Replace('\\', '/');
            int baseFolderEnd = universalBase.LastIndexOf('/');
            if (baseFolderEnd < 0)
            {
                return universalPath;
            }

            string[] pathParts = universalPath.Split('/');
            string[] baseParts = universalBase.Substring(0, baseFolderEnd).Split('/');
            if (pathParts[0] != baseParts[0])
            {
                return universalPath;
            }

            int shared = 1;
            while (shared < pathParts.Length && shared < baseParts.Length && pathParts[shared] == baseParts[shared])
            {
                shared++;
            }
            return String.Join("/", Enumerable.Repeat("..", baseParts.Length - shared).Concat(pathParts.Skip(shared)));
        }
    }
}
