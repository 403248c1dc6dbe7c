/*
 * Stand-in for Factory of the download manager's (a host program) library SSCM.Interface: finds
 * the download manager on this machine.
 */
using System;
using System.IO;

namespace SSCM.Interface
{
    /// <summary>
    /// Hands out the download manager's interface. The download manager counts as installed when
    /// its folder exists: the folder named by the environment variable SSCM_FOLDER, else the
    /// application's name under the user's application data.
    /// </summary>
    public static class Factory
    {
        /// <summary>
        /// The version 1.1 interface, or null when the download manager is not installed.
        /// </summary>
        public static ISSCM_1_1 Retrieve11Interface(string applicationName)
        {
            return Find(applicationName);
        }

        /// <summary>
        /// The version 1.0 interface, or null when the download manager is not installed.
        /// </summary>
        public static ISSCM_1_0 Retrieve10Interface(string applicationName)
        {
            return Find(applicationName);
        }

        private static DownloadManager Find(string applicationName)
        {
            string folder = Environment.GetEnvironmentVariable("SSCM_FOLDER");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), applicationName);
            return Directory.Exists(folder) ? new DownloadManager(folder) : null;
        }
    }
}
