using System;
using System.Windows.Forms;

namespace TrayApplication
{
    public class AboutForm : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.PictureBox _pictureBox;
        private System.Windows.Forms.Label _productLabel;
        private System.Windows.Forms.Label _copyrightLabel;

        public AboutForm()
        {
            // Must run first, because it creates the controls that the following lines write to;
            // before it runs those fields are null.
            InitializeComponent();

            this.Icon = VideoOS.Transact.Version.VersionConstants.TransactIcon;
            this.Text = VideoOS.Transact.Version.VersionConstants.ProductNameFull + " " + VideoOS.Transact.Version.VersionConstants.TrayAppName;
            this._pictureBox.Image = VideoOS.Transact.Version.VersionConstants.TransactIcon.ToBitmap();
            this._productLabel.Text = VideoOS.Transact.Version.VersionConstants.ProductNameFull + " (Build " + VideoOS.Transact.Version.VersionConstants.BuildNumber + ")";
            this._copyrightLabel.Text = VideoOS.Transact.Version.VersionConstants.Copyright;
        }
        private void okButton_Click(Object sender, EventArgs e)
        {
            Close();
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
            System.ComponentModel.ComponentResourceManager resourceManager = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
            this._okButton = new System.Windows.Forms.Button();
            this._pictureBox = new System.Windows.Forms.PictureBox();
            this._productLabel = new System.Windows.Forms.Label();
            this._copyrightLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // _okButton
            // 
            resourceManager.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // _pictureBox
            // 
            resourceManager.ApplyResources(this._pictureBox, "_pictureBox");
            this._pictureBox.Name = "_pictureBox";
            this._pictureBox.TabStop = false;
            // 
            // _productLabel
            // 
            resourceManager.ApplyResources(this._productLabel, "_productLabel");
            this._productLabel.Name = "_productLabel";
            // 
            // _copyrightLabel
            // 
            resourceManager.ApplyResources(this._copyrightLabel, "_copyrightLabel");
            this._copyrightLabel.Name = "_copyrightLabel";
            // 
            // AboutForm
            // 
            resourceManager.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._copyrightLabel);
            this.Controls.Add(this._productLabel);
            this.Controls.Add(this._pictureBox);
            this.Controls.Add(this._okButton);
            this.Name = "AboutForm";
            ((System.ComponentModel.ISupportInitialize)(this._pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
