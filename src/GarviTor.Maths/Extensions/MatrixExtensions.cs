/*
 * Recovers orientation from the upper-left 3x3 of a transformation matrix, as roll, pitch and
 * heading in degrees or as a quaternion. Only indices 0 to 2 are read, so the translation column
 * is ignored. PoseData's operator * calls both methods on the product matrix.
 */
using System;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Maths.Extensions
{
    /// <summary>
    /// Extensions that read the rotation part (upper left 3x3) of a transformation matrix. Angles are in degrees.
    /// </summary>
    public static class MatrixExtensions
    {
        /// <summary>
        /// Roll, pitch and heading of the rotation, for R = Rz(heading) * Ry(pitch) * Rx(roll).
        /// </summary>
        public static void ToRPH(this Matrix<double> matrix, out double roll, out double pitch, out double heading)
        {
            double degrees = 180.0 / Math.PI;
            // For this order R[2,1] = cos(pitch)sin(roll) and R[2,2] = cos(pitch)cos(roll). At
            // pitch ±90 both are near zero, so roll and heading cannot be told apart.
            roll = Math.Atan2(matrix[2, 1], matrix[2, 2]) * degrees;
            // R[2,0] = -sin(pitch). Clamping keeps rounding just past ±1 from making Asin return
            // NaN, and pitch lies in [-90, 90].
            pitch = -Math.Asin(Math.Clamp(matrix[2, 0], -1.0, 1.0)) * degrees;
            heading = Math.Atan2(matrix[1, 0], matrix[0, 0]) * degrees;
        }

        /// <summary>
        /// The unit quaternion (w, x, y, z) of the rotation.
        /// </summary>
        public static void ToQuaternion(this Matrix<double> matrix, out double qw, out double qx, out double qy, out double qz)
        {
            // The trace equals 4qw² - 1, so trace > 0 means |qw| > 0.5 and s is well away from
            // zero; for the identity, s = 4 and qw = 1.
            double trace = matrix[0, 0] + matrix[1, 1] + matrix[2, 2];
            if (trace > 0)
            {
                double s = 2.0 * Math.Sqrt(1.0 + trace);
                qw = s / 4;
                qx = (matrix[2, 1] - matrix[1, 2]) / s;
                qy = (matrix[0, 2] - matrix[2, 0]) / s;
                qz = (matrix[1, 0] - matrix[0, 1]) / s;
            }
            else if (matrix[0, 0] > matrix[1, 1] && matrix[0, 0] > matrix[2, 2])
            {
                double s = 2.0 * Math.Sqrt(1.0 + matrix[0, 0] - matrix[1, 1] - matrix[2, 2]);
                qw = (matrix[2, 1] - matrix[1, 2]) / s;
                qx = s / 4;
                qy = (matrix[0, 1] + matrix[1, 0]) / s;
                qz = (matrix[0, 2] + matrix[2, 0]) / s;
            }
            else if (matrix[1, 1] > matrix[2, 2])
            {
                double s = 2.0 * Math.Sqrt(1.0 + matrix[1, 1] - matrix[0, 0] - matrix[2, 2]);
                qw = (matrix[0, 2] - matrix[2, 0]) / s;
                qx = (matrix[0, 1] + matrix[1, 0]) / s;
                qy = s / 4;
                qz = (matrix[1, 2] + matrix[2, 1]) / s;
            }
            else
            {
                double s = 2.0 * Math.Sqrt(1.0 + matrix[2, 2] - matrix[0, 0] - matrix[1, 1]);
                qw = (matrix[1, 0] - matrix[0, 1]) / s;
                qx = (matrix[0, 2] + matrix[2, 0]) / s;
                qy = (matrix[1, 2] + matrix[2, 1]) / s;
                qz = s / 4;
            }
        }
    }
}
