/*
 * Collects and validates the Software License Code, Connection License Key and service port before
 * the wizard moves on, with TransactGlobals holding the shared values. Each time the page is shown
 * it fills the fields from TransactGlobals, shows the MAC address and sets the wizard buttons from
 * CheckPort, which runs again on every port change. The public CheckInfo validates the code,
 * offers trial mode when it fails, and enforces trial expiry. For full installs it also checks the
 * key, then writes the licence to SurvPro2.ini and back to TransactGlobals.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using VideoOS.CommonUtility;
using VideoOS.Transact;
using VideoOS.Transact.Util;
using VideoOS.Transact.Version;
using System.Reflection;
using System.Resources;
using System.IO;

namespace VideoOs.Transact.Installer
{
	public class InformationControl : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.GroupBox _informationGroupBox;
        private System.Windows.Forms.Label _licenseLabel;
		private System.Windows.Forms.TextBox _licenseTextBox;
		private System.Windows.Forms.NumericUpDown _servicePortNUD;
        private System.Windows.Forms.TextBox _clcLicenseTextBox;
        private System.Windows.Forms.Label _clcLicenseLabel;
        private Label label1;
        private TextBox _macTextBox;
        private Label label2;
		/// <summary>
		/// Set through mainForm before the page is shown; the visibility handler does nothing while
		/// it is null.
		/// </summary>
		private MainForm _mainForm;
        private ResourceManager _resourceManager;

		public MainForm mainForm
		{
			set { _mainForm = value; }
		}

		public InformationControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            // Messages come from the embedded resource named after the assembly plus ".Resource",
            // and every GetString call below looks its text up there.
            string rootnamespace = Assembly.GetExecutingAssembly().GetName().Name;
            rootnamespace += ".Resource";
            _resourceManager = new ResourceManager(rootnamespace, Assembly.GetExecutingAssembly());
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this._informationGroupBox = new System.Windows.Forms.GroupBox();
            this._macTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this._servicePortNUD = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this._clcLicenseTextBox = new System.Windows.Forms.TextBox();
            this._clcLicenseLabel = new System.Windows.Forms.Label();
            this._licenseTextBox = new System.Windows.Forms.TextBox();
            this._licenseLabel = new System.Windows.Forms.Label();
            this._informationGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._servicePortNUD)).BeginInit();
            this.SuspendLayout();
            // 
            // _informationGroupBox
            // 
            this._informationGroupBox.Controls.Add(this._macTextBox);
            this._informationGroupBox.Controls.Add(this.label2);
            this._informationGroupBox.Controls.Add(this._servicePortNUD);
            this._informationGroupBox.Controls.Add(this.label1);
            this._informationGroupBox.Controls.Add(this._clcLicenseTextBox);
            this._informationGroupBox.Controls.Add(this._clcLicenseLabel);
            this._informationGroupBox.Controls.Add(this._licenseTextBox);
            this._informationGroupBox.Controls.Add(this._licenseLabel);
            this._informationGroupBox.Location = new System.Drawing.Point(8, 8);
            this._informationGroupBox.Name = "_informationGroupBox";
            this._informationGroupBox.Size = new System.Drawing.Size(472, 232);
            this._informationGroupBox.TabIndex = 0;
            this._informationGroupBox.TabStop = false;
            this._informationGroupBox.Text = "Installation Information";
            // 
            // _macTextBox
            // 
            this._macTextBox.Enabled = false;
            this._macTextBox.Location = new System.Drawing.Point(224, 16);
            this._macTextBox.Name = "_macTextBox";
            this._macTextBox.Size = new System.Drawing.Size(118, 20);
            this._macTextBox.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(16, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(200, 16);
            this.label2.TabIndex = 0;
            this.label2.Text = "MAC Address:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _servicePortNUD
            // 
            this._servicePortNUD.Location = new System.Drawing.Point(224, 93);
            this._servicePortNUD.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this._servicePortNUD.Minimum = new decimal(new int[] {
            1024,
            0,
            0,
            0});
            this._servicePortNUD.Name = "_servicePortNUD";
            this._servicePortNUD.Size = new System.Drawing.Size(118, 20);
            this._servicePortNUD.TabIndex = 9;
            this._servicePortNUD.Value = new decimal(new int[] {
            9001,
            0,
            0,
            0});
            this._servicePortNUD.ValueChanged += new System.EventHandler(this._servicePortNUD_ValueChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 93);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(200, 16);
            this.label1.TabIndex = 7;
            this.label1.Text = "Service port:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _clcLicenseTextBox
            // 
            this._clcLicenseTextBox.Location = new System.Drawing.Point(224, 67);
            this._clcLicenseTextBox.Name = "_clcLicenseTextBox";
            this._clcLicenseTextBox.Size = new System.Drawing.Size(118, 20);
            this._clcLicenseTextBox.TabIndex = 5;
            // 
            // _clcLicenseLabel
            // 
            this._clcLicenseLabel.Location = new System.Drawing.Point(16, 67);
            this._clcLicenseLabel.Name = "_clcLicenseLabel";
            this._clcLicenseLabel.Size = new System.Drawing.Size(200, 16);
            this._clcLicenseLabel.TabIndex = 4;
            this._clcLicenseLabel.Text = "CLK (Connection License Key):";
            this._clcLicenseLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _licenseTextBox
            // 
            this._licenseTextBox.Location = new System.Drawing.Point(224, 42);
            this._licenseTextBox.Name = "_licenseTextBox";
            this._licenseTextBox.Size = new System.Drawing.Size(118, 20);
            this._licenseTextBox.TabIndex = 3;
            // 
            // _licenseLabel
            // 
            this._licenseLabel.Location = new System.Drawing.Point(16, 42);
            this._licenseLabel.Name = "_licenseLabel";
            this._licenseLabel.Size = new System.Drawing.Size(200, 16);
            this._licenseLabel.TabIndex = 2;
            this._licenseLabel.Text = "SLC (Software License Code):";
            this._licenseLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // InformationControl
            // 
            this.Controls.Add(this._informationGroupBox);
            this.Name = "InformationControl";
            this.Size = new System.Drawing.Size(488, 240);
            this.VisibleChanged += new System.EventHandler(this.InformationControl_VisibleChanged);
            this._informationGroupBox.ResumeLayout(false);
            this._informationGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._servicePortNUD)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		private void InformationControl_VisibleChanged(object sender, System.EventArgs e)
		{
			// VisibleChanged also fires when the page is hidden, so the fields are refreshed only
			// when it becomes visible.
			if(this.Visible && _mainForm != null)
			{
                _licenseTextBox.Text = TransactGlobals.TransactLicense;
                _clcLicenseTextBox.Text = TransactGlobals.TransactCLCLicense;
                // Setting Value raises ValueChanged, which runs CheckPort again; a stored port
                // outside the 1024-65535 range of the control makes this assignment throw.
                _servicePortNUD.Value = Convert.ToInt32(TransactGlobals.TransactSOAPServicePort);
				// The second flag follows CheckPort, so the page state tracks whether the chosen
				// port is held by another program.
				_mainForm.SetButtonState(true, CheckPort(), true);

                // The same getMac value is what CheckInfo passes to the MAC-bound key check, so
                // the user sees the address the key must match.
                VideoOS.dotNet.Check consult = new VideoOS.dotNet.Check();
                _macTextBox.Text = consult.getMac();
			}
		}

		private void _servicePortNUD_ValueChanged(object sender, System.EventArgs e)
		{
			// Runs on every step of the control, and each run rescans the TCP table and can show
			// an error box.
			_mainForm.SetButtonState(true, CheckPort(), true);
		}

        /// <summary>
        /// Walks the extended TCP table for rows whose local port equals the chosen one. A row
        /// owned by any executable other than the Transact service fails the check, while a row
        /// owned by the service itself is skipped. The chosen port is stored in TransactGlobals on
        /// every path, including the failing one.
        /// </summary>
        private bool CheckPort()
        {
            try
            {
                IpHlpApidotnet.IPHelper ipapi = new IpHlpApidotnet.IPHelper();
                ipapi.GetExTcpConnections();
                foreach (IpHlpApidotnet.MIB_EXTCPROW r in ipapi.TcpExConnections.table)
                {
                    // Example: port 9001 held by other.exe shows that process's title and path and
                    // returns false, while 9001 held by VideoOS.Transact.TransactService.exe lets
                    // the loop continue.
                    if (r.Local.Port == Convert.ToInt32(_servicePortNUD.Value))
                    {
                        string title = IpHlpApidotnet.Utils.GetProcessMainWindowTitleByPID(r.dwProcessId);
                        string path = IpHlpApidotnet.Utils.GetProcessMainModuleFileNameByPID(r.dwProcessId);
                        // Only the file name is compared, with case-sensitive ordinal equality.
                        if (!Path.GetFileName(path).Equals("VideoOS.Transact.TransactService.exe"))
                        {
                            string Lstr1 = string.Format(_resourceManager.GetString("PortProcess"), title, path);
                            string Lstr2 = _resourceManager.GetString("PortFailure");
                            MessageBox.Show(this, Lstr1, VersionConstants.ProductNameFull, MessageBoxButtons.OK, MessageBoxIcon.Error);

                            TransactGlobals.TransactSOAPServicePort = Convert.ToString(_servicePortNUD.Value);
                            return false;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(this, _resourceManager.GetString("GeneralError") + Environment.NewLine + exc.Message, VersionConstants.ProductNameFull, MessageBoxButtons.OK, MessageBoxIcon.Error);
                TransactGlobals.TransactSOAPServicePort = Convert.ToString(_servicePortNUD.Value);
                return false;
            }

            // Reached only when the scan completes without finding the port held by another
            // program.
            TransactGlobals.TransactSOAPServicePort = Convert.ToString(_servicePortNUD.Value);
            return true;
        }

        /// <summary>
        /// Builds a GUID-shaped string from the fixed prefix and the tick count of now plus 30
        /// days, cut into groups of 2, 4 and 12 digits. The tick string needs at least 18 digits or
        /// Substring throws. Example: ticks "123456789012345678" give the prefix followed by
        /// "12-3456-789012345678".
        /// </summary>
        private string GetRegTId()
        {
            string tickc;
            DateTime dateTime = DateTime.Now + new TimeSpan(30, 0, 0, 0);
            long ticks = dateTime.Ticks;
            tickc = ticks.ToString();
            string tickS = "ffcd256d-a3d4-ff" + tickc.Substring(0, 2) + "-" + tickc.Substring(2, 4) + "-" + tickc.Substring(6, 12);
            return tickS;
        }

		/// <summary>
		/// Returns false to keep the wizard on this page and true once the licence is stored. Any
		/// non-empty message, including one CheckSLC leaves through ref on a result that reaches
		/// the default case, leads to the trial prompt.
		/// </summary>
		public bool CheckInfo()
		{
            InstallationMode installationmode = InstallationMode.Full;

            string message = "";
            try
            {
                LicenseCheckResult result = SLCValidator.CheckSLC(_licenseTextBox.Text, VersionConstants.ProductCode, ref message);
			    switch(result)
			    {
				    case LicenseCheckResult.Internal:
					    message = _resourceManager.GetString("GeneralError") + Environment.NewLine + message;
					    break;

				    case LicenseCheckResult.NotSameProduct:
					    message = _resourceManager.GetString("InvalidProductCode");
					    break;

				    case LicenseCheckResult.InvalidSLC:
					    message = _resourceManager.GetString("SLCInvalid");
					    break;

				    default:
                        // A fifth character of "A" selects Active mode. A code shorter than five
                        // characters throws here, and the catch below turns that into a
                        // GeneralError message and the trial prompt.
                        if (_licenseTextBox.Text.Substring(4, 1).Equals("A"))
                        {
                            installationmode = InstallationMode.Active;
                        }
                        else
                        {
                            installationmode = InstallationMode.Full;
                        }
					    break;
			    }
            }
            catch (Exception exc)
            {
                message = _resourceManager.GetString("GeneralError") + Environment.NewLine + exc.Message;
            }

			// Exceptions ...
			if(message != "")
			{
				// Yes switches to trial mode, and No returns false so the user can correct the
				// entries.
				DialogResult dr = MessageBox.Show(this,
                    message + _resourceManager.GetString("ContinueInTrialMode"),
					VersionConstants.ProductNameFull,
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Error);

                if (dr.Equals(DialogResult.No))
				{
					return false;
				}

                installationmode = InstallationMode.Trial;
			}

            // This reads the mode of the previously stored licence, which is still the old one
            // because TransactLicense is only overwritten at the end.
            InstallationMode lastinstallationmode = TransactGlobals.GetInstallationMode(TransactGlobals.TransactLicense);
            if (installationmode == InstallationMode.Trial)
            {
                if (lastinstallationmode == InstallationMode.Trial)
                {
                    // Expiry is enforced only when both the new and the previous mode are trial,
                    // so moving from a licensed install to trial skips this check.
                    if (TransactGlobals.GetTrialExpiryDate() < DateTime.Now)
                    {
                        TransactLogger.LogError(_resourceManager.GetString("TrialExceeded"));
                        MessageBox.Show(
                            this,
                            _resourceManager.GetString("TrialExceeded"),
                            VersionConstants.ProductNameFull,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        return false;
                    }
                }
            }
            // Runs on every path that reaches it, whatever the mode, and writes a value 30 days
            // ahead of now.
            TransactGlobals.WriteTrialExpiryDate(GetRegTId());


            // Only Full mode checks the key; Active and Trial keep the existing TransactCLCLicense
            // unchanged.
            if (installationmode == InstallationMode.Full)
            {
                int result1 = 0;
                try
                {
                    VideoOS.dotNet.Check consult = new VideoOS.dotNet.Check();
					// CLCCheckStyle selects the MAC-bound check or the plain key check.
					if(VersionConstants.CLCCheckStyle)
					{
                    string mac = consult.getMac();
                    result1 = consult.CLCLicenseCheck(mac, _clcLicenseTextBox.Text.ToString(),VersionConstants.SerialCode);
					}
					else
				{
                    result1 = consult.LicensCheck(_clcLicenseTextBox.Text.ToString(),VersionConstants.SerialCode);
				}
                }
                catch
                {
                    // Any exception from the check restores the stored key into the field and
                    // keeps the page open.
                    MessageBox.Show(this, _resourceManager.GetString("CLCCheckFailed"), VersionConstants.ProductNameFull, MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                    _clcLicenseTextBox.Text = TransactGlobals.TransactCLCLicense;
                    return false;
                }

                // A negative result marks the key as invalid, while zero and positive results
                // pass. Answering Yes keeps the entered key anyway, and No restores the old one
                // and stays.
                if (result1 < 0)
                {
                    DialogResult dr = MessageBox.Show(this, _resourceManager.GetString("CLCInvalid"), VersionConstants.ProductNameFull, MessageBoxButtons.YesNo);
                    if (dr.Equals(DialogResult.No))
                    {
                        _clcLicenseTextBox.Text = TransactGlobals.TransactCLCLicense;
                        return false;
                    }
                }

                TransactGlobals.TransactCLCLicense = _clcLicenseTextBox.Text.ToString();
            }

			// Write SLC to SurvPro2.ini
			try
			{
				// The file name is appended with no separator, so XProtectPath needs a trailing
				// separator for the file to land inside that folder.
				string inipath =  TransactGlobals.XProtectPath + "SurvPro2.ini";
				IniFileWrapper ini = new IniFileWrapper(inipath);

				ini.WriteValue("General", "TransactLicense", '"' + _licenseTextBox.Text + '"');

				// A missing value or one below 1 is raised to 1; an existing value of 1 or more is
				// left alone.
				int maxclients = ini.ReadIntValue("General", "MaxTransactClients", 0);
				if(maxclients < 1)
				{
					ini.WriteValue("General", "MaxTransactClients", 1);
				}
			}
			catch(Exception exc)
			{
				// An INI failure is reported but not fatal, and the method still returns true.
				MessageBox.Show(this, _resourceManager.GetString("IniFileError") + Environment.NewLine + exc.Message, VersionConstants.ProductNameFull, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			TransactGlobals.TransactLicense = _licenseTextBox.Text;

            return true;
		}

	}
}
