/*
 * Round-trip tests for the Connect file formats: control points written to a viewer text file and
 * read back, UI helper launcher files serialised with Json.NET and read through their own reader,
 * dashboard files checked key by key in their JSON, and the folder look-ups for viewer resources
 * and the Connect install. Each test works inside Folder from the TempFolderTest base. Failures
 * are checked for both the false result and the exact message, so changing any message text breaks
 * these tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.Connect.ApplicationInfo;
using GarviTor.Connect.Dashboard;
using GarviTor.Connect.UIHelpers;
using GarviTor.Connect.Viewer;
using GarviTor.General.Extensions;
using GarviTor.Spatial;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GarviTor.Connect.Tests
{
    public class ConnectManagerTests : TempFolderTest
    {
        [Fact]
        public void ControlPoints_AreWrittenAndReadBack()
        {
            string filePath = Path.Combine(Folder, "control_points.txt");
            // The values are chosen so the written text shows three decimals: 1.5 becomes 1.500
            // and 6.125 keeps all three digits, which the exact line comparison below depends on.
            var points = new List<GeoXYZDataPoint> { new GeoXYZDataPoint(1.5, -2.25, 300), new GeoXYZDataPoint(4, 5, 6.125) };

            Assert.True(ViewerControlPointFile.WriteControlPointsToViewerFile(filePath, points, new List<string> { "CP1", "CP2" }, out string errorMessage), errorMessage);
            // Names and points come back matched by index, so the reader has to skip the '#'
            // header line; the two names read back below show that it does.
            Assert.Equal(new[] { "#Name x y z", "CP1 1.500 -2.250 300.000", "CP2 4.000 5.000 6.125" }, File.ReadAllLines(filePath));

            Assert.True(ViewerControlPointFile.ReadControlPointsFromViewerFile(filePath, out var names, out var read, out errorMessage), errorMessage);
            Assert.Equal(new[] { "CP1", "CP2" }, names);
            Assert.Equal(new[] { (1.5, -2.25, 300.0), (4.0, 5.0, 6.125) }, read.Select(p => (p.X, p.Y, p.Z)));
        }

        [Fact]
        public void ControlPoints_RefuseBadInput()
        {
            string filePath = Path.Combine(Folder, "control_points.txt");
            var points = new List<GeoXYZDataPoint> { new GeoXYZDataPoint(1, 2, 3) };
            var names = new List<string> { "CP1" };

            // Null points, an empty list and a names list longer than the points list are all
            // refused with one shared message, and none of them creates the file, as checked after
            // the loop.
            foreach (var (badPoints, badNames) in new[] { (null, names), (new List<GeoXYZDataPoint>(), names), (points, new List<string> { "CP1", "CP2" }) })
            {
                Assert.False(ViewerControlPointFile.WriteControlPointsToViewerFile(filePath, badPoints, badNames, out string errorMessage));
                Assert.Equal("Invalid control points to write to file.", errorMessage);
            }
            // A target inside a folder that does not exist fails the path check, and that message
            // names the file as Control Points.
            Assert.False(ViewerControlPointFile.WriteControlPointsToViewerFile(Path.Combine(Folder, "missing", "cp.txt"), points, names, out string message));
            Assert.Contains("Control Points", message);
            Assert.False(File.Exists(filePath));

            // No write above succeeded, so the file is absent and reading it fails with the
            // control point read error.
            Assert.False(ViewerControlPointFile.ReadControlPointsFromViewerFile(filePath, out _, out _, out message));
            Assert.StartsWith("Error while reading control point file", message);
        }

        [Fact]
        public void LauncherFile_WrittenByConnectIsReadByTheHelper()
        {
            // Format and Version are left unset here, yet the assertions below expect
            // connect_ui_helper and 1.0 after the round trip, so the metadata type supplies both
            // as defaults.
            var launcher = new UIHelperLauncherFile<Dictionary<string, string>>
            {
                Metadata = new UIHelperLauncherMetadata { TargetHelper = "resegment", AcceptedOutputExtensions = new List<string> { ".lgf" } },
                Options = new Dictionary<string, string> { ["mode"] = "fast" },
                OutputFilePath = Path.Combine(Folder, "result.json")
            };
            string filePath = Path.Combine(Folder, "launcher.json");
            File.WriteAllText(filePath, JsonConvert.SerializeObject(launcher, Formatting.Indented));

            var read = UIHelperLauncherFile<Dictionary<string, string>>.Read(filePath, out string errorMessage);

            Assert.True(read != null, errorMessage);
            Assert.Equal("", errorMessage);
            Assert.True(UIHelperLauncherMetadata.Validate(read.Metadata, out errorMessage), errorMessage);
            Assert.Equal(("connect_ui_helper", "1.0", "resegment", ".lgf"), (read.Metadata.Format, read.Metadata.Version, read.Metadata.TargetHelper, read.Metadata.AcceptedOutputExtensions.Single()));
            Assert.Equal("fast", read.Options["mode"]);
            Assert.Equal(launcher.OutputFilePath, read.OutputFilePath);
        }

        [Fact]
        public void LauncherFile_RefusesMissingMetadataAndOtherVersionsOrFormats()
        {
            string filePath = Path.Combine(Folder, "launcher.json");
            // JSON without a metadata object is refused, with a message naming the file as a
            // Connect UI helper file.
            File.WriteAllText(filePath, "{ \"options\": \"x\" }");
            Assert.Null(UIHelperLauncherFile<string>.Read(filePath, out string errorMessage));
            Assert.Contains("Connect UI helper", errorMessage);

            // Read checks the version itself, and its message is worded differently from the one
            // Validate gives for the same version below.
            File.WriteAllText(filePath, "{ \"metadata\": { \"format\": \"connect_ui_helper\", \"version\": \"2.0\" } }");
            Assert.Null(UIHelperLauncherFile<string>.Read(filePath, out errorMessage));
            Assert.Equal("Could not recognise the file version: 2.0.", errorMessage);

            // Each object here has just one wrong field while the other keeps its default, so each
            // message names only the bad field.
            Assert.False(UIHelperLauncherMetadata.Validate(new UIHelperLauncherMetadata { Version = "2.0" }, out errorMessage));
            Assert.Equal("Launcher file version is 2.0 but should be 1.0.", errorMessage);
            Assert.False(UIHelperLauncherMetadata.Validate(new UIHelperLauncherMetadata { Format = "gs-chart" }, out errorMessage));
            Assert.Equal("Launcher file format is 'gs-chart' but should be 'connect_ui_helper'.", errorMessage);
        }

        [Fact]
        public void DashboardFile_IsSerialisedAsGSChart()
        {
            var dashboard = new DashboardFile
            {
                MetaData = new DashboardMetaData { Name = "Scan quality", Source = new DashboardDataSource() },
                LayoutHints = new DashboardLayout { Rows = 1, Columns = 2 },
                Charts = new List<NGXChart>
                {
                    new NGXChart
                    {
                        // The chart type is stored as the enum's Description text, which the JSON
                        // check below expects to be bar-vertical-2d.
                        Metadata = new NGXChartMetaData { ChartType = NGXChartTypes.BarChart.Description(), Title = "Drift" },
                        SeriesCollection = new List<NGXChartSeries>
                        {
                            new NGXChartSeries { Name = "loop", Points = new List<NGXDataPoint> { new NGXDataPoint { Name = "1", Value = 0.25 } } }
                        }
                    }
                }
            };

            JObject json = JObject.Parse(JsonConvert.SerializeObject(dashboard));

            Assert.Equal(("gs-chart", 1, "Scan quality"), ((string)json["metadata"]["format"], (int)json["metadata"]["version"], (string)json["metadata"]["name"]));
            // The source time is never set here, yet it is expected within a minute of now, so the
            // data source stamps the current Unix time; it is serialised as a string, hence the
            // parse.
            Assert.InRange(double.Parse((string)json["metadata"]["source"]["time"]), DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 60);
            Assert.Equal(2, (int)json["layoutHints"]["cols"]);
            Assert.Equal("bar-vertical-2d", (string)json["charts"][0]["metadata"]["chartType"]);
            JToken point = json["charts"][0]["data"][0]["series"][0];
            // A data point serialises to exactly name and then value, with no other keys.
            Assert.Equal("name value", string.Join(" ", ((JObject)point).Properties().Select(x => x.Name)));
            Assert.Equal(0.25, (double)point["value"]);
        }

        [Fact]
        public void ConnectFolders_AreFoundBesideTheProgramAndNotElsewhereOnLinux()
        {
            string resource = Path.Combine(Folder, "Viewer.exe");
            File.WriteAllText(resource, "");
            string confirmedPath = "";

            Assert.True(ConnectFilesAndFolders.CheckForResourceInExecutablesFolder(resource, "Viewer.exe", ref confirmedPath));
            Assert.Equal(resource, confirmedPath);
            // The sub-folder check reports Folder itself as the confirmed path, not Folder joined
            // with sub.
            Assert.True(ConnectFilesAndFolders.CheckForConnectSubFolder(Folder, "sub", ref confirmedPath));
            Assert.Equal(Folder, confirmedPath);

            // No Connect install here: the registry look-ups throw PlatformNotSupportedException, which is caught, and the default path is absent.
            Assert.False(ConnectFilesAndFolders.FindConnectInstallFolder(out string installFolder));
            Assert.Equal("", installFolder);
            Assert.False(ConnectFilesAndFolders.CheckForResourceInExecutablesFolder(Path.Combine(Folder, "Missing.exe"), "Missing.exe", ref confirmedPath));
            Assert.False(ConnectFilesAndFolders.CheckForConnectSubFolder(Path.Combine(Folder, "missing"), "missing", ref confirmedPath));
            // Failed checks leave confirmedPath as it was, still holding Folder from the
            // sub-folder check.
            Assert.Equal(Folder, confirmedPath);
        }
    }
}
