/*
 * Checks on a worker thread whether the Transact service is already installed, and moves the
 * wizard on by itself once it knows. Showing the page disables the buttons and starts the thread,
 * which scans the Windows services for a matching display name. The answer comes back to the UI
 * thread through SetServerInstalled. That method reports it to the main form, re-enables the
 * buttons and advances to the next page.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Principal;
using VideoOS.Transact.Version;
using System.Threading;
using System.ServiceProcess;

namespace VideoOs.Transact.Installer
{
	/// <summary>
	/// Summary description for InstallCheckControl.
	/// </summary>
	public class InstallCheckControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Lets SetServerInstalled queue itself onto the UI thread with BeginInvoke.
		/// </summary>
		public delegate void SetServerInstalledDelegate(bool installed);

		private MainForm _mainForm;
		private Thread _serverCheckThread;
		/// <summary>
		/// Cleared when a scan starts and set once its result has been applied on the UI thread.
		/// </summary>
		private bool _serverChecked;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;

		public MainForm mainForm
		{
			set { _mainForm = value; }
		}

		public InstallCheckControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		private void InstallCheckControl_VisibleChanged(object sender, System.EventArgs e)
		{
			if(this.Visible && _mainForm != null)
			{
				// Start Thread checking if Server is installed
				_mainForm.SetButtonState(false, false, true);
				// A new thread starts on every show, and since it is not marked as a background
				// thread, a running scan keeps the process alive until it ends.
				_serverChecked = false;
				_serverCheckThread = new Thread(new ThreadStart(ServerCheck));
				_serverCheckThread.Name = "ServerExist";
				_serverCheckThread.Start();
			}
		}

		private void ServerCheck()
		{
            try
            {
                // Any failure while listing services is swallowed and reported as not installed.
                ServiceController[] services = ServiceController.GetServices();
                foreach (ServiceController sc in services)
                {
                    // The match is an exact, case-sensitive comparison of display names.
                    if (sc.DisplayName == VersionConstants.ServiceDisplayName)
                    {
                        SetServerInstalled(true);
                        return;
                    }
                }
            }
            catch
            {
                // ignore
            }
            SetServerInstalled(false);
		}

		public void SetServerInstalled(bool installed)
		{
			// The worker thread reaches this branch, and BeginInvoke posts the call to the UI
			// thread and returns without waiting.
			if(this.InvokeRequired)
			{
				BeginInvoke(new SetServerInstalledDelegate(SetServerInstalled), new object[] {installed});
				return;
			}

			_serverChecked = true;
			_mainForm.ServerInstalled(installed);
			_mainForm.SetButtonState(false, true, true);
			// The page advances without a click, so the user only sees it while the scan runs.
			_mainForm.GotoNext();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallCheckControl));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // InstallCheckControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.groupBox1);
            this.Name = "InstallCheckControl";
            resources.ApplyResources(this, "$this");
            this.VisibleChanged += new System.EventHandler(this.InstallCheckControl_VisibleChanged);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

	}
}
