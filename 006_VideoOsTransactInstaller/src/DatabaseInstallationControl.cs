/*
 * Wizard page that lets the user either reuse an existing Transact database or create a new one,
 * and collects a logon ID and password for that choice. Each time the page becomes visible with a
 * main form assigned, it fills both credential pairs with "sa" and the default password from
 * TransactGlobals. It then picks a radio button from the SQL Express flag. SetEnabling enables
 * only the label and text box pairs of the checked option, and the radio buttons' CheckedChanged
 * handlers keep this in step. The newDB, DBLoginID and DBPassword getters follow whichever radio
 * button is checked, and progress writes straight into the progress bar.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VideoOS.Transact.Util;

namespace VideoOs.Transact.Installer
{
	public class DatabaseInstallationControl : System.Windows.Forms.UserControl
	{
        MainForm _mainForm;
        /// <summary>
        /// When true, the visible handler disables the existing-database option and forces the
        /// new-database option.
        /// </summary>
        bool _installedSQLExpress = false;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TextBox _existingPassText;
		private System.Windows.Forms.TextBox _existingIDText;
		private System.Windows.Forms.Label _existingPassLabel;
		private System.Windows.Forms.Label _existingIDLabel;
		private System.Windows.Forms.ProgressBar _progressBar;
		private System.Windows.Forms.RadioButton _existingRadioButton;
		private System.Windows.Forms.RadioButton _newRadioButton;
		private System.Windows.Forms.TextBox _newPassText;
		private System.Windows.Forms.TextBox _newIDText;
		private System.Windows.Forms.Label _newPassLabel;
		private System.Windows.Forms.Label _newIDLabel;
        private System.Windows.Forms.GroupBox groupBox1;
        private Label label1;

        public bool installedSQLExpress
        {
            set { _installedSQLExpress = value; }
        }
        public MainForm mainForm
        {
            set { _mainForm = value; }
        }

        /// <summary>
        /// The value goes straight into the progress bar, which throws ArgumentOutOfRangeException
        /// outside its Minimum to Maximum range (0 to 100 by default).
        /// </summary>
        public int progress
        {
            set { _progressBar.Value = value; }
        }

        public bool newDB
        {
            get { return _newRadioButton.Checked; }
        }
        /// <summary>
        /// Reads from the pair that matches the checked option; for example, with "Create new"
        /// checked this returns _newIDText.Text and ignores the existing-database box.
        /// </summary>
        public string DBLoginID
        {
            get 
            {
                if (newDB)
                    return _newIDText.Text;
                return _existingIDText.Text;
            }
        }
        public string DBPassword
        {
            get 
            {
                if (newDB)
                    return _newPassText.Text;
                return _existingPassText.Text;
            }
        }

		public DatabaseInstallationControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

        private void DatabaseInstallationControl_VisibleChanged(object sender, EventArgs e)
        {
            // Defaults are applied only when the page is shown and mainForm has been set, so
            // mainForm and installedSQLExpress must be assigned before showing it. Each showing
            // overwrites anything the user typed earlier.
            if (Visible)
            {
                if (_mainForm != null)
                {
                    _existingIDText.Text = "sa";
                    _newIDText.Text = "sa";
                    _existingPassText.Text = TransactGlobals._DefaultDatabasePassword;
                    _newPassText.Text = TransactGlobals._DefaultDatabasePassword;
                    if (_installedSQLExpress)
                    {                        
                        // Disabling the button stops the user from switching back to an existing
                        // database after SQL Express has been installed.
                        _existingRadioButton.Enabled = false; 
                        _newRadioButton.Checked = true;
                    }
                    else
                    {
                        _existingRadioButton.Enabled = true; 
                        _existingRadioButton.Checked = true;
                    }
                    // This is called directly because setting Checked to the value it already has
                    // raises no CheckedChanged event, so the handlers alone might not run.
                    SetEnabling();
                }
            }
        }

        private void SetEnabling()
        {
            _existingIDLabel.Enabled = _existingRadioButton.Checked;
            _existingIDText.Enabled = _existingRadioButton.Checked;
            _existingPassLabel.Enabled = _existingRadioButton.Checked;
            _existingPassText.Enabled = _existingRadioButton.Checked;

            _newIDLabel.Enabled = _newRadioButton.Checked;
            _newIDText.Enabled = _newRadioButton.Checked;
            _newPassLabel.Enabled = _newRadioButton.Checked;
            _newPassText.Enabled = _newRadioButton.Checked;
        }

        private void _existingRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            SetEnabling();
        }

        private void _newRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            SetEnabling();
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this._existingPassText = new System.Windows.Forms.TextBox();
            this._existingIDText = new System.Windows.Forms.TextBox();
            this._existingPassLabel = new System.Windows.Forms.Label();
            this._existingIDLabel = new System.Windows.Forms.Label();
            this._progressBar = new System.Windows.Forms.ProgressBar();
            this._existingRadioButton = new System.Windows.Forms.RadioButton();
            this._newRadioButton = new System.Windows.Forms.RadioButton();
            this._newPassText = new System.Windows.Forms.TextBox();
            this._newIDText = new System.Windows.Forms.TextBox();
            this._newPassLabel = new System.Windows.Forms.Label();
            this._newIDLabel = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _existingPassText
            // 
            this._existingPassText.Location = new System.Drawing.Point(100, 68);
            this._existingPassText.Name = "_existingPassText";
            this._existingPassText.Size = new System.Drawing.Size(238, 20);
            this._existingPassText.TabIndex = 7;
            this._existingPassText.UseSystemPasswordChar = true;
            // 
            // _existingIDText
            // 
            this._existingIDText.Location = new System.Drawing.Point(100, 42);
            this._existingIDText.Name = "_existingIDText";
            this._existingIDText.Size = new System.Drawing.Size(238, 20);
            this._existingIDText.TabIndex = 6;
            // 
            // _existingPassLabel
            // 
            this._existingPassLabel.AutoSize = true;
            this._existingPassLabel.Location = new System.Drawing.Point(38, 71);
            this._existingPassLabel.Name = "_existingPassLabel";
            this._existingPassLabel.Size = new System.Drawing.Size(56, 13);
            this._existingPassLabel.TabIndex = 3;
            this._existingPassLabel.Text = "Password:";
            // 
            // _existingIDLabel
            // 
            this._existingIDLabel.AutoSize = true;
            this._existingIDLabel.Location = new System.Drawing.Point(38, 45);
            this._existingIDLabel.Name = "_existingIDLabel";
            this._existingIDLabel.Size = new System.Drawing.Size(54, 13);
            this._existingIDLabel.TabIndex = 2;
            this._existingIDLabel.Text = "Logon ID:";
            // 
            // _progressBar
            // 
            this._progressBar.Location = new System.Drawing.Point(5, 212);
            this._progressBar.Name = "_progressBar";
            this._progressBar.Size = new System.Drawing.Size(461, 13);
            this._progressBar.TabIndex = 3;
            // 
            // _existingRadioButton
            // 
            this._existingRadioButton.AutoSize = true;
            this._existingRadioButton.Location = new System.Drawing.Point(15, 19);
            this._existingRadioButton.Name = "_existingRadioButton";
            this._existingRadioButton.Size = new System.Drawing.Size(174, 17);
            this._existingRadioButton.TabIndex = 0;
            this._existingRadioButton.TabStop = true;
            this._existingRadioButton.Text = "Use existing Transact database";
            this._existingRadioButton.UseVisualStyleBackColor = true;
            this._existingRadioButton.CheckedChanged += new System.EventHandler(this._existingRadioButton_CheckedChanged);
            // 
            // _newRadioButton
            // 
            this._newRadioButton.AutoSize = true;
            this._newRadioButton.Location = new System.Drawing.Point(15, 108);
            this._newRadioButton.Name = "_newRadioButton";
            this._newRadioButton.Size = new System.Drawing.Size(171, 17);
            this._newRadioButton.TabIndex = 1;
            this._newRadioButton.TabStop = true;
            this._newRadioButton.Text = "Create new Transact database";
            this._newRadioButton.UseVisualStyleBackColor = true;
            this._newRadioButton.CheckedChanged += new System.EventHandler(this._newRadioButton_CheckedChanged);
            // 
            // _newPassText
            // 
            this._newPassText.Location = new System.Drawing.Point(100, 175);
            this._newPassText.Name = "_newPassText";
            this._newPassText.Size = new System.Drawing.Size(238, 20);
            this._newPassText.TabIndex = 11;
            this._newPassText.UseSystemPasswordChar = true;
            // 
            // _newIDText
            // 
            this._newIDText.Location = new System.Drawing.Point(100, 149);
            this._newIDText.Name = "_newIDText";
            this._newIDText.Size = new System.Drawing.Size(238, 20);
            this._newIDText.TabIndex = 10;
            // 
            // _newPassLabel
            // 
            this._newPassLabel.AutoSize = true;
            this._newPassLabel.Location = new System.Drawing.Point(38, 178);
            this._newPassLabel.Name = "_newPassLabel";
            this._newPassLabel.Size = new System.Drawing.Size(56, 13);
            this._newPassLabel.TabIndex = 9;
            this._newPassLabel.Text = "Password:";
            // 
            // _newIDLabel
            // 
            this._newIDLabel.AutoSize = true;
            this._newIDLabel.Location = new System.Drawing.Point(38, 152);
            this._newIDLabel.Name = "_newIDLabel";
            this._newIDLabel.Size = new System.Drawing.Size(54, 13);
            this._newIDLabel.TabIndex = 8;
            this._newIDLabel.Text = "Logon ID:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this._existingRadioButton);
            this.groupBox1.Controls.Add(this._progressBar);
            this.groupBox1.Controls.Add(this._newPassText);
            this.groupBox1.Controls.Add(this._existingIDLabel);
            this.groupBox1.Controls.Add(this._newPassLabel);
            this.groupBox1.Controls.Add(this._newIDText);
            this.groupBox1.Controls.Add(this._existingIDText);
            this.groupBox1.Controls.Add(this._existingPassLabel);
            this.groupBox1.Controls.Add(this._newIDLabel);
            this.groupBox1.Controls.Add(this._existingPassText);
            this.groupBox1.Controls.Add(this._newRadioButton);
            this.groupBox1.Location = new System.Drawing.Point(8, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(472, 231);
            this.groupBox1.TabIndex = 12;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Transact database creation/selection";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(38, 128);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(297, 13);
            this.label1.TabIndex = 12;
            this.label1.Text = "(This will cause any existing Transact database to be deleted)";
            // 
            // DatabaseInstallationControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.groupBox1);
            this.Name = "DatabaseInstallationControl";
            this.Size = new System.Drawing.Size(488, 240);
            this.VisibleChanged += new System.EventHandler(this.DatabaseInstallationControl_VisibleChanged);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

    }
}
