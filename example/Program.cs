/*
 * Builds three poses from positions plus roll, pitch and heading, writes them with metadata to a
 * gs-vision file, reads that file back and prints each pose after left-multiplying it by the
 * camera calibration matrix taken from the file's metadata. It then writes two named control
 * points to a Viewer file, reads them back and prints them. Each file call reports failure through
 * a false return and an error message. The first failure is printed to standard error and Main
 * returns 1; success returns 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.Connect.Viewer;
using GarviTor.Maths.Quaternions;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;

namespace GarviTor.Connect.Example
{
    /// <summary>
    /// Writes a gs-vision file and a Viewer control-point file into a folder, reads them back and prints what they hold.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Usage: dotnet run --project example -- FOLDER
        /// </summary>
        public static int Main(string[] args)
        {
            // Exactly one argument, the output folder, is accepted; anything else prints usage and
            // exits with 1.
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: dotnet run --project example -- FOLDER");
                return 1;
            }
            string folder = Path.GetFullPath(args[0]);
            // Creates the folder and any missing parents, and does nothing if it already exists,
            // so the writes below have somewhere to go.
            Directory.CreateDirectory(folder);

            // Write a version 3.0 gs-vision file, trajectory frame, for three images under FOLDER/images...
            //
            string visionFilePath = Path.Combine(folder, "example.gs-vision");
            // Range(1, 3) yields 1, 2 and 3, giving image1.jpg to image3.jpg; paths, times and
            // poses are matched by index.
            string[] imageFilePaths = Enumerable.Range(1, 3).Select(i => Path.Combine(folder, "images", "image" + i + ".jpg")).ToArray();
            double[] imageTimes = { 10.0, 10.5, 11.0 };
            PoseData[] imagePoses = { Pose(0, 0, 1.5, 0, 0, 0), Pose(1, 0, 1.5, 0, 0, 45), Pose(2, 1, 1.5, 0, 5, 90) };

            if (!ConnectImagePoseFile.WriteFile(visionFilePath, ConnectImagePoseFile.FileVersion.V3Point0, "example", "camera", "1.0",
                    Path.Combine(folder, "scan.geoslam"), ConnectImagePoseFile.Frame.Traj, null, null,
                    Pose(0, 0, 0, 0, 0, 180), ConnectImagePoseFile.RPHOrder.ZYX, Pose(0.1, 0, 0.2, 0, 0, 0), Pose(0, 0, 0, 0.5, -0.3, 1.2),
                    imageTimes, imageFilePaths, imagePoses, out string errorMessage))
            {
                return Fail(errorMessage);
            }

            // Read it back and move each image pose by the camera calibration matrix...
            //
            if (!ConnectImagePoseFile.ReadFile(visionFilePath, out var fileContents, out errorMessage) ||
                !fileContents.MetaData.GetCameraCalibrationMatrix(out var cameraCalibrationMatrix, out errorMessage))
            {
                // Because || stops at the first false, the calibration lookup runs only after a
                // successful read, and errorMessage holds the message of whichever step failed.
                return Fail(errorMessage);
            }

            Console.WriteLine("gs-vision version " + fileContents.MetaData.Version);
            Console.WriteLine("Camera calibration matrix:");
            Console.WriteLine(cameraCalibrationMatrix.ToMatrixString("0.000"));
            foreach (var imagePose in fileContents.ImagePoseData)
            {
                // PoseData's operator * returns a new pose with position R * p + t and orientation
                // in both forms; the pose read from the file is not changed.
                var pose = cameraCalibrationMatrix * imagePose;
                Console.WriteLine($"{pose.FileName}: x {pose.X:0.000} y {pose.Y:0.000} z {pose.Z:0.000} " +
                                  $"roll {pose.Roll:0.000} pitch {pose.Pitch:0.000} heading {pose.Heading:0.000}");
            }

            // Write two control points for the Viewer and read them back...
            //
            string controlPointFilePath = Path.Combine(folder, "control_points.txt");
            var controlPoints = new List<GeoXYZDataPoint> { new GeoXYZDataPoint(100.0, 200.0, 10.5), new GeoXYZDataPoint(150.25, 210.0, 11.0) };
            if (!ViewerControlPointFile.WriteControlPointsToViewerFile(controlPointFilePath, controlPoints, new List<string> { "CP1", "CP2" }, out errorMessage) ||
                !ViewerControlPointFile.ReadControlPointsFromViewerFile(controlPointFilePath, out var names, out var readPoints, out errorMessage))
            {
                return Fail(errorMessage);
            }

            Console.WriteLine("Control points:");
            // names and readPoints are paired by index.
            for (int i = 0; i < names.Count; i++)
            {
                Console.WriteLine($"{names[i]}: {readPoints[i].X:0.000} {readPoints[i].Y:0.000} {readPoints[i].Z:0.000}");
            }
            return 0;
        }

        private static PoseData Pose(double x, double y, double z, double roll, double pitch, double heading)
        {
            // For Pose(0, 0, 0, 0, 0, 180) the half angle is 90 degrees, giving (qw, qx, qy, qz) =
            // (0, 0, 0, 1).
            QuaternionConversions.QuaternionFromRPH(roll, pitch, heading, out double qw, out double qx, out double qy, out double qz);
            return new PoseData(x, y, z, roll, pitch, heading, qw, qx, qy, qz);
        }

        /// <summary>
        /// Returning 1 lets Main write return Fail(...) in a single statement.
        /// </summary>
        private static int Fail(string errorMessage)
        {
            Console.Error.WriteLine(errorMessage);
            return 1;
        }
    }
}
