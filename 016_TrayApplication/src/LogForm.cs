/*
 * Lists the entries of the product's event log in a list box, with the last entry read at the top,
 * and reloads them when the form loads and whenever Refresh is clicked.
 */
using System;
using System.Windows.Forms;
using VideoOS.Transact.Version;
using System.Diagnostics;

namespace TrayApplication
{
    public partial class LogForm : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button _refreshButton;
        private System.Windows.Forms.ListBox _listBox;

        public LogForm(TrayApplication trayApplication)
        {
            InitializeComponent();
            this.Icon = VideoOS.Transact.Version.VersionConstants.TransactIcon;
        }

        private void UpdateLog()
        {
            // Cleared first so that a refresh replaces the list instead of appending to it.
            _listBox.Items.Clear();
            // When the log does not exist the list simply stays empty.
            if (EventLog.Exists(VersionConstants.EventLogName))  
            {
                using (EventLog log = new EventLog(VersionConstants.EventLogName))
                    foreach (EventLogEntry entry in log.Entries)
                    {
                        // Newlines are removed so that a multi-line message fills only one list row.
                        String message = entry.TimeGenerated.ToString() + " : " + entry.Message.Replace(Environment.NewLine, "");
                        // Inserting at index 0 reverses the enumeration order, so the last entry
                        // enumerated is shown first.
                        _listBox.Items.Insert(0, message);
                    }
            }
        }
        private void _refreshButton_Click(object sender, EventArgs e)
        {
            UpdateLog();
        }
        private void LogForm_Load(object sender, EventArgs e)
        {
            UpdateLog();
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
            System.ComponentModel.ComponentResourceManager resourceManager = new System.ComponentModel.ComponentResourceManager(typeof(LogForm));
            this._refreshButton = new System.Windows.Forms.Button();
            this._listBox = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // _refreshButton
            // 
            resourceManager.ApplyResources(this._refreshButton, "_refreshButton");
            this._refreshButton.Name = "_refreshButton";
            this._refreshButton.UseVisualStyleBackColor = true;
            this._refreshButton.Click += new System.EventHandler(this._refreshButton_Click);
            // 
            // _listBox
            // 
            resourceManager.ApplyResources(this._listBox, "_listBox");
            this._listBox.BackColor = System.Drawing.SystemColors.Control;
            this._listBox.FormattingEnabled = true;
            this._listBox.Name = "_listBox";
            // 
            // LogForm
            // 
            resourceManager.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._listBox);
            this.Controls.Add(this._refreshButton);
            this.Name = "LogForm";
            this.Load += new System.EventHandler(this.LogForm_Load);
            this.ResumeLayout(false);
        }

    }
}
