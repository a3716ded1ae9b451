using MathNet.Numerics.LinearAlgebra;
using Newtonsoft.Json;
using GarviTor.Maths.Extensions;

namespace GarviTor.Spatial.DataStructures
{
    /// <summary>
    /// A position with an optional orientation, as roll, pitch and heading (degrees) and/or a quaternion.
    /// </summary>
    public class PoseData
    {
        /// <summary>
        /// X position
        /// </summary>
        [JsonProperty(PropertyName = "x")]
        public double X { get; set; }

        /// <summary>
        /// Y position
        /// </summary>
        [JsonProperty(PropertyName = "y")]
        public double Y { get; set; }

        /// <summary>
        /// Z position
        /// </summary>
        [JsonProperty(PropertyName = "z")]
        public double Z { get; set; }

        /// <summary>
        /// Rotation about X in degrees
        /// </summary>
        [JsonProperty(PropertyName = "roll", NullValueHandling = NullValueHandling.Ignore)]
        public double? Roll { get; set; }

        /// <summary>
        /// Rotation about Y in degrees
        /// </summary>
        [JsonProperty(PropertyName = "pitch", NullValueHandling = NullValueHandling.Ignore)]
        public double? Pitch { get; set; }

        /// <summary>
        /// Rotation about Z in degrees
        /// </summary>
        [JsonProperty(PropertyName = "heading", NullValueHandling = NullValueHandling.Ignore)]
        public double? Heading { get; set; }

        /// <summary>
        /// Quaternion W
        /// </summary>
        [JsonProperty(PropertyName = "qw", NullValueHandling = NullValueHandling.Ignore)]
        public double? QW { get; set; }

        /// <summary>
        /// Quaternion X
        /// </summary>
        [JsonProperty(PropertyName = "qx", NullValueHandling = NullValueHandling.Ignore)]
        public double? QX { get; set; }

        /// <summary>
        /// Quaternion Y
        /// </summary>
        [JsonProperty(PropertyName = "qy", NullValueHandling = NullValueHandling.Ignore)]
        public double? QY { get; set; }

        /// <summary>
        /// Quaternion Z
        /// </summary>
        [JsonProperty(PropertyName = "qz", NullValueHandling = NullValueHandling.Ignore)]
        public double? QZ { get; set; }

        /// <summary>
        /// Create an empty pose
        /// </summary>
        public PoseData()
        { }

        /// <summary>
        /// Copy a pose
        /// </summary>
        public PoseData(PoseData pose)
            : this(pose.X, pose.Y, pose.Z, pose.Roll, pose.Pitch, pose.Heading, pose.QW, pose.QX, pose.QY, pose.QZ)
        { }

        /// <summary>
        /// Create a pose
        /// </summary>
        public PoseData(double x, double y, double z, double? roll, double? pitch, double? heading, double? qw, double? qx, double? qy, double? qz)
        {
            X = x;
            Y = y;
            Z = z;
            Roll = roll;
            Pitch = pitch;
            Heading = heading;
            QW = qw;
            QX = qx;
            QY = qy;
            QZ = qz;
        }

        /// <summary>
        /// The pose moved by the 4x4 transformation [R t; 0 1]: position R * p + t, orientation R * R(pose), given both as
        /// quaternion and as roll, pitch and heading.
        /// </summary>
        public static PoseData operator *(Matrix<double> transformationMatrix, PoseData pose)
        {
            var moved = transformationMatrix * Transformations.Transformations.CreateTransformationMatrix(pose);
            moved.ToRPH(out double roll, out double pitch, out double heading);
            moved.ToQuaternion(out double qw, out double qx, out double qy, out double qz);
            return new PoseData(moved[0, 3], moved[1, 3], moved[2, 3], roll, pitch, heading, qw, qx, qy, qz);
        }
    }
}
