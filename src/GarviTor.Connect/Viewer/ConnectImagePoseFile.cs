/*
 * Reads and writes a JSON image pose file that holds per-image paths, times and poses, plus
 * metadata about the data source, an image base folder and calibration fields that differ by
 * version. The two convenience writers both call WriteFile. WriteFile checks the arrays, makes
 * each image path relative to the images' common parent folder and makes that folder relative to
 * the output file. It then fills the calibration fields for the chosen version and serializes the
 * nested classes below with Newtonsoft.Json. Reading goes through a generic JSON reader into the
 * same classes. GetRPHOffsets then calls GetVersionNumber before ValidateCalibrationMetaData and
 * reads roll, pitch and heading from the fields for that version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using Newtonsoft.Json;
using System.Diagnostics;

using GarviTor.General.Extensions;
using GarviTor.Spatial.DataStructures;
using GarviTor.Utilities.FileHandling;
using GarviTor.General.JsonUtilities;

using MathNet.Numerics.LinearAlgebra;
using GarviTor.Maths.Extensions;

using System.ComponentModel;





namespace GarviTor.Connect.Viewer
{
    /// <summary>
    /// File format for the offline camera calibration information
    /// </summary>
    public class ConnectImagePoseFile
    {
        /// <summary>
        /// HasAGSVisionExtension compares this with a lowercased Path.GetExtension result, so it
        /// must stay lowercase and keep its leading dot.
        /// </summary>
        public static String GSVisionFileExtension { get; } = ".gs-vision";
        /// <summary>
        /// These three names are written to TransformOperation.Operation and matched there when
        /// reading; V3 validation requires each name, so changing one makes files already written
        /// fail validation.
        /// </summary>
        public static String RotationOperationID { get; } = "rotation";
        public static String TranslateOperationID { get; } = "translate";
        public static String OffsetRotationOperationID { get; } = "offsetRotation";

        /// <summary>
        /// The Description text is what goes into metadata "version" and what GetVersionNumber
        /// parses back; WriteFile also relies on the declared order, so V3Point0 compares highest.
        /// </summary>
        public enum FileVersion
        {
            [Description("1.0")]
            V1Point0,
            [Description("2.0")]
            V2Point0,
            [Description("3.0")]
            V3Point0
        }
        /// <summary>
        /// The Description text is written as the system "frame" value, while the metadata
        /// description uses the enum name, e.g. Camera gives
        /// "Camera_coordinate_frame_camera_positions".
        /// </summary>
        public enum Frame
        {
            [Description("zebTraj")]
            ZebTraj,
            [Description("camera")]
            Camera,
            [Description("cameraCalibrated")]
            CameraCalibrated,
            [Description("traj")]
            Traj
        }
        // V3 operations list specifying the order in which rotations about X, Y and Z are to be applied
        public enum RPHOrder { XYZ, XZY, YXZ, YZX, ZXY, ZYX };

        /// <summary>
        /// Lowercasing makes the check case-insensitive, so "scan.GS-VISION" matches; a path with
        /// no extension gives an empty string and false.
        /// </summary>
        public static bool HasAGSVisionExtension(String filePath) => Path.GetExtension(filePath).ToLower() == GSVisionFileExtension;

        /// <summary>
        /// A file counts as valid when its JSON reads and it holds at least one image pose; the
        /// version and calibration fields are not checked here.
        /// </summary>
        public static bool IsValidGSVisionFile(String filePath)
        {
            return ReadFile(filePath, out _, out _);
        }

        /// <summary>
        /// Always writes version 3.0 in the Camera frame with ZYX rotation order and no V1/V2
        /// calibration poses. A null pose argument leaves out its operation, but
        /// ValidateCalibrationMetaData later rejects a V3 file that lacks any of the three
        /// operations.
        /// </summary>
        public static bool WriteV3VisionFile(
            String filePath,
            String dataSetName,
            String cameraDevice,
            string cameraDeviceVersion,
            String zebTrajectoryFilePath,
            PoseData initialRotation,
            PoseData translation,
            PoseData offsetRotation,
            Double[] imageTimes,
            String[] imageFilePaths,
            PoseData[] imagePoses,
            out String errorMessage)
        {
            return WriteFile(filePath, FileVersion.V3Point0, dataSetName, cameraDevice, cameraDeviceVersion,
                zebTrajectoryFilePath, Frame.Camera, null, null,
                initialRotation, RPHOrder.ZYX, translation, offsetRotation,
                imageTimes, imageFilePaths, imagePoses, out errorMessage);
        }

        /// <summary>
        /// Passes no transform operations, so the two calibration poses are the only calibration
        /// written; given V3Point0, this would write an empty operations list.
        /// </summary>
        public static bool WriteV1or2File(
            String filePath,
            FileVersion fileVersion,
            String dataSetName,
            String cameraDevice,
            string cameraDeviceVersion,
            String zebTrajectoryFilePath,
            Frame dataFrame,
            PoseData systemCalibration,
            PoseData calibrationAdjustment,
            Double[] imageTimes,
            String[] imageFilePaths,
            PoseData[] imagePoses,
            out String errorMessage)
        {
            return WriteFile(filePath, fileVersion, dataSetName, cameraDevice, cameraDeviceVersion,
                zebTrajectoryFilePath, dataFrame, systemCalibration, calibrationAdjustment,
                null, RPHOrder.ZYX, null, null,
                imageTimes, imageFilePaths, imagePoses, out errorMessage);
        }

        /// <summary>
        /// Checks run in order and the first failure returns false with errorMessage set, before
        /// the file is touched. Exactly one version's group of calibration fields is filled; the
        /// others stay null and are left out of the JSON through NullValueHandling.Ignore.
        /// </summary>
        public static bool WriteFile(
            String filePath,
            FileVersion fileVersion,
            String dataSetName,
            String cameraDevice,
            string cameraDeviceVersion,
            String zebTrajectoryFilePath,
            Frame dataFrame,
            PoseData systemCalibration,
            PoseData calibrationAdjustment,
            PoseData initialRotation,
            RPHOrder rphOrder,
            PoseData translation,
            PoseData offsetRotation,
            Double[] imageTimes,
            String[] imageFilePaths,
            PoseData[] imagePoses,
            out String errorMessage)
        {
            // The out parameter must be assigned before any return, and it stays empty on success.
            errorMessage = "";

            // Ensure inputs are okay...
            //
            if (String.IsNullOrEmpty(filePath))
            {
                errorMessage = "No Connect output file specified.";
                return false;
            }
            // Relies on enum order: version 3.0 rejects CameraCalibrated, while 1.0 and 2.0 accept
            // any frame.
            if (fileVersion >= FileVersion.V3Point0 && dataFrame == Frame.CameraCalibrated)
            {
                errorMessage = Frame.CameraCalibrated.Description() + " not supported for version " + fileVersion.Description();
                return false;
            }
            // A null path array counts as zero images and takes the error below.
            int imageCount = imageFilePaths?.Length ?? 0;
            if (imageCount < 1)
            {
                errorMessage = "No images to write to Connect output file.";
                return false;
            }
            // The three arrays are joined by index when ImagePose entries are built, so their
            // lengths must match exactly; for example, 5 paths, 5 times and 4 poses fail here.
            if (imageTimes == null || imageTimes.Length != imageCount ||
                imagePoses == null || imagePoses.Length != imageCount)
            {
                errorMessage = "Invalid data array size when trying to write Connect output file.";
                return false;
            }

            // Define data source...
            //
            DataSource source = new DataSource
            {
                Device = cameraDevice,
                DeviceVersion = cameraDeviceVersion,
                ZebTrajectoryFileName = Path.GetFileName(zebTrajectoryFilePath),
                CloudFileName = ""
            };

            // Find common path stem from image file paths...
            //
            String imageBasePath = FileUtilities.CommonParentFolder(imageFilePaths);

            // An empty result from CommonParentFolder is treated as paths with no usable shared
            // folder, and nothing is written.
            if (String.IsNullOrEmpty(imageBasePath))
            {
                errorMessage = "Invalid image file paths.";
                return false;
            }

            // Convert image file paths to be relative to common path stem...
            //
            String[] imageRelativePaths =
                imageFilePaths.Select(x => x.UniversalRelativePathFrom(imageBasePath + "\\")).ToArray();

            // Now redefine common path stem to be relative to the calibration output file...
            //
            imageBasePath = imageBasePath.UniversalRelativePathFrom(filePath);

            // Define system information...
            //
            SystemInformation systemInfo = new SystemInformation
            {
                Frame = dataFrame.Description()
            };

            // Above, each image path was made relative to the base folder, with a backslash added
            // so the folder counts as a directory. The base folder was then made relative to the
            // output file path, so the JSON holds only relative paths.
            switch (fileVersion)
            {
                // Version 1.0 stores systemCalibration under "leverArm" and calibrationAdjustment
                // under "calibration".
                case FileVersion.V1Point0:

                    systemInfo.LeverArms = systemCalibration;
                    systemInfo.Calibration = calibrationAdjustment;

                    break;

                // Version 2.0 stores the same two poses under their own JSON names.
                case FileVersion.V2Point0:

                    systemInfo.SystemCalibration = systemCalibration;
                    systemInfo.CalibrationAdjustment = calibrationAdjustment;

                    break;

                // Version 3.0 ignores systemCalibration and calibrationAdjustment and builds an
                // ordered list of rotation, translate and offsetRotation, adding each one only
                // when its pose is not null.
                case FileVersion.V3Point0:

                    List<TransformOperation> systemOperations = new List<TransformOperation>();

                    if (initialRotation is not null)
                    {
                        // The rotation payload holds both the quaternion and roll/pitch/heading,
                        // plus the order name taken from the enum, e.g. "ZYX".
                        TransformOperation rotationOperation = new TransformOperation()
                        {
                            Operation = RotationOperationID,
                            Payload = new TransformPayload()
                            {
                                QW = initialRotation.QW,
                                QX = initialRotation.QX,
                                QY = initialRotation.QY,
                                QZ = initialRotation.QZ,
                                Roll = initialRotation.Roll,
                                Pitch = initialRotation.Pitch,
                                Heading = initialRotation.Heading,
                                RPHOrder = rphOrder.ToString()
                            }
                        };

                        systemOperations.Add(rotationOperation);
                    }

                    if (translation is not null)
                    {
                        // Only X, Y and Z are set; the rotation fields stay null and are left out
                        // of the JSON.
                        TransformOperation translateOperation = new TransformOperation()
                        {
                            Operation = TranslateOperationID,
                            Payload = new TransformPayload()
                            {
                                X = translation.X,
                                Y = translation.Y,
                                Z = translation.Z,
                            }
                        };

                        systemOperations.Add(translateOperation);
                    }

                    if (offsetRotation is not null)
                    {
                        // Only the three angles are set; for version 3.0, GetRPHOffsets reads back
                        // these values.
                        TransformOperation offsetRotationOperation = new TransformOperation()
                        {
                            Operation = OffsetRotationOperationID,
                            Payload = new TransformPayload()
                            {
                                Roll = offsetRotation.Roll,
                                Pitch = offsetRotation.Pitch,
                                Heading = offsetRotation.Heading,
                            }
                        };

                        systemOperations.Add(offsetRotationOperation);
                    }

                    systemInfo.TransformOperations = systemOperations;
                    break;

                // Reached only for a FileVersion value outside the declared members, such as an
                // integer cast.
                default:
                    errorMessage = "Unrecognised file version for gs-vision file.";
                    return false;
            }


            // Define file information...
            //
            FileInformation fileInfo = new FileInformation
            {
                ImageBasePath = imageBasePath
            };

            // Define metadata...
            //
            dataSetName ??= "";

            // CreatedTime is fixed here as Unix seconds cast to int. ModifiedTime has no setter,
            // so its getter computes it again each time the object is serialized.
            ImagePoseFileMetadata metaData = new ImagePoseFileMetadata
            {
                Name = dataSetName,
                Version = fileVersion.Description(),
                Description = dataFrame.ToString() + "_coordinate_frame_camera_positions",
                CreatedTime = (int)DateTime.Now.ToUnixSeconds(),
                Source = source,
                FileInfo = fileInfo,
                SystemInfo = systemInfo
            };

            // Define image pose data...
            //
            var imagePoseData =
                imageRelativePaths.Select((x, i) => new ImagePose(x, imageTimes[i], imagePoses[i])).ToList();

            // Define file contents...

            var fileContents = new ImagePoseFileContents
            {
                MetaData = metaData,
                ImagePoseData = imagePoseData
            };

            // Write file...
            //
            try
            {
                // File.CreateText replaces any existing file. The using block closes the writer
                // even if serialization throws, and any exception from either step turns into
                // false with its message.
                using (var writer = File.CreateText(filePath))
                {
                    JsonSerializer serializer = new JsonSerializer {Formatting = Formatting.Indented};
                    serializer.Serialize(writer, fileContents);
                }
            }
            catch (Exception ex)
            {
                errorMessage = "Error attempting to write Connect output file: " + ex.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fails when the reader reports an error, returns null, or yields a null or empty images
        /// list. Metadata is not inspected, so callers check it afterwards with GetVersionNumber
        /// and ValidateCalibrationMetaData.
        /// </summary>
        public static bool ReadFile(string                      filePath,
                                    out ImagePoseFileContents   fileContents,
                                    out String                  errorMessage)
        {
            // Success is judged by the returned error text being empty, not by an exception.
            fileContents = JsonFileIO<ImagePoseFileContents>.ReadFromFile(filePath, "image pose", out errorMessage);
            if (!String.IsNullOrEmpty(errorMessage))
            {
                return false;
            }

            if (fileContents == null)
            {
                errorMessage = "Could not extract data from the image pose file.";
                return false;
            }
            else if ((fileContents.ImagePoseData?.Count ?? 0) == 0)
            {
                errorMessage = "There are no image poses in the image pose file.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps the version string through the enum Descriptions, e.g. "2.0" gives V2Point0. The
        /// version is set to V1Point0 even on failure, so callers must check the return value.
        /// </summary>
        public static bool GetVersionNumber(ImagePoseFileMetadata metadata, out FileVersion version, out string errorMessage)
        {
            version = FileVersion.V1Point0;
            if (metadata == null)
            {
                errorMessage = "No metadata found in the vision file.";
                return false;
            }
            else if (!metadata.Version.EnumValueFromDescription(ref version))
            {
                errorMessage = "Could not recognise the vision file version: " + metadata.Version;
                return false;
            }
            errorMessage = "";
            return true;
        }

        /// <summary>
        /// For versions 1.0 and 2.0, both of that version's calibration poses must be present.
        /// Version 3.0 has stricter list rules, and any other enum value fails.
        /// </summary>
        public static bool ValidateCalibrationMetaData(ImagePoseFileMetadata metadata, FileVersion version, out string errorMessage)
        {
            if (metadata?.SystemInfo == null)
            {
                errorMessage = "No calibration information found in the vision file.";
                return false;
            }

            switch (version)
            {
                case FileVersion.V1Point0:
                    if (metadata.SystemInfo.Calibration == null)
                    {
                        errorMessage = "'calibration' could not be found in the vision file.";
                        return false;
                    }
                    if (metadata.SystemInfo.LeverArms == null)
                    {
                        errorMessage = "'leverArm' could not be found in the vision file.";
                        return false;
                    }
                    break;
                case FileVersion.V2Point0:
                    if (metadata.SystemInfo.CalibrationAdjustment == null)
                    {
                        errorMessage = "'calibrationAdjustment' could not be found in the vision file.";
                        return false;
                    }
                    if (metadata.SystemInfo.SystemCalibration == null)
                    {
                        errorMessage = "'systemCalibration' could not be found in the vision file.";
                        return false;
                    }
                    break;
                case FileVersion.V3Point0:
                    // With the count fixed at three and three different names required, each
                    // operation appears exactly once with a payload; an extra or duplicated
                    // operation fails the count, and a missing name fails its Any check.
                    if (metadata.SystemInfo.TransformOperations != null && metadata.SystemInfo.TransformOperations.Count == 3 &&
                        metadata.SystemInfo.TransformOperations.Any(x => x.Operation == RotationOperationID) &&
                        metadata.SystemInfo.TransformOperations.First(x => x.Operation == RotationOperationID).Payload != null &&
                        metadata.SystemInfo.TransformOperations.Any(x => x.Operation == TranslateOperationID) &&
                        metadata.SystemInfo.TransformOperations.First(x => x.Operation == TranslateOperationID).Payload != null &&
                        metadata.SystemInfo.TransformOperations.Any(x => x.Operation == OffsetRotationOperationID) &&
                        metadata.SystemInfo.TransformOperations.First(x => x.Operation == OffsetRotationOperationID).Payload != null)
                    { break; }
                    errorMessage = "All calibration information not present in the vision file.";
                    return false;
                default:
                    errorMessage = "Calibration file version number not recognised.";
                    return false;
            }

            errorMessage = String.Empty;
            return true;
        }

        /// <summary>
        /// The three angles stay zero unless it returns true. The version is parsed first because
        /// validation and the choice of source fields both depend on it.
        /// </summary>
        public static bool GetRPHOffsets(ImagePoseFileMetadata metadata, out Double roll, out Double pitch, out Double heading, out string errorMessage)
        {
            roll = 0.0d;
            pitch = 0.0d;
            heading = 0.0d;

            if (!GetVersionNumber(metadata, out FileVersion fileVersion, out errorMessage))
            {
                return false;
            }

            if (!ValidateCalibrationMetaData(metadata, fileVersion, out errorMessage))
            {
                return false;
            }

            double? gsvRoll;
            double? gsvPitch;
            double? gsvHeading;
            switch (fileVersion)
            {
                case FileVersion.V1Point0:
                    gsvRoll = metadata.SystemInfo.Calibration.Roll;
                    gsvPitch = metadata.SystemInfo.Calibration.Pitch;
                    gsvHeading = metadata.SystemInfo.Calibration.Heading;
                    break;
                case FileVersion.V2Point0:
                    gsvRoll = metadata.SystemInfo.CalibrationAdjustment.Roll;
                    gsvPitch = metadata.SystemInfo.CalibrationAdjustment.Pitch;
                    gsvHeading = metadata.SystemInfo.CalibrationAdjustment.Heading;
                    break;
                case FileVersion.V3Point0:
                    // Validation has already required this entry and its payload, so the lookup
                    // finds it; the null-conditional operators only matter if this order of calls
                    // is changed.
                    var offsetRotation = metadata.SystemInfo.TransformOperations?.FirstOrDefault(x => x.Operation == OffsetRotationOperationID); 
                    gsvRoll = offsetRotation?.Payload.Roll;
                    gsvPitch = offsetRotation?.Payload.Pitch;
                    gsvHeading = offsetRotation?.Payload.Heading;
                    break;
                default:
                    errorMessage = "Calibration file version number not recognised.";
                    return false;
            }

            // Roll, pitch and heading are required...
            if (gsvRoll == null || gsvPitch == null || gsvHeading == null)
            {
                // This happens when the chosen pose or payload has no angle value, e.g. an
                // offsetRotation written without a heading; errorMessage is still the empty string
                // set by validation.
                return false;
            }

            roll = gsvRoll.Value;
            pitch = gsvPitch.Value;
            heading = gsvHeading.Value;

            return true;
        }

        /// <summary>
        /// The root JSON object, holding "metadata" and the "images" array that ReadFile requires
        /// to be non-empty.
        /// </summary>
        public class ImagePoseFileContents
        {
            [JsonProperty(PropertyName = "metadata")]
            public ImagePoseFileMetadata MetaData { get; set; }

            [JsonProperty(PropertyName = "images")]
            public List<ImagePose> ImagePoseData { get; set; }
        }

        /// <summary>
        /// Format and ModifiedTime have only getters, so each write emits the constant format name
        /// and the current time, and values read from a file are not kept.
        /// </summary>
        public class ImagePoseFileMetadata
        {
            [JsonProperty(PropertyName = "format")]
            public String Format { get => "gs-vision"; }

            [JsonProperty(PropertyName = "version")]
            public String Version { get; set; }

            [JsonProperty(PropertyName = "name")]
            public String Name { get; set; }

            [JsonProperty(PropertyName = "description")]
            public String Description { get; set; }

            [JsonProperty(PropertyName = "createdTime")]
            public int CreatedTime { get; set; }

            [JsonProperty(PropertyName = "modifiedTime")]
            public int ModifiedTime { get => (int)DateTime.Now.ToUnixSeconds(); }

            [JsonProperty(PropertyName = "source")]
            public DataSource Source { get; set; }

            [JsonProperty(PropertyName = "files")]
            public FileInformation FileInfo { get; set; }

            [JsonProperty(PropertyName = "system")]
            public SystemInformation SystemInfo { get; set; }
        }

        /// <summary>
        /// Product and ProductVersion are computed from the entry assembly each time they are read,
        /// so they describe the running program.
        /// </summary>
        public class DataSource
        {
            [JsonProperty(PropertyName = "product")]
            public String Product { get => Path.GetFileName(Assembly.GetEntryAssembly().CodeBase); }

            [JsonProperty(PropertyName = "productVersion")]
            public String ProductVersion { get => FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion; }

            [JsonProperty(PropertyName = "cameraDevice")]
            public String Device { get; set; }

            [JsonProperty(PropertyName = "cameraDeviceVersion")]
            public String DeviceVersion { get; set; }

            [JsonProperty(PropertyName = "zebTraj")]
            public String ZebTrajectoryFileName { get; set; }

            [JsonProperty(PropertyName = "zebCloud")]
            public String CloudFileName { get; set; }
        }

        public class FileInformation
        {
            [JsonProperty(PropertyName = "imageBasePath")]
            public String ImageBasePath { get; set; }
        }

        /// <summary>
        /// Which properties are filled depends on the version; null ones are left out when writing,
        /// so a written file holds only its own version's group.
        /// </summary>
        public class SystemInformation
        {
            [JsonProperty(PropertyName = "frame")]
            public String Frame { get; set; }

            // Version 2.0 and onwards
            [JsonProperty(PropertyName = "systemCalibration", NullValueHandling = NullValueHandling.Ignore)]
            public PoseData SystemCalibration { get; set; }
            [JsonProperty(PropertyName = "calibrationAdjustment", NullValueHandling = NullValueHandling.Ignore)]
            public PoseData CalibrationAdjustment { get; set; }

            // Version 1.0 only
            [JsonProperty(PropertyName = "leverArm", NullValueHandling = NullValueHandling.Ignore)]
            public PoseData LeverArms { get; set; }
            [JsonProperty(PropertyName = "calibration", NullValueHandling = NullValueHandling.Ignore)]
            public PoseData Calibration { get; set; }

            // Version 3.0 only
            [JsonProperty(PropertyName = "transformOperations", NullValueHandling = NullValueHandling.Ignore)]
            public List<TransformOperation> TransformOperations { get; set; }
        }

        /// <summary>
        /// One step in the version 3.0 list; Operation holds one of the three operation IDs, and
        /// Payload holds that step's values.
        /// </summary>
        public class TransformOperation
        {
            [JsonProperty(PropertyName = "operation")]
            public String Operation { get; set; }

            [JsonProperty(PropertyName = "payload")]
            public TransformPayload Payload { get; set; }
        }

        /// <summary>
        /// Every field is nullable and left out when null, so each operation type writes only the
        /// fields WriteFile set for it.
        /// </summary>
        public class TransformPayload
        {
            [JsonProperty(PropertyName = "x", NullValueHandling = NullValueHandling.Ignore)]
            public double? X { get; set; }
            [JsonProperty(PropertyName = "y", NullValueHandling = NullValueHandling.Ignore)]
            public double? Y { get; set; }
            [JsonProperty(PropertyName = "z", NullValueHandling = NullValueHandling.Ignore)]
            public double? Z { get; set; }

            [JsonProperty(PropertyName = "qw", NullValueHandling = NullValueHandling.Ignore)]
            public double? QW { get; set; }
            [JsonProperty(PropertyName = "qx", NullValueHandling = NullValueHandling.Ignore)]
            public double? QX { get; set; }
            [JsonProperty(PropertyName = "qy", NullValueHandling = NullValueHandling.Ignore)]
            public double? QY { get; set; }
            [JsonProperty(PropertyName = "qz", NullValueHandling = NullValueHandling.Ignore)]
            public double? QZ { get; set; }

            [JsonProperty(PropertyName = "roll", NullValueHandling = NullValueHandling.Ignore)]
            public double? Roll { get; set; }
            [JsonProperty(PropertyName = "pitch", NullValueHandling = NullValueHandling.Ignore)]
            public double? Pitch { get; set; }
            [JsonProperty(PropertyName = "heading", NullValueHandling = NullValueHandling.Ignore)]
            public double? Heading { get; set; }
            [JsonProperty(PropertyName = "rphOrder", NullValueHandling = NullValueHandling.Ignore)]
            public String RPHOrder { get; set; }
        }

        /// <summary>
        /// Adds the relative image path and capture time to the pose; the parameterless constructor
        /// lets the JSON reader create entries.
        /// </summary>
        public class ImagePose : PoseData
        {
            [JsonProperty(PropertyName = "imagePath")]
            public string FileName { get; set; }

            [JsonProperty(PropertyName = "time")]
            public double Time { get; set; }

            public ImagePose()
            { }

            /// <summary>
            /// The pose part comes from the base constructor that takes a PoseData; WriteFile
            /// passes the relative path and the time that share this index.
            /// </summary>
            public ImagePose(string imageFileName, Double time, PoseData pose) : base(pose)
            {
                this.FileName = imageFileName;
                this.Time = time;
            }

            /// <summary>
            /// Applies the matrix to the pose and keeps the file name and time. Every rotation and
            /// quaternion field is read with .Value, so any null one throws
            /// InvalidOperationException.
            /// </summary>
            public static ImagePose operator *(Matrix<double> transformationMatrix, ImagePose imagePose)
            {
                return new ImagePose(
                    imagePose.FileName,
                    imagePose.Time,
                    transformationMatrix * new PoseData(
                        imagePose.X,
                        imagePose.Y,
                        imagePose.Z,
                        imagePose.Roll.Value,
                        imagePose.Pitch.Value,
                        imagePose.Heading.Value,
                        imagePose.QW.Value,
                        imagePose.QX.Value,
                        imagePose.QY.Value,
                        imagePose.QZ.Value)
                    );
            }
        }
    }
}
