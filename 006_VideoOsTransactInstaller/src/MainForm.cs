/*
 * Drives a seven-step installation wizard whose position is held in _currentStep, from 0 (install
 * check) through 1 to 5 (license, information, database selection, database installation, silent
 * components) to 6 (complete). SetStep turns that number into which panel is visible and which
 * arrow label is shown. _nextButton_Click does the current step's work before advancing: it checks
 * the entered information, optionally installs SQL Express, creates or updates the database, and
 * runs the server installer. Most failures keep the wizard on the same step, but a failed database
 * update or server install jumps to step 6 through GotoEnd. The Enabled state of _stepServerLabel
 * doubles as the "server still needed" flag, and the Cancel caption "&Close" marks the finished
 * state that Exit checks.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using VideoOS.Transact;
using VideoOS.Transact.Util;
using VideoOS.Transact.Version;


namespace VideoOs.Transact.Installer
{
    /// <summary>
    /// Summary description for MainForm.
    /// </summary>
    public class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Null until MainForm_Load creates it; Exit reads it to fetch the confirmation text.
        /// </summary>
        private System.Resources.ResourceManager _resourceManager;
        private System.Windows.Forms.GroupBox _StepsBox;
        /// <summary>
        /// _step1Label to _step6Label are arrow markers for steps 1 to 6; SetStep puts "---&gt;" in
        /// the one for the current step and clears the rest.
        /// </summary>
        private System.Windows.Forms.Label _step1Label;
        private System.Windows.Forms.Label _step2Label;
        private System.Windows.Forms.Label _step3Label;
        private System.Windows.Forms.Label _step4Label;
        private System.Windows.Forms.Label _step5Label;
        private System.Windows.Forms.Label _step6Label;
        private System.Windows.Forms.Label _stepLicenseLabel;
        private System.Windows.Forms.Label _stepInformationLabel;
        private System.Windows.Forms.Label _stepDBSelectLabel;
        private System.Windows.Forms.Label _stepDBInstallLabel;
        private System.Windows.Forms.Label _stepCompleteLabel;
        /// <summary>
        /// Its Enabled state is used as data: ServerInstalled clears it when a server is already
        /// installed, and steps 4 and 5 read it to decide whether to skip to the end or run
        /// ServerInstall.
        /// </summary>
        private System.Windows.Forms.Label _stepServerLabel;
        private System.Windows.Forms.Button _backButton;
        private System.Windows.Forms.Button _nextButton;
        private System.Windows.Forms.Button _cancelButton;
        /// <summary>
        /// The six step panels; SetStep shows only the one whose index equals the current step (0
        /// to 5), and none at step 6.
        /// </summary>
        private InstallCheckControl _installCheckControl;
        private LicenseControl _licenseControl;
        private InformationControl _informationControl;
        private DatabaseSelectionControl _databaseSelectionControl;
        private DatabaseInstallationControl _databaseInstallationControl;
        private SilentComponentsControl _silentComponentsControl;

        /// <summary>
        /// Wizard position from 0 to 6; only the Next and Back handlers and GotoEnd change it, and
        /// each then passes it to SetStep so the display follows it.
        /// </summary>
        private int _currentStep = 0;

        public MainForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        #region public methods
        /// <summary>
        /// Enabled flags for Back, Next and Cancel, in that order; it is public so code outside
        /// this class can set them too.
        /// </summary>
        public void SetButtonState(bool back, bool next, bool cancel)
        {
            _backButton.Enabled = back;
            _nextButton.Enabled = next;
            _cancelButton.Enabled = cancel;
        }

        /// <summary>
        /// Passing true disables the server step label, so step 4 jumps straight to the end and
        /// step 5 does not run ServerInstall.
        /// </summary>
        public void ServerInstalled(bool installed)
        {
            _stepServerLabel.Enabled = !installed;
        }

        /// <summary>
        /// Runs the full Next logic exactly as a click would, including validation and the current
        /// step's work, and advances _currentStep only if nothing returns early.
        /// </summary>
        public void GotoNext()
        {
            _nextButton_Click(this, new EventArgs());
        }
        #endregion

        #region helper methods
        /// <summary>
        /// Example: SetStep(3) puts the arrow on _step3Label and shows only
        /// _databaseSelectionControl; SetStep(0) shows _installCheckControl with no arrow, and
        /// SetStep(6) shows no panel.
        /// </summary>
        private void SetStep(int i)
        {
            _step1Label.Text = (i == 1) ? "--->" : "";
            _step2Label.Text = (i == 2) ? "--->" : "";
            _step3Label.Text = (i == 3) ? "--->" : "";
            _step4Label.Text = (i == 4) ? "--->" : "";
            _step5Label.Text = (i == 5) ? "--->" : "";
            _step6Label.Text = (i == 6) ? "--->" : "";
            _installCheckControl.Visible = (i == 0);
            _licenseControl.Visible = (i == 1);
            _informationControl.Visible = (i == 2);
            _databaseSelectionControl.Visible = (i == 3);
            _databaseInstallationControl.Visible = (i == 4);
            _silentComponentsControl.Visible = (i == 5);
            // Exit uses this caption to recognise the finished state, so both "&Close" literals
            // must stay identical.
            if (i == 6)
            {
                _cancelButton.Text = "&Close";
            }
            // Update repaints at once, so the new step is drawn before any long synchronous
            // database or installer work that follows in the same click handler.
            this.Invalidate();
            this.Update();
        }

        /// <summary>
        /// Used on normal completion and also after a failed database update or server install; in
        /// each case only Cancel (captioned Close by SetStep) stays enabled.
        /// </summary>
        private void GotoEnd()
        {
            _currentStep = 6;
            SetStep(_currentStep);
            this.Cursor = Cursors.Default;
            SetButtonState(false, false, true);
            return;
        }
        #endregion

        #region event handlers
        /// <summary>
        /// Does the current step's work first and reaches the increment at the bottom only if
        /// nothing returned early, so an early return keeps the wizard where it is (or on step 6
        /// after GotoEnd). Steps 0 and 1 have no work here and simply advance.
        /// </summary>
        private void _nextButton_Click(object sender, System.EventArgs e)
        {
            // Step 2
            if (_currentStep == 2)
            {
                // If CheckInfo rejects the input, returning keeps the wizard on step 2 and leaves
                // the buttons unchanged.
                if (_informationControl.CheckInfo())
                    SetButtonState(true, true, true);
                else
                    return;
            }

            // Step 3
            if (_currentStep == 3)
            {
                // All buttons are disabled while SQL Express installs; if it fails, the wizard is
                // redrawn at step 3 with the buttons enabled so the user can retry or go back.
                if (_databaseSelectionControl.installSQLExpress)
                {
                    using (new WaitCursor())
                    {
                        SetButtonState(false, false, false);
                        if (!_databaseSelectionControl.InstallSQL())
                        {
                            SetStep(3);
                            this.Cursor = Cursors.Default;
                            SetButtonState(true, true, true);
                            return;
                        }
                        else
                        {
                            // This flag is set in both branches, so going back and changing the
                            // choice overwrites any earlier value.
                            _databaseInstallationControl.installedSQLExpress = true;
                            SetButtonState(true, true, true);
                        }
                    }
                }
                else
                {
                    _databaseInstallationControl.installedSQLExpress = false;
                    SetButtonState(true, true, true);
                }
            }

            // Step 4 DB Install
            else if (_currentStep == 4)
            {
                SetButtonState(false, false, false);
                this.Cursor = Cursors.WaitCursor;
                // A new database runs ExistDatabase against "master" and then CreateTransactDB; a
                // failure in either keeps the wizard at step 4. An existing database is checked
                // and upgraded instead.
                if (_databaseInstallationControl.newDB)
                {
                    string server = "";
                    if (_databaseSelectionControl.installSQLExpress)
                    {
                        // With SQL Express, the fixed data source from TransactConstants replaces
                        // the server chosen in the selection panel, and MoveOldDB runs before any
                        // database call.
                        server = TransactConstants.DbDataSourceName;
                        DatabaseInstall.MoveOldDB();
                    }
                    else
                    {
                        server = _databaseSelectionControl.selectedDatabaseServer;
                    }

                    // Check if SQL database already exists
                    try
                    {
                        DatabaseInstall.ExistDatabase(server, "master", _databaseInstallationControl);
                    }
                    catch (System.Data.SqlClient.SqlException sqe)
                    {
                        string resource = Assembly.GetExecutingAssembly().GetName().Name + ".Resource";
                        ResourceManager resourceManager = new ResourceManager(resource, Assembly.GetExecutingAssembly());
                        System.Windows.Forms.MessageBox.Show(this, sqe.Message, VersionConstants.ProductNameFull, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        SetStep(4);
                        this.Cursor = Cursors.Default;
                        SetButtonState(true, true, true);
                        return;
                    }

                    if (!DatabaseInstall.CreateTransactDB(server, TransactConstants.DbDataBaseName, _databaseInstallationControl))
                    {
                        SetStep(4);
                        this.Cursor = Cursors.Default;
                        SetButtonState(true, true, true);
                        return;
                    }
                }
                else
                {
                    // Records whether ExistDatabase threw a SqlException; unlike the new-database
                    // branch, the message shown is prefixed with the DBExistFail resource text.
                    bool correctDb = true;
                    try
                    {
                        DatabaseInstall.ExistDatabase(_databaseSelectionControl.selectedDatabaseServer, TransactConstants.DbDataBaseName, _databaseInstallationControl);
                    }
                    catch (System.Data.SqlClient.SqlException sqe)
                    {
                        string resource = Assembly.GetExecutingAssembly().GetName().Name + ".Resource";
                        ResourceManager resourceManager = new ResourceManager(resource, Assembly.GetExecutingAssembly());
                        System.Windows.Forms.MessageBox.Show(this, resourceManager.GetString("DBExistFail") + Environment.NewLine + sqe.Message, VersionConstants.ProductNameFull, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        correctDb = false;
                    }
                    if (!correctDb)
                    {
                        this.Cursor = Cursors.Default;
                        SetButtonState(true, true, true);
                        return;
                    }
                    // upgrade from Transact 2.2
                    if (DatabaseInstall.IsTransact22Database(_databaseSelectionControl.selectedDatabaseServer, TransactConstants.DbDataBaseName))
                    {
                        // A database that IsTransact22Database accepts first goes through
                        // UpdateTransact22Database, and every existing database then goes through
                        // UpdateDatabase; either failure ends the wizard instead of allowing a
                        // retry.
                        if (!DatabaseInstall.UpdateTransact22Database(_databaseSelectionControl.selectedDatabaseServer, TransactConstants.DbDataBaseName, _databaseInstallationControl))
                        {
                            GotoEnd();
                            return;
                        }
                    }
                    if (!DatabaseInstall.UpdateDatabase(_databaseSelectionControl.selectedDatabaseServer, TransactConstants.DbDataBaseName, _databaseInstallationControl))
                    {
                        GotoEnd();
                        return;
                    }
                }

                // Skip to the End if not installing a server as well
                if (!_stepServerLabel.Enabled)
                {
                    // Reached only after the database work has succeeded; with no server to
                    // install, step 5 is skipped.
                    GotoEnd();
                    return;
                }
                this.Cursor = Cursors.Default;
                // Back is disabled from here on, so the finished database step cannot be
                // revisited.
                SetButtonState(false, true, true);
            }
            else if (_currentStep == 5)
            {
                // Silent install
                SetButtonState(false, false, false);
                this.Cursor = Cursors.WaitCursor;
                // The server installer runs only if ServerInstalled(true) has not been called;
                // otherwise step 5 just advances.
                if (_stepServerLabel.Enabled)
                {
                    ServerInstall serverInstall = new ServerInstall();
                    if (!serverInstall.InstallServer())
                    {
                        GotoEnd();
                        return;
                    }
                }

                this.Cursor = Cursors.Default;
                // Only Cancel stays enabled; the increment below moves to step 6, where SetStep
                // relabels it Close.
                SetButtonState(false, false, true);
            }

            _currentStep++;
            SetStep(_currentStep);
        }

        private void _backButton_Click(object sender, System.EventArgs e)
        {
            // Moves back one step without doing any step work; this code disables Back at step 0
            // when the form loads and from step 5 on.
            _currentStep--;
            SetStep(_currentStep);
        }

        private void _cancelButton_Click(object sender, System.EventArgs e)
        {
            Exit();
        }

        /// <summary>
        /// Exit
        /// </summary>
        public void Exit()
        {
            // The "&Close" caption set by SetStep(6) means installation is finished, so the
            // application quits without asking; before that, it quits only if the user answers
            // Yes.
            if (_cancelButton.Text != "&Close")
            {
                string type = _resourceManager.GetString("WantToTerminate");
                DialogResult dr = MessageBox.Show(this, type, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                if (dr == DialogResult.Yes)
                    Application.Exit();
            }
            else
            {
                Application.Exit();
            }
        }

        private void MainForm_Load(object sender, System.EventArgs e)
        {
            // The resource base name is the executing assembly's name plus ".Resource"; Main and
            // the Next handler build the same name for their own lookups.
            string resource = Assembly.GetExecutingAssembly().GetName().Name + ".Resource";
            _resourceManager = new ResourceManager(resource, Assembly.GetExecutingAssembly());
            this.Text = VersionConstants.InstallerCaption;
            this.Icon = VersionConstants.TransactIcon;
            // Shows step 0 with only Cancel enabled, and the next line disables Cancel too, so at
            // step 0 no button is enabled until something calls SetButtonState.
            SetStep(_currentStep);
            SetButtonState(false, false, true);
            _cancelButton.Enabled = false; // Cancel always disabled until DB installed....
            // Five of the six panels get a reference to this form; _silentComponentsControl does
            // not get one here.
            _installCheckControl.mainForm = this;
            _licenseControl.mainForm = this;
            _informationControl.mainForm = this;
            _databaseSelectionControl.mainForm = this;
            _databaseInstallationControl.mainForm = this;
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// This method is required for Windows Form Designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this._StepsBox = new System.Windows.Forms.GroupBox();
            this._stepDBSelectLabel = new System.Windows.Forms.Label();
            this._step6Label = new System.Windows.Forms.Label();
            this._step2Label = new System.Windows.Forms.Label();
            this._step1Label = new System.Windows.Forms.Label();
            this._stepInformationLabel = new System.Windows.Forms.Label();
            this._stepLicenseLabel = new System.Windows.Forms.Label();
            this._step5Label = new System.Windows.Forms.Label();
            this._step4Label = new System.Windows.Forms.Label();
            this._stepServerLabel = new System.Windows.Forms.Label();
            this._step3Label = new System.Windows.Forms.Label();
            this._stepCompleteLabel = new System.Windows.Forms.Label();
            this._stepDBInstallLabel = new System.Windows.Forms.Label();
            this._backButton = new System.Windows.Forms.Button();
            this._nextButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._silentComponentsControl = new SilentComponentsControl();
            this._databaseInstallationControl = new VideoOs.Transact.Installer.DatabaseInstallationControl();
            this._databaseSelectionControl = new VideoOs.Transact.Installer.DatabaseSelectionControl();
            this._installCheckControl = new VideoOs.Transact.Installer.InstallCheckControl();
            this._informationControl = new VideoOs.Transact.Installer.InformationControl();
            this._licenseControl = new VideoOs.Transact.Installer.LicenseControl();
            this._StepsBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // _StepsBox
            // 
            this._StepsBox.Controls.Add(this._stepDBSelectLabel);
            this._StepsBox.Controls.Add(this._step6Label);
            this._StepsBox.Controls.Add(this._step2Label);
            this._StepsBox.Controls.Add(this._step1Label);
            this._StepsBox.Controls.Add(this._stepInformationLabel);
            this._StepsBox.Controls.Add(this._stepLicenseLabel);
            this._StepsBox.Controls.Add(this._step5Label);
            this._StepsBox.Controls.Add(this._step4Label);
            this._StepsBox.Controls.Add(this._stepServerLabel);
            this._StepsBox.Controls.Add(this._step3Label);
            this._StepsBox.Controls.Add(this._stepCompleteLabel);
            this._StepsBox.Controls.Add(this._stepDBInstallLabel);
            resources.ApplyResources(this._StepsBox, "_StepsBox");
            this._StepsBox.Name = "_StepsBox";
            this._StepsBox.TabStop = false;
            // 
            // _stepDBSelectLabel
            // 
            resources.ApplyResources(this._stepDBSelectLabel, "_stepDBSelectLabel");
            this._stepDBSelectLabel.Name = "_stepDBSelectLabel";
            // 
            // _step6Label
            // 
            resources.ApplyResources(this._step6Label, "_step6Label");
            this._step6Label.Name = "_step6Label";
            // 
            // _step2Label
            // 
            resources.ApplyResources(this._step2Label, "_step2Label");
            this._step2Label.Name = "_step2Label";
            // 
            // _step1Label
            // 
            resources.ApplyResources(this._step1Label, "_step1Label");
            this._step1Label.Name = "_step1Label";
            // 
            // _stepInformationLabel
            // 
            resources.ApplyResources(this._stepInformationLabel, "_stepInformationLabel");
            this._stepInformationLabel.Name = "_stepInformationLabel";
            // 
            // _stepLicenseLabel
            // 
            resources.ApplyResources(this._stepLicenseLabel, "_stepLicenseLabel");
            this._stepLicenseLabel.Name = "_stepLicenseLabel";
            // 
            // _step5Label
            // 
            resources.ApplyResources(this._step5Label, "_step5Label");
            this._step5Label.Name = "_step5Label";
            // 
            // _step4Label
            // 
            resources.ApplyResources(this._step4Label, "_step4Label");
            this._step4Label.Name = "_step4Label";
            // 
            // _stepServerLabel
            // 
            resources.ApplyResources(this._stepServerLabel, "_stepServerLabel");
            this._stepServerLabel.Name = "_stepServerLabel";
            // 
            // _step3Label
            // 
            resources.ApplyResources(this._step3Label, "_step3Label");
            this._step3Label.Name = "_step3Label";
            // 
            // _stepCompleteLabel
            // 
            resources.ApplyResources(this._stepCompleteLabel, "_stepCompleteLabel");
            this._stepCompleteLabel.Name = "_stepCompleteLabel";
            // 
            // _stepDBInstallLabel
            // 
            resources.ApplyResources(this._stepDBInstallLabel, "_stepDBInstallLabel");
            this._stepDBInstallLabel.Name = "_stepDBInstallLabel";
            // 
            // _backButton
            // 
            resources.ApplyResources(this._backButton, "_backButton");
            this._backButton.Name = "_backButton";
            this._backButton.UseVisualStyleBackColor = true;
            this._backButton.Click += new System.EventHandler(this._backButton_Click);
            // 
            // _nextButton
            // 
            resources.ApplyResources(this._nextButton, "_nextButton");
            this._nextButton.Name = "_nextButton";
            this._nextButton.UseVisualStyleBackColor = true;
            this._nextButton.Click += new System.EventHandler(this._nextButton_Click);
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            // 
            // _silentComponentsControl
            // 
            resources.ApplyResources(this._silentComponentsControl, "_silentComponentsControl");
            this._silentComponentsControl.Name = "_silentComponentsControl";
            // 
            // _databaseInstallationControl
            // 
            resources.ApplyResources(this._databaseInstallationControl, "_databaseInstallationControl");
            this._databaseInstallationControl.Name = "_databaseInstallationControl";
            // 
            // _databaseSelectionControl
            // 
            resources.ApplyResources(this._databaseSelectionControl, "_databaseSelectionControl");
            this._databaseSelectionControl.Name = "_databaseSelectionControl";
            // 
            // _installCheckControl
            // 
            resources.ApplyResources(this._installCheckControl, "_installCheckControl");
            this._installCheckControl.Name = "_installCheckControl";
            // 
            // _informationControl
            // 
            resources.ApplyResources(this._informationControl, "_informationControl");
            this._informationControl.Name = "_informationControl";
            // 
            // _licenseControl
            // 
            resources.ApplyResources(this._licenseControl, "_licenseControl");
            this._licenseControl.Name = "_licenseControl";
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._silentComponentsControl);
            this.Controls.Add(this._databaseInstallationControl);
            this.Controls.Add(this._databaseSelectionControl);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._nextButton);
            this.Controls.Add(this._backButton);
            this.Controls.Add(this._installCheckControl);
            this.Controls.Add(this._informationControl);
            this.Controls.Add(this._licenseControl);
            this.Controls.Add(this._StepsBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this._StepsBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Check for NetFramework 3.0 or later install
            string[] subkeys = RegistryTools.GetRegistrySubKeys("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP");
            // Names are compared exactly and case-sensitively, so only subkeys named "v3.0",
            // "v3.5" or "v4" let the form start; the first match runs the whole application and
            // then returns.
            foreach (string n in subkeys)
            {
                if (n.Equals("v3.0") || n.Equals("v3.5") || n.Equals("v4"))
                {
                    Application.Run(new MainForm());
                    return;
                }
            }

            // Reached only when no matching key is found: a message from the assembly's resources
            // is shown and the program ends without opening the form.
            string resource = Assembly.GetExecutingAssembly().GetName().Name + ".Resource";
            ResourceManager resourceManager = new ResourceManager(resource, Assembly.GetExecutingAssembly());
            System.Windows.Forms.MessageBox.Show(resourceManager.GetString("NetFrameWorkMissing"), VersionConstants.ProductNameFull);
            return;
        }
    }
}
