using System;

namespace GarviTor.Maths.Quaternions
{
    /// <summary>
    /// Conversions between quaternions (w, x, y, z; Hamilton) and other rotation forms. Angles are in degrees.
    /// </summary>
    public static class QuaternionConversions
    {
        /// <summary>
        /// The quaternion of the rotation R = Rz(heading) * Ry(pitch) * Rx(roll).
        /// </summary>
        public static void QuaternionFromRPH(double roll, double pitch, double heading, out double qw, out double qx, out double qy, out double qz)
        {
            double halfRadians = Math.PI / 360.0;
            double cr = Math.Cos(roll * halfRadians), sr = Math.Sin(roll * halfRadians);
            double cp = Math.Cos(pitch * halfRadians), sp = Math.Sin(pitch * halfRadians);
            double ch = Math.Cos(heading * halfRadians), sh = Math.Sin(heading * halfRadians);

            qw = cr * cp * ch + sr * sp * sh;
            qx = sr * cp * ch - cr * sp * sh;
            qy = cr * sp * ch + sr * cp * sh;
            qz = cr * cp * sh - sr * sp * ch;
        }
    }
}
