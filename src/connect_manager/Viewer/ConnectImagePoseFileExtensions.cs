/*
 * Builds a 4x4 camera calibration matrix from image pose file metadata. It reads the frame type
 * and the file version, then builds a boresight matrix from version-specific calibration fields.
 * For Camera and Traj frames it then right-multiplies that matrix by a system or lever-arm
 * transform. Some frame and version pairs return the identity matrix without reading any
 * calibration data. Every failure returns false with a null matrix and a message, except a failed
 * calibration validation, which returns false while the matrix is still the identity.
 */
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using GarviTor.General.Extensions;

namespace GarviTor.Connect.Viewer
{
    public static class ConnectImagePoseFileExtensions
    {
        /// <summary>
        /// Gets the Camera Calibration Matrix from the ImagePoseFileMetaData.
        /// 
        /// For data in BUSTER there is a boresight extra matrix that needs to be applied and in the case of the standalone
        /// camera files, the data is already boresight adjusted so just the lever arms of the camera need to be applied. 
        /// </summary>
        public static bool GetCameraCalibrationMatrix(this ConnectImagePoseFile.ImagePoseFileMetadata imagePoseFileMetadata, out Matrix<double> cameraCalibrationMatrix, out string errorMessage)
        {
            // Camera is only a starting value for the ref parse. If the description in
            // SystemInfo.Frame does not match any Frame member, the method fails before the
            // version is checked.
            var frameType = ConnectImagePoseFile.Frame.Camera;
            if (!imagePoseFileMetadata.SystemInfo.Frame.EnumValueFromDescription(ref frameType))
            {
                cameraCalibrationMatrix = null;
                errorMessage = "Could not recognise the vision file camera frame type: " + imagePoseFileMetadata.SystemInfo.Frame;
                return false;
            }
            // The identity is the result for the early return below. It also stays the boresight
            // when a V3 file has no usable offset rotation payload.
            cameraCalibrationMatrix = Matrix<double>.Build.DenseIdentity(4);
            ConnectImagePoseFile.FileVersion version;
            if (!ConnectImagePoseFile.GetVersionNumber(imagePoseFileMetadata, out version, out errorMessage))
            {
                cameraCalibrationMatrix = null;
                return false;
            }
            // Because && binds tighter than ||, this reads as (V3 and Camera) or CameraCalibrated.
            // So CameraCalibrated returns the identity for every version, while Camera does so
            // only for V3. As a result, a V3 Camera file never reaches the lever-arm step below.
            if (version == ConnectImagePoseFile.FileVersion.V3Point0 && frameType == ConnectImagePoseFile.Frame.Camera || frameType == ConnectImagePoseFile.Frame.CameraCalibrated)
            {
                errorMessage = string.Empty;
                return true;
            }
            // Validation only runs for files that still need a calibration matrix. It is given the
            // parsed version, so the version-specific fields read below have already been checked.
            if (!ConnectImagePoseFile.ValidateCalibrationMetaData(imagePoseFileMetadata, version, out errorMessage))
            {
                return false;
            }
            switch (version)
            {
                case ConnectImagePoseFile.FileVersion.V1Point0:
                    cameraCalibrationMatrix = Spatial.Transformations.Transformations.CreateTransformationMatrix(imagePoseFileMetadata.SystemInfo.Calibration);
                    break;
                case ConnectImagePoseFile.FileVersion.V2Point0:
                    cameraCalibrationMatrix = Spatial.Transformations.Transformations.CreateTransformationMatrix(imagePoseFileMetadata.SystemInfo.CalibrationAdjustment);
                    break;
                case ConnectImagePoseFile.FileVersion.V3Point0:
                {
                    // The null-conditionals leave calibrationAdjustment null when
                    // TransformOperations is null. In that case the boresight stays the identity
                    // rather than failing.
                    var calibrationAdjustment = imagePoseFileMetadata.SystemInfo.TransformOperations?.First(x => x.Operation == ConnectImagePoseFile.OffsetRotationOperationID)?.Payload;
                    if (calibrationAdjustment != null)
                    {
                        // Roll, pitch and heading become a quaternion, which is passed with zero
                        // translation, so the V3 boresight is a pure rotation.
                        Maths.Quaternions.QuaternionConversions.QuaternionFromRPH(calibrationAdjustment.Roll.Value, calibrationAdjustment.Pitch.Value, calibrationAdjustment.Heading.Value, out double qw, out double qx, out double qy, out double qz);
                        cameraCalibrationMatrix = Spatial.Transformations.Transformations.CreateTransformationMatrix(qw, qx, qy, qz, 0, 0, 0);
                    }
                    break;
                }
                default:
                    cameraCalibrationMatrix = null;
                    errorMessage = "Could not recognise the vision file version: " + imagePoseFileMetadata.Version;
                    return false;
            }
            //At this point the matrix is set to the boresight. IF the vision file came from the SMU/BUSTER processing then we have a bit more to do, 
            //IF the vision file came from a camera file (e.g. RDB, CRC) then we need to stop now
            if (frameType == ConnectImagePoseFile.Frame.Camera || frameType == ConnectImagePoseFile.Frame.Traj)
            {
                // The system transform is multiplied on the right, giving boresight × system. For
                // V3 only the Traj frame gets here, since a V3 Camera file has already returned.
                switch (version)
                {
                    case ConnectImagePoseFile.FileVersion.V1Point0:
                        cameraCalibrationMatrix = cameraCalibrationMatrix.Multiply(Spatial.Transformations.Transformations.CreateTransformationMatrix(imagePoseFileMetadata.SystemInfo.LeverArms));
                        break;
                    case ConnectImagePoseFile.FileVersion.V2Point0:
                        cameraCalibrationMatrix = cameraCalibrationMatrix.Multiply(Spatial.Transformations.Transformations.CreateTransformationMatrix(imagePoseFileMetadata.SystemInfo.SystemCalibration));
                        break;
                    case ConnectImagePoseFile.FileVersion.V3Point0:
                    {
                        var rotation = imagePoseFileMetadata.SystemInfo.TransformOperations?.FirstOrDefault(x => x.Operation == ConnectImagePoseFile.RotationOperationID)?.Payload;
                        var translation = imagePoseFileMetadata.SystemInfo.TransformOperations?.FirstOrDefault(x => x.Operation == ConnectImagePoseFile.TranslateOperationID)?.Payload;
                        // A V3 file may carry rotation, translation, both or neither. With
                        // neither, the matrix stays as the boresight alone.
                        if (rotation != null && translation != null)
                        {
                            cameraCalibrationMatrix = cameraCalibrationMatrix.Multiply(Spatial.Transformations.Transformations.CreateTransformationMatrix(rotation.QW.Value, rotation.QX.Value, rotation.QY.Value, rotation.QZ.Value, translation.X.Value, translation.Y.Value, translation.Z.Value));
                        }
                        else if (rotation != null)
                        {
                            cameraCalibrationMatrix = cameraCalibrationMatrix.Multiply(Spatial.Transformations.Transformations.CreateTransformationMatrix(rotation.QW.Value, rotation.QX.Value, rotation.QY.Value, rotation.QZ.Value, 0, 0, 0));
                        }
                        else if (translation != null)
                        {
                            // This overload takes only X, Y and Z, so the result is a pure
                            // translation after the boresight.
                            cameraCalibrationMatrix = cameraCalibrationMatrix.Multiply(Spatial.Transformations.Transformations.CreateTransformationMatrix(translation.X.Value, translation.Y.Value, translation.Z.Value));
                        }                        
                        break;
                    }
                    default:
                        cameraCalibrationMatrix = null;
                        errorMessage = "Could not recognise the vision file version: " + imagePoseFileMetadata.Version;
                        return false;
                }
            }

            
            // Success clears any message that was left by the version or validation calls above.
            errorMessage = string.Empty;
            return true;
        }
    }
}
