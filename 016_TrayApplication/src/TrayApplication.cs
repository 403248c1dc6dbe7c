/*
 * A hidden Windows Forms form that exists only to own a notification-area icon and its context
 * menu. The menu starts or stops a background service, opens configuration, status, log, help and
 * about windows, and launches an administrator program. The constructor builds the menu from
 * localized strings and shows the icon. OnLoad hides the form and starts a one-shot timer whose
 * handler polls the service, adjusts menu items and tooltip, then rearms itself. Child windows are
 * kept in fields and reused while they stay open.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Resources;
using System.Diagnostics;
using System.IO;
using System.Timers;

using VideoOS.Transact.Version;
using VideoOS.Transact.Util;
using VideoOS.CommonUtility;
using System.ComponentModel;



namespace TrayApplication
{
    public class TrayApplication : Form
    {
        private ResourceManager _resourceManager;
        /// <summary>
        /// Every caption, tooltip suffix and error text is looked up by key in this manager; the
        /// public property lets holders of this instance, such as the forms built with it, read the
        /// same set.
        /// </summary>
        public ResourceManager ResourceManager { get { return _resourceManager; } }        
        private NotifyIcon _trayIcon;
        private ContextMenu _trayMenu;
        /// <summary>
        /// Each form field holds at most one live window; null or disposed means the next menu
        /// click creates a new one.
        /// </summary>
        private AboutForm _about;
        private System.Timers.Timer _timer;
        private LogForm _log;
        private ServerConfigForm _serverConfig;
        private SystemStatusForm _systemStatus;

        public TrayApplication()
        {
            InitializeComponent();
            // resources for localization
            _resourceManager = new ResourceManager("TrayApplication.resources.resources", System.Reflection.Assembly.GetExecutingAssembly());
            // Create the tray menu.
            _trayMenu = new ContextMenu();
            // Positions matter: the timer handler addresses Start at 0, Stop at 1 and System
            // Status at 6, counting separators, so adding or reordering items above System Status
            // means updating those indices.
            _trayMenu.MenuItems.Add(_resourceManager.GetString("StartService"), new EventHandler(StartService)); // index 0
            _trayMenu.MenuItems.Add(_resourceManager.GetString("StopService"), new EventHandler(StopService));   // index 1
            _trayMenu.MenuItems.Add("-");
            _trayMenu.MenuItems.Add(_resourceManager.GetString("ServiceConfig"), new EventHandler(ShowServiceConfig));
            _trayMenu.MenuItems.Add(_resourceManager.GetString("Administrator"), new EventHandler(OpenAdministrator));
            _trayMenu.MenuItems.Add("-");
            _trayMenu.MenuItems.Add(_resourceManager.GetString("SystemStatus"), new EventHandler(ShowSystemStatus));  // index 6
            _trayMenu.MenuItems.Add(_resourceManager.GetString("Log"), new EventHandler(ShowLog));
            _trayMenu.MenuItems.Add("-");
            _trayMenu.MenuItems.Add(_resourceManager.GetString("Help"), new EventHandler(ShowHelp));
            _trayMenu.MenuItems.Add(_resourceManager.GetString("About"), new EventHandler(ShowAboutForm));         
            _trayMenu.MenuItems.Add("-");
            _trayMenu.MenuItems.Add(_resourceManager.GetString("Exit"), new EventHandler(OnExit));

            // Create a tray icon.
            _trayIcon = new NotifyIcon();
            _trayIcon.Icon = VersionConstants.TransactIcon;
            // add context menu
            _trayIcon.ContextMenu = _trayMenu;
            // The icon appears in the notification area here, before the form ever loads.
            _trayIcon.Visible = true;
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrayApplication));
            this.SuspendLayout();
            // 
            // TrayApplication
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "TrayApplication";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            // The NotifyIcon is released only on explicit disposal; an undisposed tray icon can
            // stay drawn after the process ends.
            if (isDisposing)
            {
                // Release the icon resource.
                _trayIcon.Dispose();
            }
            base.Dispose(isDisposing);
        }


        protected override void OnLoad(EventArgs e)
        {
            // Both are set before base.OnLoad so the form never shows as a window or taskbar
            // button.
            Visible = false; // Hide form window.
            ShowInTaskbar = false; // Remove from taskbar.

            base.OnLoad(e);
            // Mono maps the window after OnLoad returns, so the hiding is done again once the
            // message loop runs.
            BeginInvoke(new MethodInvoker(Hide));

            // With AutoReset false each Elapsed fires once and the handler calls Start again at
            // its end, so checks run about every 1000 ms and never overlap, even when a status
            // query runs longer than the interval.
            _timer = new System.Timers.Timer();
            _timer.Enabled = true;
            _timer.Interval = 1000;
            _timer.Elapsed += _timer_Tick;
            _timer.AutoReset = false;
            _timer.Start();
        }

        private void OnExit(object sender, EventArgs e)
        {
            // Ends the message loop for the whole process, closing this hidden form and any open
            // child windows.
            Application.Exit();
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            // Only the Running state counts as running; any other state, such as stopped or
            // starting, enables Start and disables Stop and System Status.
            ServiceStatus serviceStatus = ServiceControl.GetServiceStatus(TransactGlobals.TransactServiceName);

            _trayMenu.MenuItems[0].Enabled = serviceStatus != ServiceStatus.Running;
            _trayMenu.MenuItems[1].Enabled = serviceStatus == ServiceStatus.Running;
            _trayMenu.MenuItems[6].Enabled = serviceStatus == ServiceStatus.Running;
            // The status text is appended directly to the product name, so any separator must come
            // from the resource string; NotifyIcon.Text has a length limit, so the combined text
            // must stay short.
            string running = serviceStatus == ServiceStatus.Running ? _resourceManager.GetString("ServerRunning") : _resourceManager.GetString("ServerStopped");
            _trayIcon.Text = VersionConstants.ProductNameFull + running;

            _timer.Start();
        }

        private void ShowAboutForm(object sender, EventArgs e)
        {
            // Closing a modeless form disposes it, so a closed About window is recreated rather
            // than activated.
            if (_about == null || _about.IsDisposed)
            {
                _about = new AboutForm();
                _about.Show();
                return;
            }
            _about.Activate();
        }

        private void ShowHelp(object sender, EventArgs e)
        {
            try
            {
                string directoryPath = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
                string helpFilePath = Path.Combine(directoryPath, VersionConstants.HelpFileName);
                // Opens the help document with its associated program; a missing file surfaces as
                // a Win32Exception caught below.
                Process.Start(helpFilePath);
            }
            catch (InvalidOperationException ex)
            {
                // The message joins the localized prefix and the exception text on two lines, with
                // the hidden form's text as caption.
                MessageBox.Show(this, _resourceManager.GetString("HelpOpenFail") + Environment.NewLine + ex.Message, this.Text);
            }
            catch (ArgumentNullException ex)
            {
                MessageBox.Show(this, _resourceManager.GetString("HelpOpenFail") + Environment.NewLine + ex.Message, this.Text);
            }
            catch (Win32Exception ex)
            {
                MessageBox.Show(this, _resourceManager.GetString("HelpOpenFail") + Environment.NewLine + ex.Message, this.Text);
            }
        }

        private void ShowLog(object sender, EventArgs e)
        {
            if (_log == null || _log.IsDisposed)
            {
                _log = new LogForm(this);
                _log.Show();
                return;
            }
            // Activate alone does not restore a minimized window, so the state is reset first.
            if (_log.WindowState == FormWindowState.Minimized) _log.WindowState = FormWindowState.Normal;
            _log.Activate();
        }

        private void ShowSystemStatus(object sender, EventArgs e)
        {
            if (_systemStatus == null || _systemStatus.IsDisposed)
            {
                _systemStatus = new SystemStatusForm(this);
                _systemStatus.Show();
                return;
            }
            if (_systemStatus.WindowState == FormWindowState.Minimized) _systemStatus.WindowState = FormWindowState.Normal;
            _systemStatus.Activate();
        }

        private void OpenAdministrator(object sender, EventArgs e)
        {
            try
            {
                string directoryPath = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
                // The administrator executable is expected beside this one, named from
                // VersionConstants plus ".exe".
                string administratorAppPath = Path.Combine(directoryPath, VersionConstants.AdministratorAppName + ".exe");
                Process.Start(administratorAppPath);
            }
            catch (InvalidOperationException ex)
            {
                MessageBox.Show(this, _resourceManager.GetString("AdministratorOpenFail") + Environment.NewLine + ex.Message, this.Text);
            }
            catch (ArgumentNullException ex)
            {
                MessageBox.Show(this, _resourceManager.GetString("AdministratorOpenFail") + Environment.NewLine + ex.Message, this.Text);
            }
            catch (Win32Exception ex)
            {
                MessageBox.Show(this, _resourceManager.GetString("AdministratorOpenFail") + Environment.NewLine + ex.Message, this.Text);
            }
        }

        /// <summary>
        /// Relaunches this same executable (its assembly, not the runtime that hosts it) with a
        /// command-line switch; Mono has no elevation verb, so it runs as the tray's user. The
        /// service is started by the relaunched process, and the next poll shows the result.
        /// </summary>
        private void StartService(object sender, EventArgs e)
        {
            // The using block disposes only the local Process object; the launched copy keeps
            // running and is not awaited, and the menu reflects the outcome only after a later
            // timer check.
            using (Process process = new Process())
            {
                process.StartInfo.FileName = Application.ExecutablePath;
                // The relaunched executable is expected to act on this switch instead of opening
                // another tray icon.
                process.StartInfo.Arguments = "-startservice";
                process.StartInfo.UseShellExecute = true;
                process.Start();
            }
        }

        /// <summary>
        /// Mirrors StartService with the stop switch.
        /// </summary>
        private void StopService(object sender, EventArgs e)
        {
            using (Process process = new Process())
            {
                process.StartInfo.FileName = Application.ExecutablePath;
                process.StartInfo.Arguments = "-stopservice";
                process.StartInfo.UseShellExecute = true;
                process.Start();
            }
        }

        private void ShowServiceConfig(object sender, EventArgs e)
        {
            if (_serverConfig == null || _serverConfig.IsDisposed)
            {
                // Unlike the log and status windows, a minimized configuration window is activated
                // without restoring its window state first.
                _serverConfig = new ServerConfigForm(this);
                _serverConfig.Show();
                return;
            }
            _serverConfig.Activate();
        }

    }
}
