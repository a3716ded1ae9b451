using System.Collections.Generic;

namespace GarviTor.Utilities.Collections
{
    /// <summary>
    /// Extensions for lists.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// True for a null list or one with no items.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IList<T> list) => list == null || list.Count == 0;
    }
}
