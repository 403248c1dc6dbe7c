using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Sql;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using VideoOS.Installation;

namespace VideoOs.Transact.Installer
{
    public class DatabaseSelectionControl : UserControl
    {
        /// <summary>
        /// Installation will use the Local System, which is not a member of any group.
        /// This SID does not resolve properly even if it is used in a SQL install.
        /// </summary>
        private static string _ntAuthoritySystemSid = "S-1-5-18"; // must resolve to NT AUTHORITY\SYSTEM

        /// <summary>
        /// Installation will use the LOCAL SERVICE account.
        /// This is a member of the Users group.
        /// </summary>
        private static string _ntAuthorityLocalServiceSid = "S-1-5-19"; // must resolve to NT AUTHORITY\LOCAL SERVICE

        /// <summary>
        /// Installation will use the NETWORK SERVICE account.
        /// This is a member of the Users group.
        /// </summary>
        private static string _ntAuthorityNetworkServiceSid = "S-1-5-20"; // must resolve to NT AUTHORITY\NETWORK SERVICE

        /// <summary>
        /// Placeholders {0} to {3} are filled by InstallSQL with the sa password and three account
        /// names, each already escaped for use inside the surrounding quotes.
        /// </summary>
        private static string _sqlInstallArguments =
            " -QB" + // EXE self-extractor
            " /QB" + // Require user to add /qb flag (windows SQL installer) to enable full SQL install - on Win2k SP3?
            " INSTANCENAME=\"VideoOS_Transact\"" + // Installed Instance name
            " SECURITYMODE=SQL" + // installed with SQL Security
            " DISABLENETWORKPROTOCOLS=1" + // Install to start with SQL Network Access disabled
            " SQLBROWSERAUTOSTART=1" + // SQL Browser needs to start class(es)
            " ENABLERANU=1" + // enable instance for runtime use
            " SAPWD=\"{0}\"" + // SQL login name sa password
            " ADDLOCAL=SQL_Engine,SQL_Data_Files,SQL_SharedTools,Client_Components,Connectivity" + // Install Services, Tools, Client, and Connectivity components
            " SQLBROWSERACCOUNT=\"{1}\"" + // SQL browser Windows account
            " SQLACCOUNT=\"{2}\"" + // SQL service Windows account
            " AGTACCOUNT=\"{3}\"";  // SQL agent Windows account

        public delegate void DatabaseCheckDoneDelegate(string[] existing);
        /// <summary>
        /// Link to main form to enable and disable navigation buttons.
        /// </summary>
        MainForm _mainForm = null;

        /// <summary>
        /// Worker thread checking for MS SQL machine.
        /// </summary>
        System.Threading.Thread _databaseCheckThread;

        // propagate localize information
        ResourceManager _resourceManager;

        private System.ComponentModel.IContainer components = null;
        private GroupBox _databaseGroupBox;
        private RadioButton _installDBRadioButton;
        private ComboBox _databasesComboBox;
        private Label _databasesLabel;
        private RadioButton _ExistingDBRadioButton;
        private LinkLabel _databaseLinkLabel;
        private Label _saLabel;
        private ComboBox _sqlUsersComboBox;
        private Label _sqlServicesLabel;
        private TextBox _saPassword;

        /// <summary>
        /// Set main form reference.
        /// </summary>
        public MainForm mainForm
        {
            set
            {
                _mainForm = value;
            }
        }

        /// <summary>
        /// Has user selected to install the MS SQL express server.
        /// </summary>
        public bool installSQLExpress
        {
            get
            {
                return _installDBRadioButton.Checked;
            }
        }

        /// <summary>
        /// Server selected by user for Video Docs to use.
        /// </summary>
        public string selectedDatabaseServer
        {
            get
            {
                // Returns the combo text, so a server typed by hand is used as well as one picked
                // from the list.
                return _databasesComboBox.Text;
            }
        }

        /// <summary>
        /// Constructor for this panel.
        /// </summary>
        public DatabaseSelectionControl()
        {
            InitializeComponent();

            string resourceFileName = Assembly.GetExecutingAssembly().GetName().Name + ".Resource";
            _resourceManager = new ResourceManager(resourceFileName, Assembly.GetExecutingAssembly());

            // Assemble the usable pull down of selecting install database server rules
            _sqlUsersComboBox.Items.Clear();
            // Names are resolved from SIDs so the account names come out in the local system
            // language; a lookup failure throws out of the constructor.
            string username = GetStandardWindowsUserName(_ntAuthoritySystemSid);
            _sqlUsersComboBox.Items.Add(username);
            username = GetStandardWindowsUserName(_ntAuthorityLocalServiceSid);
            _sqlUsersComboBox.Items.Add(username);
            username = GetStandardWindowsUserName(_ntAuthorityNetworkServiceSid);
            _sqlUsersComboBox.Items.Add(username);
            // The order added here makes the first account the default; the designer's empty
            // placeholder item was cleared above.
            _sqlUsersComboBox.SelectedIndex = 0;
        }

        private void DatabaseSelectionControl_VisibleChanged(object sender, EventArgs e)
        {
            // Runs each time the page becomes visible, so a new search thread starts on every
            // visit; navigation stays disabled until DatabaseCheckDone re-enables it.
            if (Visible && _mainForm != null)
            {
                // level up: setup visual aids
                _mainForm.SetButtonState(false, false, false);
                Cursor = Cursors.WaitCursor;
                // The server list is only editable when the existing server option is checked.
                _databasesLabel.Enabled = _ExistingDBRadioButton.Checked;
                _databasesComboBox.Enabled = _ExistingDBRadioButton.Checked;

                // start thread to check for database servers
                _databaseCheckThread = new System.Threading.Thread(new ThreadStart(DatabaseCheck));
                _databaseCheckThread.Name = "FindSQLServers";
                _databaseCheckThread.Start();
            }
        }

        /// <summary>
        /// Link label clicked, launch brower to MS's registration site
        /// for getting the free SQL Server Express Editions 2005/8
        /// </summary>
        private void _databaseLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.microsoft.com/sql/editions/express/redistregister.mspx");
        }

        /// <summary>
        /// Called when any option is clicked since this is a radio button group
        /// </summary>
        private void _ExistingDBRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // One handler serves both radio buttons, so each control group is enabled to match
            // whichever option is checked.
            _databasesLabel.Enabled = _ExistingDBRadioButton.Checked;
            _databasesComboBox.Enabled = _ExistingDBRadioButton.Checked;
            _saLabel.Enabled = _installDBRadioButton.Checked;
            _saPassword.Enabled = _installDBRadioButton.Checked;
            _sqlServicesLabel.Enabled = _installDBRadioButton.Checked;
            _sqlUsersComboBox.Enabled = _installDBRadioButton.Checked;
        }

        private void DatabaseCheck()
        {
            string[] existingDatabaseServers = new string[0];
            try
            {
                // Any enumeration failure leaves the empty array, so the page still finishes and
                // re-enables navigation.
                existingDatabaseServers = DatabaseSelectionControl.GetSQLServers();
            }
            catch
            {
                // no test.. could be that SQL is installed but service is not running?
            }

            // inform main dialog that all is done, it must use BeginInvoke
            // to move to UI thread
            DatabaseCheckDone(existingDatabaseServers);
        }

        /// <summary>
        /// Database check complete, data available
        /// This method must be callable from any thread.
        /// </summary>
        public void DatabaseCheckDone(string[] existing)
        {
            // correct thread check
            if (InvokeRequired)
            {
                // notify main thread and return
                this.BeginInvoke(new DatabaseCheckDoneDelegate(DatabaseCheckDone), new object[] { existing });
                // Callers on the worker thread return here; the UI update runs later on the UI
                // thread.
                return;
            }

            _databasesComboBox.Items.Clear();
            _databasesComboBox.Items.AddRange(existing);
            // Selecting the first entry only when nothing is selected keeps a choice the user
            // already made.
            if (_databasesComboBox.SelectedIndex == -1 && _databasesComboBox.Items.Count > 0)
            {
                _databasesComboBox.SelectedIndex = 0;
            }

            // has to be done once visible, done, enable forward
            foreach (string s in _databasesComboBox.Items)
            {
                // The last local server in sorted order ends up selected, overriding the default
                // first entry.
                if (s == Environment.MachineName || s.StartsWith(Environment.MachineName + "\\"))
                {
                    _databasesComboBox.SelectedItem = s;
                    // Only an exact match on the instance this installer creates blocks a new
                    // install, so it is never installed over; other local instances are only
                    // preselected.
                    if (s == Environment.MachineName + "\\VIDEOOS_TRANSACT")
                    {
                        _installDBRadioButton.Enabled = false; //Don't want to install over an existing database.
                        _ExistingDBRadioButton.Select();
                    }
                }
            }

            // Re-enables navigation only after the list is filled, pairing with the disable when
            // the page became visible.
            _mainForm.SetButtonState(true, true, true);
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Static method, but does require SQL Server to be installed
        /// in order to function.
        /// </summary>
        public static string[] GetSQLServers()
        {
            SqlDataSourceEnumerator instance = SqlDataSourceEnumerator.Instance;
            DataTable table = instance.GetDataSources();

            string instances = "";
            foreach (DataRow row in table.Rows)
            {
                if (instances.Length > 0)
                {
                    instances += ",";
                }
                // A DBNull or empty instance name marks a default instance, which is listed by
                // server name alone.
                if (row["InstanceName"] is string && !((row["InstanceName"] as string).Equals("")))
                {
                    instances += row["ServerName"] + @"\" + row["InstanceName"];
                }
                else
                {
                    instances += row["ServerName"];
                }
            }
            // Splitting on a comma means an empty row set still yields one empty entry rather than
            // an empty array.
            List<string> res = new List<string>(instances.Split(","[0]));
            res.Sort();

            return res.ToArray();
        }

        public bool InstallSQL()
        {
            string resourceFileName = Assembly.GetExecutingAssembly().GetName().Name + ".Resource";
            ResourceManager resourceManager = new ResourceManager(resourceFileName, Assembly.GetExecutingAssembly());

            // A weak password is only a warning; choosing Yes proceeds with it.
            if (!PasswordComplexity.IsComplex(_saPassword.Text))
            {
                DialogResult dr = MessageBox.Show(this, resourceManager.GetString("PasswordComplexityFail"),
                    VideoOS.Transact.Version.VersionConstants.ProductNameFull,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (dr == DialogResult.No)
                {
                    return false;
                }
            }
            
            string databaseInstaller;
            try
            {
                databaseInstaller = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // The installer is expected in a fixed subfolder next to this assembly.
                databaseInstaller = Path.Combine(databaseInstaller, "DataBaseInstaller\\SQLEXPRESS");
                databaseInstaller = Path.Combine(databaseInstaller, "sqlexpr.exe");

                // /QB /QN is the silent install
                string arguments = String.Format(_sqlInstallArguments, // Format string above
                        EscapeQuotedArgument(_saPassword.Text), // SQL sa password
                        EscapeQuotedArgument(_sqlUsersComboBox.Text), EscapeQuotedArgument(_sqlUsersComboBox.Text), EscapeQuotedArgument(_sqlUsersComboBox.Text)); // SQL windows username - same for all 3

                using (Process p = new Process())
                {
                    p.StartInfo.FileName = databaseInstaller;
                    p.StartInfo.Arguments = arguments;
                    p.StartInfo.UseShellExecute = false;
                    p.Start();
                    // Blocks the calling thread until the installer exits; any nonzero exit code
                    // counts as failure without a message.
                    p.WaitForExit();
                    int exitCode = p.ExitCode;
                    if (exitCode != 0)
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this,
                    resourceManager.GetString("SQLExpressInstallFail")
                    + Environment.NewLine + ex.Message,
                    VideoOS.Transact.Version.VersionConstants.ProductNameFull,
                    MessageBoxButtons.OK,MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Escapes a value so it stays a single argument when placed between double quotes.
        /// </summary>
        private static string EscapeQuotedArgument(string value)
        {
            // Null and empty pass through as is; String.Format then leaves the quoted slot empty.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            StringBuilder escaped = new StringBuilder();
            int backslashes = 0;
            foreach (char ch in value)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                // A quote needs every preceding backslash doubled plus one more to escape itself,
                // e.g. a\" becomes a\\\"; backslashes before any other character pass through
                // unchanged.
                escaped.Append('\\', ch == '"' ? backslashes * 2 + 1 : backslashes);
                escaped.Append(ch);
                backslashes = 0;
            }
            // Trailing backslashes are doubled so the closing quote added by the format string is
            // not escaped, e.g. pass\ becomes pass\\.
            escaped.Append('\\', backslashes * 2);
            return escaped.ToString();
        }

        /// <summary>
        /// Resolves a well-known SID to its DOMAIN\name account name.
        /// </summary>
        /// <param name="sid">String format of the SID of the reference user. ie. S-1-5-18</param>
        public static string GetStandardWindowsUserName(string sid)
        {
            // The managed lookup gives the same name as the advapi32 calls and also runs where
            // advapi32 is not there (Mono on Linux); an unknown SID throws.
            return new System.Security.Principal.SecurityIdentifier(sid).Translate(typeof(System.Security.Principal.NTAccount)).Value;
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
            this._databaseGroupBox = new System.Windows.Forms.GroupBox();
            this._saPassword = new System.Windows.Forms.TextBox();
            this._saLabel = new System.Windows.Forms.Label();
            this._sqlUsersComboBox = new System.Windows.Forms.ComboBox();
            this._sqlServicesLabel = new System.Windows.Forms.Label();
            this._databaseLinkLabel = new System.Windows.Forms.LinkLabel();
            this._databasesComboBox = new System.Windows.Forms.ComboBox();
            this._databasesLabel = new System.Windows.Forms.Label();
            this._ExistingDBRadioButton = new System.Windows.Forms.RadioButton();
            this._installDBRadioButton = new System.Windows.Forms.RadioButton();
            this._databaseGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // _databaseGroupBox
            // 
            this._databaseGroupBox.Controls.Add(this._saPassword);
            this._databaseGroupBox.Controls.Add(this._saLabel);
            this._databaseGroupBox.Controls.Add(this._sqlUsersComboBox);
            this._databaseGroupBox.Controls.Add(this._sqlServicesLabel);
            this._databaseGroupBox.Controls.Add(this._databaseLinkLabel);
            this._databaseGroupBox.Controls.Add(this._databasesComboBox);
            this._databaseGroupBox.Controls.Add(this._databasesLabel);
            this._databaseGroupBox.Controls.Add(this._ExistingDBRadioButton);
            this._databaseGroupBox.Controls.Add(this._installDBRadioButton);
            this._databaseGroupBox.Location = new System.Drawing.Point(8, 8);
            this._databaseGroupBox.Name = "_databaseGroupBox";
            this._databaseGroupBox.Size = new System.Drawing.Size(472, 232);
            this._databaseGroupBox.TabIndex = 1;
            this._databaseGroupBox.TabStop = false;
            this._databaseGroupBox.Text = "SQL server installation/selection";
            // 
            // _saPassword
            // 
            this._saPassword.Location = new System.Drawing.Point(206, 69);
            this._saPassword.Name = "_saPassword";
            this._saPassword.Size = new System.Drawing.Size(255, 20);
            this._saPassword.TabIndex = 13;
            this._saPassword.Text = "tempPWD1234";
            this._saPassword.UseSystemPasswordChar = true;
            // 
            // _saLabel
            // 
            this._saLabel.AutoSize = true;
            this._saLabel.Location = new System.Drawing.Point(16, 72);
            this._saLabel.Name = "_saLabel";
            this._saLabel.Size = new System.Drawing.Size(154, 13);
            this._saLabel.TabIndex = 12;
            this._saLabel.Text = "System administrator password:";
            // 
            // _sqlUsersComboBox
            // 
            this._sqlUsersComboBox.FormattingEnabled = true;
            this._sqlUsersComboBox.Items.AddRange(new object[] {
            ""});
            this._sqlUsersComboBox.Location = new System.Drawing.Point(206, 42);
            this._sqlUsersComboBox.Name = "_sqlUsersComboBox";
            this._sqlUsersComboBox.Size = new System.Drawing.Size(255, 21);
            this._sqlUsersComboBox.TabIndex = 11;
            // 
            // _sqlServicesLabel
            // 
            this._sqlServicesLabel.AutoSize = true;
            this._sqlServicesLabel.Location = new System.Drawing.Point(16, 45);
            this._sqlServicesLabel.Name = "_sqlServicesLabel";
            this._sqlServicesLabel.Size = new System.Drawing.Size(96, 13);
            this._sqlServicesLabel.TabIndex = 10;
            this._sqlServicesLabel.Text = "SQL services user:";
            // 
            // _databaseLinkLabel
            // 
            this._databaseLinkLabel.Location = new System.Drawing.Point(16, 92);
            this._databaseLinkLabel.Name = "_databaseLinkLabel";
            this._databaseLinkLabel.Size = new System.Drawing.Size(445, 21);
            this._databaseLinkLabel.TabIndex = 9;
            this._databaseLinkLabel.TabStop = true;
            this._databaseLinkLabel.Text = "Please read the Microsoft SQL Express 2005 license agreement here";
            this._databaseLinkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._databaseLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._databaseLinkLabel_LinkClicked);
            // 
            // _databasesComboBox
            // 
            this._databasesComboBox.FormattingEnabled = true;
            this._databasesComboBox.Location = new System.Drawing.Point(206, 151);
            this._databasesComboBox.Name = "_databasesComboBox";
            this._databasesComboBox.Size = new System.Drawing.Size(255, 21);
            this._databasesComboBox.TabIndex = 4;
            // 
            // _databasesLabel
            // 
            this._databasesLabel.AutoSize = true;
            this._databasesLabel.Location = new System.Drawing.Point(16, 154);
            this._databasesLabel.Name = "_databasesLabel";
            this._databasesLabel.Size = new System.Drawing.Size(114, 13);
            this._databasesLabel.TabIndex = 3;
            this._databasesLabel.Text = "Available SQL servers:";
            // 
            // _ExistingDBRadioButton
            // 
            this._ExistingDBRadioButton.AutoSize = true;
            this._ExistingDBRadioButton.Location = new System.Drawing.Point(6, 128);
            this._ExistingDBRadioButton.Name = "_ExistingDBRadioButton";
            this._ExistingDBRadioButton.Size = new System.Drawing.Size(215, 17);
            this._ExistingDBRadioButton.TabIndex = 2;
            this._ExistingDBRadioButton.TabStop = true;
            this._ExistingDBRadioButton.Text = "Use &existing MS SQL Server 2000/2005";
            this._ExistingDBRadioButton.UseVisualStyleBackColor = true;
            this._ExistingDBRadioButton.CheckedChanged += new System.EventHandler(this._ExistingDBRadioButton_CheckedChanged);
            // 
            // _installDBRadioButton
            // 
            this._installDBRadioButton.AutoSize = true;
            this._installDBRadioButton.Checked = true;
            this._installDBRadioButton.Location = new System.Drawing.Point(6, 19);
            this._installDBRadioButton.Name = "_installDBRadioButton";
            this._installDBRadioButton.Size = new System.Drawing.Size(277, 17);
            this._installDBRadioButton.TabIndex = 1;
            this._installDBRadioButton.TabStop = true;
            this._installDBRadioButton.Text = "Install MS SQL Server 2005 Express on this computer";
            this._installDBRadioButton.UseVisualStyleBackColor = true;
            // 
            // DatabaseSelectionControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this._databaseGroupBox);
            this.Name = "DatabaseSelectionControl";
            this.Size = new System.Drawing.Size(488, 240);
            this.VisibleChanged += new System.EventHandler(this.DatabaseSelectionControl_VisibleChanged);
            this._databaseGroupBox.ResumeLayout(false);
            this._databaseGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
