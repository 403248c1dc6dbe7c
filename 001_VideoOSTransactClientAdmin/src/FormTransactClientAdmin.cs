using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.ServiceModel;
using System.Text;

using VideoOS.Transact.Util;
using VideoOS.Transact.Version;
using VideoOs.Transact.ClientAdmin;

namespace VideoOS.Transact.ClientAdmin
{
    /// <summary>
    /// Main form of the administration tool; hosts the tab control and a close button, and is the
    /// only window the entry point runs.
    /// </summary>
    public class FormTransactClientAdmin : System.Windows.Forms.Form
    {
        private const string _runAsAdminRegPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers";
        private const string _runAsAdminRegValue = "RUNASADMIN";
        private ResourceManager _resourceManager;

        private TransactAdminControl _transactAdminControl;
        private Button _closeButton;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public FormTransactClientAdmin()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Keeps the dialog from being shrunk below 400 by 400 pixels.
            MinimumSize=new System.Drawing.Size(400,400);
            Tag = new ControlTag(7825);

            // Uses the same resource name as Main, so the title suffixes below come from the same
            // table as the start-up messages.
            _resourceManager = new ResourceManager("VideoOS.Transact.ClientAdmin.resources.resources", System.Reflection.Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormTransactClientAdmin));
            this._closeButton = new System.Windows.Forms.Button();
            this._transactAdminControl = new VideoOS.Transact.ClientAdmin.TransactAdminControl();
            this.SuspendLayout();
            // 
            // _closeButton
            // 
            resources.ApplyResources(this._closeButton, "_closeButton");
            this._closeButton.Name = "_closeButton";
            this._closeButton.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // _transactAdminControl
            // 
            resources.ApplyResources(this._transactAdminControl, "_transactAdminControl");
            this._transactAdminControl.Name = "_transactAdminControl";
            // 
            // FormTransactClientAdmin
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this._closeButton);
            this.Controls.Add(this._transactAdminControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.Name = "FormTransactClientAdmin";
            this.Load += new System.EventHandler(this.FormTransactClientAdmin_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.onHelp);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Mono's web requests hand their completion to the calling thread's synchronization
            // context; a web service call made on the UI thread blocks that thread, so with the
            // Forms context installed it waits forever. Without one they complete on the pool.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            ResourceManager resourceManager = new ResourceManager("VideoOS.Transact.ClientAdmin.resources.resources", System.Reflection.Assembly.GetExecutingAssembly());

            //validate the Transact License
            // Is the license valid?
            InstallationMode mode = TransactGlobals.GetInstallationMode(TransactGlobals.TransactLicense);
            // Only a trial licence can expire here; demo and full licences skip the date check and
            // go on to start.
            if (mode == InstallationMode.TRIAL) // is this an expired trial license?
            {
                // Compared with local time, so an expiry date that has passed stops start-up
                // before the single-instance mutex is even created.
                if (TransactGlobals.GetTrialExpiryDate() < System.DateTime.Now)
                {
                    // show a message
                    string msg = resourceManager.GetString("TrialPeriodExceeded");
                    string caption = resourceManager.GetString("ErrorCaption");

                    MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    return;
                }
            }

            bool isFirstInstance = false;
            // The named mutex is created already owned; isFirstInstance is false when another copy
            // holds it, and the name must match across copies for the check to work.
            using (System.Threading.Mutex mutex = new System.Threading.Mutex(true, "TransactAdministrator", out isFirstInstance))
            {
                if (isFirstInstance) //only one instance of Transact admin allowed at a time
                {
                    // When ShowSplash is false, a first instance does nothing and Main returns
                    // without opening any window.
                    if (VersionConstants.ShowSplash)
                    {
                        // Hooked before Application.Run so the splash is closed on the first idle
                        // moment after the main form starts its message loop.
                        Application.Idle += new System.EventHandler(OnAppIdle);

                        Splasher.Show();

                        Application.EnableVisualStyles();
                        Application.Run(new FormTransactClientAdmin());
                        // Released on the thread that owns it, after the main form closes; the
                        // using block then disposes it.
                        mutex.ReleaseMutex();
                    }
                }
                else
                {
                    // A second copy only shows this notice and exits; it never brings the running
                    // copy forward.
                    string msg = resourceManager.GetString("AlreadyRunning");
                    string caption = resourceManager.GetString("Info");

                    MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        private static void OnAppIdle(object sender, System.EventArgs e)
        {
            // Mono raises Idle for the splash thread's message loop too; only the main form's
            // loop (the one thread that is not a background thread) closes the splash.
            if (System.Threading.Thread.CurrentThread.IsBackground)
                return;
            // Unhooks itself so the splash is closed only once, not on every later idle event.
            Application.Idle -= new System.EventHandler(OnAppIdle);
            Splasher.Close();
        }

        private void btnClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void FormTransactClientAdmin_Load(object sender, System.EventArgs e)
        {
            Icon = VersionConstants.TransactIcon;
            Text = VersionConstants.AdminstratorCaption;

            InstallationMode mode = TransactGlobals.GetInstallationMode(TransactGlobals.TransactLicense);

            if (mode == InstallationMode.DEMO)
            {
                Text = Text + _resourceManager.GetString("Demo");
            }

            else if (mode == InstallationMode.TRIAL)
            {
                // The Trial resource string is a format string whose first placeholder takes the
                // expiry date.
                Text = Text + string.Format(_resourceManager.GetString("Trial"), TransactGlobals.GetTrialExpiryDate());
            }

            // Init connects the data model, so the window text is set before any delay from
            // connecting.
            _transactAdminControl.Init();

            // This will bring the Dialog to the foreground, of you are using the ALT + TAB functionality
            Activate();
        }
        
        void onHelp(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            TransactHelp.HelpRequested(this);
            // Marked handled so the help request does not bubble up to a parent control.
            hlpevent.Handled = true;
        }

    }
}
