/*
 * Installer for this COM library, marked with RunInstaller so install tooling that honours the
 * attribute picks it up; its constructor hooks the uninstall, install and rollback events.
 * RunGacUtil launches the GacUtil.exe kept in a DotNetTools folder beside this assembly, either to
 * add a DLL to or remove an assembly from the Global Assembly Cache. GacAll runs it over four
 * assembly names in turn.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Diagnostics;

namespace VideoOS.Transact.COMInterface
{
    [RunInstaller(true)]
    public class InstallerTransact : Installer
    {
        /// <summary>
        /// Designer-style container that Dispose releases only when it is non-null.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public InstallerTransact()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.BeforeUninstall += new InstallEventHandler(this.InstallerTransact_BeforeUninstall);
            this.AfterInstall += new InstallEventHandler(this.InstallerTransact_AfterInstall);
            this.AfterRollback += new InstallEventHandler(this.InstallerTransact_AfterRollback);
        }

        /// <summary>
        /// Picks the GacUtil switch: Install passes "/i", Uninstall passes "/u".
        /// </summary>
        private enum GacAction { Install = 0, Uninstall = 1 };

        private bool RunGacUtil( string module, GacAction action)
        {
            bool status = true;
            string assemblyName;

            // The tool and the DLLs are found next to the assembly holding this installer, not in
            // the process working directory.
            string assemblyDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            string gacAppPath = System.IO.Path.Combine(assemblyDir, "DotNetTools\\GacUtil.exe");

            // Quoting keeps a path with spaces as one argument; the assembly argument is quoted
            // the same way below.
            string gacQuotedAppPath = "\"" + gacAppPath + "\"";

            // Install needs a file path, so module "VideoOS.Transact" becomes
            // "<assemblyDir>\VideoOS.Transact.dll"; uninstall passes the bare name, because "/u"
            // takes an assembly name rather than a file.
            if (action == GacAction.Install)
            {
                assemblyName = System.IO.Path.Combine(assemblyDir, module) + ".dll"; 
            }
            else
            {
                assemblyName = module;
            }

            assemblyName = "\"" + assemblyName + "\"";

            string actionString = (action == GacAction.Uninstall) ? "/u" : "/i";
            string gacUtilArgs = actionString + " " + assemblyName;

            try
            {
                // A timeout after 10 seconds, a non-zero exit code or a start failure counts as
                // false, and each case shows a message box, so an unattended install would block
                // on it.
                using (Process p = Process.Start(gacQuotedAppPath, gacUtilArgs))
                {
                    //Wait for processes to end - time out if it takes longer than 10s
                    status = p.WaitForExit(10000);
                    if (!status)
                    {
                        // The hung tool is killed before the throw so it does not keep running
                        // after the installer moves on.
                        p.Kill();
                        throw new ApplicationException("GacUtil.exe failed");
                    }
                    if (p.ExitCode != 0)
                    {
                        throw new ApplicationException("GacUtil.exe failed");
                    }
                }
            }
            catch (Exception ex)
            {
                // Needed because status may still be true from WaitForExit when the exit code
                // alone was non-zero.
                status = false;

                string actionStr;
                string actionStr2;

                if (action == GacAction.Install)
                {
                    actionStr = "install ";
                    actionStr2 = " into ";
                }
                else
                {
                    actionStr = "remove ";
                    actionStr2 = " from ";
                }

                string msg = "Faild to " + actionStr + assemblyName + actionStr2 + "the Global Assembly Cache";

                msg = msg + Environment.NewLine + ex.Message;

                MessageBox.Show(msg, "Transact installation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return status;
        }

        /// <summary>
        /// Each name is processed even if an earlier one fails, and the results are discarded, so a
        /// failure only shows up in its message box.
        /// </summary>
        private void GacAll(GacAction action)
        {
            var arr = new string[] {"VideoOS.Transact.COMInterface", "VideoOS.Transact", "VideoOS.CommonUtility", "VideoOS.Diagnostics.Logging"};
            foreach (var variable in arr)
            {
                RunGacUtil(variable, action);
            }
        }

        #region Event handlers
        private void InstallerTransact_BeforeUninstall(object sender, InstallEventArgs e)
        {
        }

        private void InstallerTransact_AfterInstall(object sender, InstallEventArgs e)
        {
        }

        private void InstallerTransact_AfterRollback(object sender, InstallEventArgs e)
        {
        }
        #endregion
    }
}
