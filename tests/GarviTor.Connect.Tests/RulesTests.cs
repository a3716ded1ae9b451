/*
 * Checks path, enum-description, time and rotation helpers against hand-worked cases. Path cases
 * cover relative paths, including ones across drives, and common parent folders. Description cases
 * go both ways. Time cases cover UTC and local values. Rotation cases tie quaternions,
 * roll/pitch/heading and 4x4 pose matrices together, including the rotation read back from a moved
 * pose.
 */
using System;
using System.Linq;
using GarviTor.General.Extensions;
using GarviTor.Maths.Quaternions;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.Transformations;
using GarviTor.Utilities.FileHandling;
using MathNet.Numerics.LinearAlgebra;
using Xunit;
using static GarviTor.Connect.Viewer.ConnectImagePoseFile;

namespace GarviTor.Connect.Tests
{
    public class RulesTests
    {
        [Fact]
        public void RelativePathsAndCommonFolder()
        {
            // A trailing separator marks the base as a folder, so only the segments below it
            // remain, with forward slashes.
            Assert.Equal("sub/a.jpg", @"C:\d\img\sub\a.jpg".UniversalRelativePathFrom(@"C:\d\img\"));
            // The base ends in a file name, so the path starts from C:\d\out: up one level, then
            // into img.
            Assert.Equal("../img", @"C:\d\img".UniversalRelativePathFrom(@"C:\d\out\cal.gs-vision"));
            Assert.Equal("a.jpg", "/d/img/a.jpg".UniversalRelativePathFrom(@"/d/img\"));
            // Different drives share no root, so the full path comes back with forward slashes.
            Assert.Equal("D:/x/a.jpg", @"D:\x\a.jpg".UniversalRelativePathFrom(@"C:\d\"));

            Assert.Equal(@"C:\d\img", FileUtilities.CommonParentFolder(new[] { @"C:\d\img\a.jpg", @"C:\d\img\sub\b.jpg" }));
            // Folders match by whole segments: img and image share the letters im, but the only
            // shared folder is /d.
            Assert.Equal("/d", FileUtilities.CommonParentFolder(new[] { "/d/img/a.jpg", "/d/image/b.jpg" }));
            // Different roots and an empty list both give an empty string.
            Assert.Equal("", FileUtilities.CommonParentFolder(new[] { @"C:\a.jpg", @"D:\b.jpg" }));
            Assert.Equal("", FileUtilities.CommonParentFolder(new string[0]));
        }

        [Fact]
        public void DescriptionsAndTimes()
        {
            Assert.Equal("cameraCalibrated", Frame.CameraCalibrated.Description());
            Assert.Equal("ZYX", RPHOrder.ZYX.Description());

            var frame = Frame.Traj;
            Assert.True("zebTraj".EnumValueFromDescription(ref frame));
            Assert.Equal(Frame.ZebTraj, frame);
            Assert.False("Camera".EnumValueFromDescription(ref frame));
            Assert.False(((string)null).EnumValueFromDescription(ref frame));
            // A failed lookup returns false and leaves the ref value as it was, here the ZebTraj
            // set above.
            Assert.Equal(Frame.ZebTraj, frame);

            // One minute and 30.5 seconds after the epoch gives 90.5, keeping the fraction.
            Assert.Equal(90.5, new DateTime(1970, 1, 1, 0, 1, 30, 500, DateTimeKind.Utc).ToUnixSeconds());
            var local = new DateTime(2026, 7, 1, 12, 0, 0, DateTimeKind.Local);
            // A local time is shifted by its UTC offset first, matching DateTimeOffset.
            Assert.Equal(new DateTimeOffset(local).ToUnixTimeSeconds(), local.ToUnixSeconds());
        }

        [Fact]
        public void RotationsFollowTheConventions()
        {
            double half = Math.Sqrt(0.5);
            QuaternionConversions.QuaternionFromRPH(0, 0, 90, out double qw, out double qx, out double qy, out double qz);
            // Heading 90 is a turn about z: w = cos 45°, z = sin 45°.
            Assert.Equal(new[] { half, 0, 0, half }, new[] { qw, qx, qy, qz }, NearComparer.Instance);
            QuaternionConversions.QuaternionFromRPH(90, 0, 0, out qw, out qx, out qy, out qz);
            Assert.Equal(new[] { half, half, 0, 0 }, new[] { qw, qx, qy, qz }, NearComparer.Instance);

            // R = Rz(heading) * Ry(pitch) * Rx(roll): roll 90 then heading 90 takes x to y and y to z.
            var matrix = Transformations.CreateTransformationMatrix(new PoseData(1, 2, 3, 90, 0, 90, null, null, null, null));
            // Column-major order over the top three rows lists the images of x, y and z, then the
            // translation 1, 2, 3.
            Assert.Equal(new double[] { 0, 1, 0, 0, 0, 1, 1, 0, 0, 1, 2, 3 }, matrix.SubMatrix(0, 3, 0, 4).ToColumnMajorArray(), NearComparer.Instance);
            // The quaternion wins over roll, pitch and heading; with neither the rotation is identity.
            var translation = Matrix<double>.Build.DenseIdentity(4);
            translation.SetColumn(3, new[] { 1.0, 2, 3, 1 });
            Assert.Equal(translation, Transformations.CreateTransformationMatrix(new PoseData(1, 2, 3, 0, 0, 90, 1, 0, 0, 0)));
            Assert.Equal(translation, Transformations.CreateTransformationMatrix(new PoseData(1, 2, 3, null, null, null, null, null, null, null)));

            // A moved pose carries the quaternion and roll, pitch, heading of its rotation, for rotations of any size.
            foreach (var (roll, pitch, heading) in new[] { (10.0, 20.0, 30.0), (180.0, 0.0, 0.0), (0.0, 180.0, 0.0), (0.0, 0.0, 180.0) })
            {
                var moved = Matrix<double>.Build.DenseIdentity(4) * new PoseData(0, 0, 0, roll, pitch, heading, null, null, null, null);
                QuaternionConversions.QuaternionFromRPH(roll, pitch, heading, out qw, out qx, out qy, out qz);
                // A dot product of magnitude 1 means the same rotation, since q and -q agree; the
                // 180-degree cases rely on that.
                Assert.Equal(1.0, Math.Abs(qw * moved.QW.Value + qx * moved.QX.Value + qy * moved.QY.Value + qz * moved.QZ.Value), 9);
            }
            var rotated = Matrix<double>.Build.DenseIdentity(4) * new PoseData(0, 0, 0, 10, 20, 30, null, null, null, null);
            // Moderate angles come back exactly, not as some equivalent set of angles.
            Assert.Equal(new[] { 10.0, 20, 30 }, new[] { rotated.Roll.Value, rotated.Pitch.Value, rotated.Heading.Value }, NearComparer.Instance);
        }
    }
}
