/*
 * Shows the licence agreement and allows the wizard to continue only while the agreement box is
 * ticked. On each visibility change it reloads license.rtf from the working directory into the
 * read-only text box. It then sets the buttons from the checkbox, which the checkbox handler also
 * updates whenever it changes.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;

namespace VideoOs.Transact.Installer
{
	/// <summary>
	/// Summary description for LicenseControl.
	/// </summary>
	public class LicenseControl : System.Windows.Forms.UserControl
	{
		private MainForm _mainForm;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.GroupBox _licenseGroupBox;
		private System.Windows.Forms.RichTextBox _licenseTextBox;
		private System.Windows.Forms.CheckBox _agreeCheckBox;

		public MainForm mainForm
		{
			set { _mainForm = value; }
		}

		public LicenseControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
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
            this._licenseGroupBox = new System.Windows.Forms.GroupBox();
            this._agreeCheckBox = new System.Windows.Forms.CheckBox();
            this._licenseTextBox = new System.Windows.Forms.RichTextBox();
            this._licenseGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // _licenseGroupBox
            // 
            this._licenseGroupBox.Controls.Add(this._agreeCheckBox);
            this._licenseGroupBox.Controls.Add(this._licenseTextBox);
            this._licenseGroupBox.Location = new System.Drawing.Point(8, 8);
            this._licenseGroupBox.Name = "_licenseGroupBox";
            this._licenseGroupBox.Size = new System.Drawing.Size(472, 232);
            this._licenseGroupBox.TabIndex = 0;
            this._licenseGroupBox.TabStop = false;
            this._licenseGroupBox.Text = "License Agreement";
            // 
            // _agreeCheckBox
            // 
            this._agreeCheckBox.AutoSize = true;
            this._agreeCheckBox.Location = new System.Drawing.Point(381, 208);
            this._agreeCheckBox.Name = "_agreeCheckBox";
            this._agreeCheckBox.Size = new System.Drawing.Size(60, 17);
            this._agreeCheckBox.TabIndex = 1;
            this._agreeCheckBox.Text = "I &Agree";
            this._agreeCheckBox.UseVisualStyleBackColor = true;
            this._agreeCheckBox.CheckedChanged += new System.EventHandler(this._agreeCheckBox_CheckedChanged);
            // 
            // _licenseTextBox
            // 
            this._licenseTextBox.Location = new System.Drawing.Point(16, 24);
            this._licenseTextBox.Multiline = true;
            this._licenseTextBox.Name = "_licenseTextBox";
            this._licenseTextBox.ReadOnly = true;
            this._licenseTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this._licenseTextBox.Size = new System.Drawing.Size(440, 178);
            this._licenseTextBox.TabIndex = 0;
            this._licenseTextBox.Text = "License text";
            this._licenseTextBox.DetectUrls = false;
            // 
            // LicenseControl
            // 
            this.Controls.Add(this._licenseGroupBox);
            this.Name = "LicenseControl";
            this.Size = new System.Drawing.Size(488, 240);
            this.VisibleChanged += new System.EventHandler(this.LicenseControl_VisibleChanged);
            this._licenseGroupBox.ResumeLayout(false);
            this._licenseGroupBox.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

		private void LicenseControl_VisibleChanged(object sender, System.EventArgs e)
		{
            try
            {
                // The relative path resolves against the current working directory. A missing or
                // unreadable file leaves the previous text and raises no error.
                StreamReader sr = new StreamReader(@"license.rtf");
                _licenseTextBox.Rtf = sr.ReadToEnd();
                // Clears any selection left after loading the text.
                _licenseTextBox.SelectionLength = 0;
                sr.Close();
            }
            catch {}
            
			if(this.Visible && _mainForm != null)
			{
				// The second flag mirrors the checkbox, which is never reset, so returning to this
				// page keeps an earlier agreement.
				_mainForm.SetButtonState(false, _agreeCheckBox.Checked, true);
			}
		}

		private void _agreeCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if(_mainForm != null)
			{
				// Unlike the visibility handler, this one updates the buttons even while the page
				// is hidden, as long as the main form is set.
				_mainForm.SetButtonState(false, _agreeCheckBox.Checked, true);
			}
		}
	}
}
