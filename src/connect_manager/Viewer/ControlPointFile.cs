using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.Spatial;
using GarviTor.Utilities.Collections;
using GarviTor.Utilities.FileHandling;

namespace GarviTor.Connect.Viewer
{
    /// <summary>
    /// Reads and writes the single-space delimited control point text file. The header line the
    /// writer emits is the line the reader skips.
    /// </summary>
    public static class ViewerControlPointFile
    {
        private static readonly string s_Delimiter = " ";
        private static readonly string s_NumberFormatString = "0.000";

        /// <summary>
        /// Reads control points from the file to the Viewer. Space delimited, format: "#Name x y z" 
        /// </summary>
        /// <param name="filePath">Full path of the file to open.</param>
        /// <param name="controlPointNames">The control point names.</param>
        /// <param name="controlPoints">The control points.</param>
        /// <param name="errorMessage">The error message.</param>
        public static bool ReadControlPointsFromViewerFile(string filePath, out List<string> controlPointNames, out List<GeoXYZDataPoint> controlPoints, out string errorMessage)
        {
            // Created before the try, so after a failed read the lists keep the points parsed
            // before the bad line.
            controlPointNames = new List<string>();
            controlPoints = new List<GeoXYZDataPoint>();

            try
            {
                //Skip the first line as it contains headers
                foreach (var line in File.ReadLines(filePath).Skip(1))
                {
                    // Splits on exactly one space, so doubled spaces, tabs or a name containing
                    // spaces shift the coordinate columns. A line with fewer than four fields
                    // throws and fails the whole read.
                    var variables = line.Split(s_Delimiter).ToList();
                    var id = variables[0];
                    // Parsed with the current culture, matching the culture the writer's ToString
                    // uses.
                    var geopoint = new GeoXYZDataPoint(System.Convert.ToDouble(variables[1]), System.Convert.ToDouble(variables[2]), System.Convert.ToDouble(variables[3]));
                    controlPointNames.Add(id);
                    controlPoints.Add(geopoint);
                }
            }
            catch (System.Exception ex)
            {
                errorMessage = $"Error while reading control point file: {ex.Message}";
                return false;
            }

            errorMessage = "";
            return true;
        }


        /// <summary>
        /// Writes control points to a file to be used by the Viewer. Space delimited, format: "#Name x y z".
        /// Will use the names for the points in the Connect project.
        /// </summary>
        /// <param name="filePath">Full path of the file to open.</param>
        /// <param name="controlPoints">The control points.</param>
        /// <param name="controlPointNames">The control point names.</param>
        public static bool WriteControlPointsToViewerFile(string filePath, List<GeoXYZDataPoint> controlPoints, List<string> controlPointNames, out string errorMessage)
        {
            errorMessage = "";
            // Names and points are paired by index, so both lists must be non-empty and the same
            // length.
            if (controlPoints.IsNullOrEmpty() || controlPointNames.IsNullOrEmpty() || controlPoints.Count != controlPointNames.Count)
            {
                errorMessage = "Invalid control points to write to file.";
                return false;
            }

            if (!FileUtilities.ValidateFilePath(filePath, "Control Points", ref errorMessage))
            {
                return false;
            }

            //Note we can use System.IO here as this is the process that creates the file, we get full control.
            using (var sw = new StreamWriter(filePath))
            {
                sw.WriteLine(string.Join(s_Delimiter, "#Name", "x", "y", "z"));

                for (int i = 0, numLines = controlPoints.Count; i < numLines; i++)
                {
                    // Coordinates are rounded to three decimals, e.g. 12.34567 is written as
                    // 12.346.
                    sw.WriteLine(string.Join(s_Delimiter,
                        controlPointNames[i],
                        controlPoints[i].X.ToString(s_NumberFormatString),
                        controlPoints[i].Y.ToString(s_NumberFormatString),
                        controlPoints[i].Z.ToString(s_NumberFormatString))
                        );
                }
            }

            return true;
        }
    }
}
