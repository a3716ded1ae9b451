/*
 * Lets tests compare sequences of doubles within an absolute tolerance instead of by exact
 * equality.
 */
using System;
using System.Collections.Generic;

namespace GarviTor.Connect.Tests
{
    /// <summary>
    /// Compares computed doubles to within 1e-9.
    /// </summary>
    internal class NearComparer : IEqualityComparer<double>
    {
        public static NearComparer Instance { get; } = new NearComparer();

        public bool Equals(double x, double y) => Math.Abs(x - y) < 1e-9;

        /// <summary>
        /// A constant hash keeps near-equal values from landing in different buckets.
        /// </summary>
        public int GetHashCode(double value) => 0;
    }
}
