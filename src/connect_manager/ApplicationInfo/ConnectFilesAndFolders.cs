using System.IO;
using Microsoft.Win32;

namespace GarviTor.Connect.ApplicationInfo
{
    /// <summary>
    /// Helper functions related to getting Connect file and folder paths that certain sub apps would need. E.g.
    /// strings to locate the Viewer / Exporter / YellowCap Control executables in the Connect installation folder, 
    /// which may be different depending on if Connect is installed as user or in program files. Sub apps are 
    /// installed to the Connect installation folder under the "executables" folder by the Connect installer.
    /// </summary>
    public static class ConnectFilesAndFolders
    {
        /// <summary>
        /// Under 'Program Files'
        /// </summary>
        public static string DefaultConnectPath => @"C:\Program Files\GarviTor Connect";

        /// <summary>
        /// Executables folder in the Connect installation folder. SubApps are installed here. Relative path to Connect folder.
        /// </summary>
        public static string ExecutablesFolder { get { return "executables"; } }

        public static string DefaultConnectExecutablesPath => Path.Combine(DefaultConnectPath, ExecutablesFolder);

        /// <summary>
        /// Get the Connect install folder, based on a number of possible locations. This may not be the same as where the 'executables' folder is.
        /// In some cases (i.e. admin install) Connect is installed locally under program files, but the relevant binaries (e.g. Viewer etc) are
        /// set up as a network app (i.e. mapped network drive). In this case Connect's install directory is its location on the local machine.
        /// </summary>
        /// <param name="connectInstallFolder">If Connect's install folder is found will return this path.</param>
        public static bool FindConnectInstallFolder(out string connectInstallFolder)
        {
            connectInstallFolder = "";

            //First try to get the location the user installed Connect to earlier
            try
            {
                var userInstall = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\GarvitorConnect_is1", "InstallLocation", "");
                if (Directory.Exists(userInstall))
                {
                    connectInstallFolder = userInstall;
                    return true;
                }
            }
            catch
            {
            }


            //Then maybe user install, check service entry
            try
            {
                var appPath = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\Connect\\Parameters", "AppDirectory", "");
                if (Directory.Exists(appPath))
                {
                    connectInstallFolder = appPath;
                    return true;
                }
            }
            catch
            {
            }


            //Then try the default installation location
            if (Directory.Exists(DefaultConnectPath))
            {
                connectInstallFolder = DefaultConnectPath;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check if the path exists relative to the current executable, or relative to the Connect 'executables' folder, or the 
        /// Connect subfolder and pass out the validated path.
        /// </summary>
        /// <param name="pathRelativeToCurrent">Path relative to the current folder, e.g. it uses the same Viewer dlls as the current exe.</param>
        /// <param name="pathRelativeToConnectExecutables">Path relative to the Connect executables folder, e.g. Viewer.exe (relative
        /// to the Connect install folder would be \executables\Viewer.exe).</param>
        /// <param name="confirmedPath">if success will be the confirmed path</param>
        public static bool CheckForResourceInExecutablesFolder(string pathRelativeToCurrent, string pathRelativeToConnectExecutables, ref string confirmedPath)
        {
            if (File.Exists(pathRelativeToCurrent))
            {
                confirmedPath = pathRelativeToCurrent;
                return true;
            }

            if (!FindConnectInstallFolder(out string connectInstallFolder))
            {
                return false;
            }

            try
            {
                var connectExecutablesPath = Path.Combine(connectInstallFolder, ExecutablesFolder, pathRelativeToConnectExecutables);
                if (File.Exists(connectExecutablesPath))
                {
                    confirmedPath = connectExecutablesPath;
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Check if the path exists relative to the current executable, or relative to the Connect install folder.
        /// </summary>
        /// <param name="pathRelativeToCurrent">Path relative to the current folder, e.g. it uses the same Viewer dlls as the current exe.</param>
        /// <param name="pathRelativeToConnect">Path relative to the Connect install folder.</param>
        /// <param name="confirmedPath">if success will be the confirmed path</param>
        public static bool CheckForConnectSubFolder(string pathRelativeToCurrent, string pathRelativeToConnect, ref string confirmedPath)
        {
            if (Directory.Exists(pathRelativeToCurrent))
            {
                confirmedPath = pathRelativeToCurrent;
                return true;
            }

            if (!FindConnectInstallFolder(out string connectInstallFolder))
            {
                return false;
            }

            try
            {
                var connectSubFolder = Path.Combine(connectInstallFolder, pathRelativeToConnect);
                if (Directory.Exists(connectSubFolder))
                {
                    confirmedPath = connectSubFolder;
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }
    }
}
