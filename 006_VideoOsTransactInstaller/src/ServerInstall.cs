/*
 * Runs the separate server setup program from a ServerInstaller folder beside this assembly and
 * waits for it to finish. It then tries to start a tray manager from the admin path, and reports
 * success to the caller as a bool instead of throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using VideoOS.Transact;
using VideoOS.Transact.Util;

namespace VideoOs.Transact.Installer
{
    /// <summary>
    /// Summary description for ServerInstall.
    /// </summary>
    public class ServerInstall
    {
        public ServerInstall()
        {
        }

        #region Public methods
        public bool InstallServer()
        {
            try
            {
                string currentExecutablePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // Setup.exe is located from the executing assembly's directory, not the current
                // directory, and that directory is also the child process's working directory.
                string installerPath = Path.Combine(currentExecutablePath, "ServerInstaller/Setup.exe");
				
				ProcessStartInfo psi = new ProcessStartInfo(installerPath, "TRANSFORMS=ServerInstaller.mst");
                psi.UseShellExecute = false;
                psi.CreateNoWindow = true;
                psi.WorkingDirectory = currentExecutablePath;
                using (Process install = Process.Start(psi))
                {
                    // Blocks the calling thread, which is the wizard's UI thread when called from
                    // MainForm, until setup exits; any nonzero exit code counts as failure and the
                    // tray is not started.
                    install.WaitForExit();
                    if (install.ExitCode != 0)
                        return false;
                }

                try
                {
                    string adminPath = TransactGlobals.AdminPathFull;
                    string tray = Path.Combine(adminPath, "VideoOS.Transact.Tray.Manager.exe");
                    ProcessStartInfo psitray = new ProcessStartInfo();
                    psitray.FileName = tray;
                    psitray.WorkingDirectory = adminPath;
                    // Started without waiting, and its outcome does not affect the return value.
                    Process.Start(psitray);
                }
                catch (Exception)
                {
					// Ok to not handle this error - interactive user will be able to launch Tray when ready
                }
            }
            catch
            {
                // Any exception while locating or starting Setup.exe becomes false, which the
                // wizard handles like a failed install.
                return false;
            }
            return true;
        }
        #endregion
    }
}
