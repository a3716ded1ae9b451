/*
 * Tests for the gs-vision image pose file: writing each file version, reading files back and
 * checking their metadata, deriving the camera calibration matrix and the roll, pitch and heading
 * offsets, moving an image pose by a matrix, and refusing bad input with exact messages. Most
 * tests go through Write, which builds a file from fixed poses, or WriteAndRead, which also reads
 * it back. As a result, the calibration values every theory sees come from s_Shift and
 * s_Heading90.
 */
using System;
using System.IO;
using System.Linq;
using GarviTor.Connect.Viewer;
using GarviTor.General.Extensions;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.Transformations;
using MathNet.Numerics.LinearAlgebra;
using Newtonsoft.Json.Linq;
using Xunit;
using static GarviTor.Connect.Viewer.ConnectImagePoseFile;

namespace GarviTor.Connect.Tests
{
    public class ImagePoseFileTests : TempFolderTest
    {
        /// <summary>
        /// Zero position with both orientation forms set: roll, pitch and heading all zero, and the
        /// unit quaternion.
        /// </summary>
        private static readonly PoseData s_Identity = new PoseData(0, 0, 0, 0, 0, 0, 1, 0, 0, 0);
        /// <summary>
        /// A pure translation by (1, 2, 3) whose orientation fields are the identity, so it moves a
        /// point without turning it.
        /// </summary>
        private static readonly PoseData s_Shift = new PoseData(1, 2, 3, 0, 0, 0, 1, 0, 0, 0);
        /// <summary>
        /// Only roll, pitch and heading are set, so CreateTransformationMatrix builds the rotation
        /// from them: heading 90 gives qw = qz = cos 45° = √0.5, and the matrix turns (1, 0, 0)
        /// into (0, 1, 0).
        /// </summary>
        private static readonly PoseData s_Heading90 = new PoseData(0, 0, 0, 0, 0, 90, null, null, null, null);

        /// <summary>
        /// Writes Folder/out/cal.gs-vision for two images under Folder/images. The system calibration / translation is s_Shift,
        /// the calibration adjustment / offset rotation is s_Heading90.
        /// </summary>
        private bool Write(FileVersion version, Frame frame, out string filePath, out string errorMessage)
        {
            // The output sits in Folder/out while the images sit in Folder/images, so the written
            // image base path has to climb one level, as the ../images check expects.
            filePath = Path.Combine(Folder, "out", "cal.gs-vision");
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            // The second image lies in a sub-folder, so the common image folder is Folder/images
            // and that image's stored path keeps sub/.
            string[] images = { Path.Combine(Folder, "images", "a.jpg"), Path.Combine(Folder, "images", "sub", "b.jpg") };
            return WriteFile(filePath, version, "set", "cam", "1.2", "/data/scan.geoslam", frame,
                s_Shift, s_Heading90, s_Identity, RPHOrder.ZYX, s_Shift, s_Heading90,
                new[] { 1.0, 2.0 }, images, new[] { s_Shift, s_Heading90 }, out errorMessage);
        }

        /// <summary>
        /// Writes a file and reads it back, failing the calling test at whichever step returns
        /// false, and returns only the metadata that the calibration checks need.
        /// </summary>
        private ImagePoseFileMetadata WriteAndRead(FileVersion version, Frame frame)
        {
            Assert.True(Write(version, frame, out string filePath, out string errorMessage), errorMessage);
            Assert.True(ReadFile(filePath, out ImagePoseFileContents contents, out errorMessage), errorMessage);
            return contents.MetaData;
        }

        [Theory]
        [InlineData(FileVersion.V1Point0, "frame leverArm calibration", "")]
        [InlineData(FileVersion.V2Point0, "frame systemCalibration calibrationAdjustment", "")]
        [InlineData(FileVersion.V3Point0, "frame transformOperations", "rotation translate offsetRotation")]
        public void WriteFile_WritesEachVersion(FileVersion version, string systemKeys, string operations)
        {
            Assert.True(Write(version, Frame.Traj, out string filePath, out string errorMessage), errorMessage);

            JObject json = JObject.Parse(File.ReadAllText(filePath));
            JToken metadata = json["metadata"];
            Assert.Equal("gs-vision", (string)metadata["format"]);
            Assert.Equal(version.Description(), (string)metadata["version"]);
            // createdTime is compared with the clock within 60 seconds either side, since the
            // writer stamps it when writing.
            Assert.InRange((int)metadata["createdTime"], DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 60);
            Assert.Equal("scan.geoslam", (string)metadata["source"]["zebTraj"]);
            Assert.Equal("../images", (string)metadata["files"]["imageBasePath"]);
            Assert.Equal("traj", (string)metadata["system"]["frame"]);
            // Property order is checked as well as the names, so reordering the writer's fields
            // fails this test; versions without transformOperations give an empty operation list
            // on the next line.
            Assert.Equal(systemKeys, string.Join(" ", ((JObject)metadata["system"]).Properties().Select(x => x.Name)));
            Assert.Equal(operations, string.Join(" ", metadata["system"]["transformOperations"]?.Select(x => (string)x["operation"]) ?? Enumerable.Empty<string>()));

            // Image paths are stored relative to the base path with '/' separators.
            Assert.Equal(new[] { "a.jpg", "sub/b.jpg" }, json["images"].Select(x => (string)x["imagePath"]));
            Assert.Equal(2.0, (double)json["images"][1]["time"]);
            Assert.Equal(90.0, (double)json["images"][1]["heading"]);
            // The second image pose is s_Heading90, which has no quaternion, so no qw key is
            // written for it while heading is.
            Assert.Null(json["images"][1]["qw"]);
        }

        [Fact]
        public void ReadFile_ReadsAndChecksAFile()
        {
            // The mixed-case extension checks that the gs-vision extension test ignores letter
            // case.
            string filePath = Path.Combine(Folder, "scan.GS-Vision");
            File.WriteAllText(filePath, """
                { "metadata": { "format": "gs-vision", "version": "2.0", "system": { "frame": "camera",
                    "systemCalibration": { "x": 1, "y": 2, "z": 3 },
                    "calibrationAdjustment": { "x": 0, "y": 0, "z": 0, "roll": 4, "pitch": 5, "heading": 6 } } },
                  "images": [ { "imagePath": "a.jpg", "time": 1.5, "x": 7, "y": 8, "z": 9, "qw": 1, "qx": 0, "qy": 0, "qz": 0 } ] }
                """);

            Assert.True(HasAGSVisionExtension(filePath));
            Assert.False(HasAGSVisionExtension(Path.ChangeExtension(filePath, ".json")));
            Assert.True(IsValidGSVisionFile(filePath));
            Assert.True(ReadFile(filePath, out ImagePoseFileContents contents, out string errorMessage), errorMessage);
            Assert.True(GetVersionNumber(contents.MetaData, out FileVersion version, out errorMessage), errorMessage);
            Assert.Equal(FileVersion.V2Point0, version);
            Assert.True(ValidateCalibrationMetaData(contents.MetaData, version, out errorMessage), errorMessage);

            ImagePose image = Assert.Single(contents.ImagePoseData);
            // The image's own quaternion is read as given, and its missing roll stays null rather
            // than being derived from the quaternion.
            Assert.Equal(("a.jpg", 1.5, 7.0, 9.0, 1.0), (image.FileName, image.Time, image.X, image.Z, image.QW.Value));
            Assert.Null(image.Roll);
            Assert.Equal(6.0, contents.MetaData.SystemInfo.CalibrationAdjustment.Heading);
        }

        [Theory]
        [InlineData(FileVersion.V1Point0)]
        [InlineData(FileVersion.V2Point0)]
        [InlineData(FileVersion.V3Point0)]
        public void GetRPHOffsets_GivesTheCalibrationAdjustment(FileVersion version)
        {
            // Write stores s_Heading90 as the calibration adjustment for each version, as
            // offsetRotation in 3.0, so the offsets must come out as (0, 0, 90) whatever layout
            // the version uses.
            var metadata = WriteAndRead(version, Frame.ZebTraj);

            Assert.True(GetRPHOffsets(metadata, out double roll, out double pitch, out double heading, out string errorMessage), errorMessage);
            Assert.Equal((0.0, 0.0, 90.0), (roll, pitch, heading));
        }

        /// <summary>
        /// Expected points trace (1, 0, 0) through the calibration: translation (1, 2, 3) is
        /// applied first, giving (2, 2, 3), and the 90 degree heading then turns it into (-2, 2,
        /// 3). The zebTraj cases apply only the rotation, giving (0, 1, 0), while cameraCalibrated
        /// in 1.0 and camera in 3.0 leave the point where it is.
        /// </summary>
        [Theory]
        [InlineData(FileVersion.V1Point0, Frame.Traj, -2, 2, 3)]
        [InlineData(FileVersion.V2Point0, Frame.Camera, -2, 2, 3)]
        [InlineData(FileVersion.V2Point0, Frame.ZebTraj, 0, 1, 0)]
        [InlineData(FileVersion.V1Point0, Frame.CameraCalibrated, 1, 0, 0)]
        [InlineData(FileVersion.V3Point0, Frame.Camera, 1, 0, 0)]
        [InlineData(FileVersion.V3Point0, Frame.Traj, -2, 2, 3)]
        [InlineData(FileVersion.V3Point0, Frame.ZebTraj, 0, 1, 0)]
        public void GetCameraCalibrationMatrix_MovesAPointByTheCalibration(FileVersion version, Frame frame, double x, double y, double z)
        {
            var metadata = WriteAndRead(version, frame);

            Assert.True(metadata.GetCameraCalibrationMatrix(out Matrix<double> matrix, out string errorMessage), errorMessage);
            var moved = matrix * Vector<double>.Build.DenseOfArray(new[] { 1.0, 0, 0, 1 });
            Assert.Equal(new[] { x, y, z, 1 }, moved, NearComparer.Instance);
        }

        [Fact]
        public void ImagePose_IsMovedByATransformationMatrix()
        {
            var imagePose = new ImagePose("a.jpg", 1.5, new PoseData(1, 0, 0, 0, 0, 0, 1, 0, 0, 0));
            // The matrix turns 90 degrees about Z and then lifts by 1, so position (1, 0, 0) goes
            // to (0, 1, 1) and the identity orientation becomes heading 90, with quaternion (√0.5,
            // 0, 0, √0.5).
            var matrix = Transformations.CreateTransformationMatrix(new PoseData(0, 0, 1, 0, 0, 90, null, null, null, null));

            ImagePose moved = matrix * imagePose;

            Assert.Equal(("a.jpg", 1.5), (moved.FileName, moved.Time));
            Assert.Equal(new[] { 0, 1, 1, 0, 0, 90, Math.Sqrt(0.5), 0, 0, Math.Sqrt(0.5) },
                new[] { moved.X, moved.Y, moved.Z, moved.Roll.Value, moved.Pitch.Value, moved.Heading.Value, moved.QW.Value, moved.QX.Value, moved.QY.Value, moved.QZ.Value },
                NearComparer.Instance);
        }

        [Fact]
        public void WriteFile_RefusesBadInput()
        {
            string filePath = Path.Combine(Folder, "x.gs-vision");
            string[] images = { Path.Combine(Folder, "a.jpg") };
            // Local helper that calls WriteV1or2File with empty descriptive strings and s_Shift
            // for every pose, so each case varies only the path, version, frame, times and image
            // paths.
            bool Write(string file, FileVersion version, Frame frame, double[] times, string[] imagePaths, out string errorMessage) =>
                WriteV1or2File(file, version, "", "", "", "", frame, s_Shift, s_Shift, times, imagePaths, new[] { s_Shift }, out errorMessage);

            // Cases follow the checks they hit: empty path, a frame unsupported in 3.0, no images,
            // times and images of different lengths, and an image path that is a bare file name.
            Assert.False(Write("", FileVersion.V2Point0, Frame.Camera, new[] { 1.0 }, images, out string errorMessage));
            Assert.Equal("No Connect output file specified.", errorMessage);
            Assert.False(Write(filePath, FileVersion.V3Point0, Frame.CameraCalibrated, new[] { 1.0 }, images, out errorMessage));
            Assert.Equal("cameraCalibrated not supported for version 3.0", errorMessage);
            Assert.False(Write(filePath, FileVersion.V2Point0, Frame.Camera, new double[0], new string[0], out errorMessage));
            Assert.Equal("No images to write to Connect output file.", errorMessage);
            Assert.False(Write(filePath, FileVersion.V2Point0, Frame.Camera, new[] { 1.0, 2.0 }, images, out errorMessage));
            Assert.Equal("Invalid data array size when trying to write Connect output file.", errorMessage);
            Assert.False(Write(filePath, FileVersion.V2Point0, Frame.Camera, new[] { 1.0 }, new[] { "a.jpg" }, out errorMessage));
            Assert.Equal("Invalid image file paths.", errorMessage);
            Assert.False(File.Exists(filePath));
        }

        [Fact]
        public void ReadFile_RefusesMissingInvalidAndEmptyFiles()
        {
            string filePath = Path.Combine(Folder, "x.gs-vision");
            // A missing file fails with a message about the image pose file, and
            // IsValidGSVisionFile also answers false for it.
            Assert.False(ReadFile(filePath, out _, out string errorMessage));
            Assert.Contains("image pose", errorMessage);
            Assert.False(IsValidGSVisionFile(filePath));

            File.WriteAllText(filePath, "{ \"metadata\": ");
            Assert.False(ReadFile(filePath, out _, out errorMessage));
            Assert.Contains("image pose", errorMessage);

            // An empty images array and an absent one are both treated as having no image poses.
            foreach (string json in new[] { "{ \"metadata\": { \"version\": \"1.0\" }, \"images\": [] }", "{ \"metadata\": { \"version\": \"1.0\" } }" })
            {
                File.WriteAllText(filePath, json);
                Assert.False(ReadFile(filePath, out _, out errorMessage));
                Assert.Equal("There are no image poses in the image pose file.", errorMessage);
            }
        }

        [Fact]
        public void MetadataChecks_RefuseUnknownVersionsFramesAndMissingCalibration()
        {
            Assert.False(GetVersionNumber(new ImagePoseFileMetadata { Version = "4.0" }, out _, out string errorMessage));
            Assert.Equal("Could not recognise the vision file version: 4.0", errorMessage);
            Assert.False(GetVersionNumber(null, out _, out errorMessage));
            Assert.Equal("No metadata found in the vision file.", errorMessage);

            // An unknown frame makes GetCameraCalibrationMatrix fail even though a calibration is
            // set, and version 1.0 also requires leverArm, which is missing here.
            var metadata = new ImagePoseFileMetadata { Version = "1.0", SystemInfo = new SystemInformation { Frame = "sideways", Calibration = s_Heading90 } };
            Assert.False(metadata.GetCameraCalibrationMatrix(out _, out errorMessage));
            Assert.Equal("Could not recognise the vision file camera frame type: sideways", errorMessage);
            Assert.False(ValidateCalibrationMetaData(metadata, FileVersion.V1Point0, out errorMessage));
            Assert.Equal("'leverArm' could not be found in the vision file.", errorMessage);

            // With only systemCalibration present, 2.0 fails on the missing calibrationAdjustment,
            // while 3.0 reports a general missing-calibration message.
            metadata.SystemInfo = new SystemInformation { SystemCalibration = s_Shift };
            Assert.False(ValidateCalibrationMetaData(metadata, FileVersion.V2Point0, out errorMessage));
            Assert.Equal("'calibrationAdjustment' could not be found in the vision file.", errorMessage);
            Assert.False(ValidateCalibrationMetaData(metadata, FileVersion.V3Point0, out errorMessage));
            Assert.Equal("All calibration information not present in the vision file.", errorMessage);
            Assert.False(ValidateCalibrationMetaData(new ImagePoseFileMetadata(), FileVersion.V1Point0, out errorMessage));
            Assert.Equal("No calibration information found in the vision file.", errorMessage);

            // Roll and pitch without heading are not enough, so GetRPHOffsets fails.
            metadata.SystemInfo = new SystemInformation { LeverArms = s_Shift, Calibration = new PoseData(0, 0, 0, 1, 2, null, null, null, null, null) };
            Assert.False(GetRPHOffsets(metadata, out _, out _, out _, out _));
        }
    }
}
