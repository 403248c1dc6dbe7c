/*
 * Starts the programs that clients of the server open (e.g. the administration program).
 */
using System;
using System.Diagnostics;
using System.IO;
using VideoOS.Transact.Util;

namespace VideoOS.Transact
{
    /// <summary>
    /// Helpers for clients of the server.
    /// </summary>
    public static class TransactUtil
    {
        /// <summary>
        /// Starts a program: the file the key names, else the program registered under the key's
        /// file name (HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths, where
        /// Windows keeps the programs it starts by name). With waitForExit it returns when the
        /// program has ended. Returns false when nothing could be started.
        /// </summary>
        public static bool StartRegisteredApplication(string applicationKey, bool waitForExit)
        {
            try
            {
                string path = applicationKey;
                if (!File.Exists(path))
                {
                    string registered = RegistryTools.ReadRegistryValue(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + Path.GetFileName(applicationKey), string.Empty, null);
                    if (registered == null || !File.Exists(registered.Trim('"')))
                    {
                        TransactLogger.LogWarning("No program found for " + applicationKey);
                        return false;
                    }
                    path = registered.Trim('"');
                }
                ProcessStartInfo info = new ProcessStartInfo(path);
                info.WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(path));
                using (Process process = Process.Start(info))
                {
                    if (waitForExit && process != null)
                        process.WaitForExit();
                }
                return true;
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to start " + applicationKey, e);
                return false;
            }
        }
    }
}
