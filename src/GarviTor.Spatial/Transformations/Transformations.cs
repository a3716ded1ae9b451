using MathNet.Numerics.LinearAlgebra;
using GarviTor.Maths.Quaternions;
using GarviTor.Spatial.DataStructures;

namespace GarviTor.Spatial.Transformations
{
    /// <summary>
    /// Builds 4x4 homogeneous transformation matrices [R t; 0 1].
    /// </summary>
    public static class Transformations
    {
        /// <summary>
        /// The pose's transformation: t from X, Y, Z; R from the quaternion when it is set, else from roll, pitch and heading
        /// when they are set, else identity.
        /// </summary>
        public static Matrix<double> CreateTransformationMatrix(PoseData pose)
        {
            if (pose.QW.HasValue && pose.QX.HasValue && pose.QY.HasValue && pose.QZ.HasValue)
            {
                return CreateTransformationMatrix(pose.QW.Value, pose.QX.Value, pose.QY.Value, pose.QZ.Value, pose.X, pose.Y, pose.Z);
            }
            if (pose.Roll.HasValue && pose.Pitch.HasValue && pose.Heading.HasValue)
            {
                QuaternionConversions.QuaternionFromRPH(pose.Roll.Value, pose.Pitch.Value, pose.Heading.Value, out double qw, out double qx, out double qy, out double qz);
                return CreateTransformationMatrix(qw, qx, qy, qz, pose.X, pose.Y, pose.Z);
            }
            return CreateTransformationMatrix(pose.X, pose.Y, pose.Z);
        }

        /// <summary>
        /// Rotation from the unit quaternion (qw, qx, qy, qz), translation (x, y, z).
        /// </summary>
        public static Matrix<double> CreateTransformationMatrix(double qw, double qx, double qy, double qz, double x, double y, double z)
        {
            return Matrix<double>.Build.DenseOfArray(new[,]
            {
                { 1 - 2 * (qy * qy + qz * qz), 2 * (qx * qy - qw * qz), 2 * (qx * qz + qw * qy), x },
                { 2 * (qx * qy + qw * qz), 1 - 2 * (qx * qx + qz * qz), 2 * (qy * qz - qw * qx), y },
                { 2 * (qx * qz - qw * qy), 2 * (qy * qz + qw * qx), 1 - 2 * (qx * qx + qy * qy), z },
                { 0, 0, 0, 1.0 }
            });
        }

        /// <summary>
        /// Translation (x, y, z) alone.
        /// </summary>
        public static Matrix<double> CreateTransformationMatrix(double x, double y, double z)
        {
            return CreateTransformationMatrix(1, 0, 0, 0, x, y, z);
        }
    }
}
