namespace GarviTor.Spatial
{
    /// <summary>
    /// A point in geographic X, Y, Z coordinates.
    /// </summary>
    public class GeoXYZDataPoint
    {
        /// <summary>
        /// X coordinate
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Y coordinate
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// Z coordinate
        /// </summary>
        public double Z { get; set; }

        /// <summary>
        /// Create a point
        /// </summary>
        public GeoXYZDataPoint(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
