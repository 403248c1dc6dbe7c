/*
 * Entry point of the tray tool. With a first argument of -startservice or -stopservice it only
 * starts or stops the Windows service, ignores any exception and exits. Otherwise it runs the tray
 * application under a named mutex, so a second launch in the same session exits at once.
 * StartService and StopService are also called by the configuration form. They report failure
 * through a message box and a false return.
 */
using System;
using System.Windows.Forms;
using VideoOS.Transact.Util;
using VideoOS.CommonUtility;
using VideoOS.Transact.AdminClientsUtil;
using System.Threading;
using VideoOS.Transact.Webservice;

using System.ServiceModel;
using IpHlpApidotnet;
using VideoOS.Transact.Version;

namespace TrayApplication
{
    class ApplicationMain
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // Argument matching ignores case, so -StartService also matches; any other first
            // argument falls through to the tray UI.
            if (args.Length > 0)
            {
                if (String.Compare(args[0], "-startservice", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    try
                    {
                        ApplicationMain.StartService();
                    }
                    catch (Exception)
                    {
                    }
                    // Returns without creating the mutex or a message loop, so these modes also
                    // run while a tray instance is open.
                    return;
                }

                if (String.Compare(args[0], "-stopservice", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    try
                    {
                        ApplicationMain.StopService();
                    }
                    catch (Exception)
                    {
                    }
                    return;
                }
            }

            bool createdNew = false;

            // initiallyOwned is true, so the creating process holds the mutex for the whole
            // message loop; when createdNew is false another instance owns the name and Main ends
            // without showing anything.
            using (Mutex mutex = new Mutex(true, "TransactTrayManager", out createdNew))
            {
                if (createdNew)
                {
                    // Under Mono, web service calls made on the UI thread (the status and
                    // configuration windows) wait for continuations posted to that same thread
                    // and time out, so the UI thread keeps no synchronization context.
                    WindowsFormsSynchronizationContext.AutoInstall = false;
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new TrayApplication());

                    // Released only by the owner, after Application.Run returns when the tray
                    // application exits.
                    mutex.ReleaseMutex();
                }
            }
        }
        public static bool StartService()
        {
            ServiceStatus status = new ServiceStatus();
            status = ServiceControl.StartService(TransactGlobals.TransactServiceName);
            // Any status other than Running counts as failure and starts a search for a program
            // holding the SOAP port.
            if (status != ServiceStatus.Running)
            {
                // Check if the port is occupied
                try
                {
                    IPHelper ipHelper = new IPHelper();
                    ipHelper.GetExTcpConnections();
                    // Walks the extended TCP table and stops at the first row whose local port
                    // equals the configured SOAP port, e.g. a row on port 8080 when
                    // TransactSOAPServicePort is "8080".
                    foreach (MIB_EXTCPROW connection in ipHelper.TcpExConnections.table)
                    {
                        if (connection.Local.Port == Convert.ToInt32(TransactGlobals.TransactSOAPServicePort))
                        {
                            // The owning process's window title and main module path fill {0} and
                            // {1} of the PortProcess format.
                            string processName = Utils.GetProcessMainWindowTitleByPID(connection.dwProcessId);
                            string processPath = Utils.GetProcessMainModuleFileNameByPID(connection.dwProcessId);
                            String format = global::TrayApplication.resources.resources.PortProcess;
                            String portProcessInfo = String.Format(format, processName, processPath);
                            String portProcessFailure = global::TrayApplication.resources.resources.PortFailure;
                            MessageBox.Show(portProcessInfo, portProcessFailure, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                    }
                }
                catch { }
                
                // Reached when no row matches or the scan throws, so the user still gets the
                // generic start failure.
                MessageBox.Show(global::TrayApplication.resources.resources.StartServiceFailed, "XProtect Transact");
                return false;
            }
            return true;
        }
        public static bool StopService()
        {
            ServiceStatus status = ServiceControl.StopService(TransactGlobals.TransactServiceName);
            // Any status other than Stopped shows the failure message and returns false; the
            // configuration form then leaves the settings untouched.
            if (status != ServiceStatus.Stopped)
            {
                MessageBox.Show(global::TrayApplication.resources.resources.StopServiceFailed, "XProtect Transact");
                return false;
            }
            return true;
        }
    }
}
