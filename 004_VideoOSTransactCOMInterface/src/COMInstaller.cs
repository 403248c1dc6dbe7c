using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Configuration.Install;
using System.Windows.Forms;

namespace VideoOS.Transact.COMInterface
{

	/// <summary>
	/// Lets installutil and setup projects discover this class and raise its install events.
	/// </summary>
	[System.ComponentModel.RunInstaller(true)]
	public class COMInstaller : System.Configuration.Install.Installer
	{
		private enum GacAction
		{
			Install,
			Uninstall
		}

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public COMInstaller()
		{
			// This call is required by the Designer.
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
			this.BeforeUninstall += new System.Configuration.Install.InstallEventHandler(this.COMInstaller_BeforeUninstall);
			this.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.COMInstaller_AfterInstall);
			this.AfterRollback += new System.Configuration.Install.InstallEventHandler(this.COMInstaller_AfterRollback);
		}
		#endregion

		private bool RunGacUtil(string module, GacAction action)
		{
			bool successfull = true;
			string modulePath;
			
			// GacUtil and the modules are expected in the folder this installer assembly was
			// loaded from.
			string curFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			string gacutil = Path.Combine(Path.Combine(curFolder, "DotNetTools"), "GacUtil.exe");
			// Unquoted: the process start takes the file name whole, spaces and all.
			string filePath = gacutil;

			if (action != GacAction.Uninstall)
			{
				modulePath = Path.Combine(curFolder, module) + ".dll";
			}
			else
			{
				// Uninstall passes the bare name because GacUtil /u takes an assembly name, while
				// /i needs the path to the .dll beside this installer.
				modulePath = module;
			}
			modulePath = @"""" + modulePath + @"""";

			string actionArg = (action == GacAction.Uninstall) ? "/u" : "/i";

			string arguments = actionArg + " " +  modulePath;
			try
			{
				ProcessStartInfo startInfo = new ProcessStartInfo(filePath, arguments);
				startInfo.UseShellExecute = false;
				startInfo.CreateNoWindow = true;
				using (Process process = Process.Start(startInfo))
				{
					// WaitForExit returns false if GacUtil has not exited within 10000 ms (10 s); the
					// process is then killed and the timeout is reported through the catch below. A
					// non-zero exit code is reported the same way.
					successfull = process.WaitForExit(10000);
					if (!successfull)
					{
						process.Kill();
						throw new ApplicationException("GacUtil.exe failed");
					}
					if (process.ExitCode != 0)
					{
						throw new ApplicationException("GacUtil.exe failed");
					}
				}
			}
			catch (Exception ex)
			{
				successfull = false;
				string errorAction;
				string errorPreword;
				if (action == GacAction.Install)
				{
					errorAction = "install ";
					errorPreword = " into ";
				}
				else
				{
					errorAction = "remove ";
					errorPreword = " from ";
				}
				string errorMessage = "Faild to " + errorAction + modulePath + errorPreword + "the Global Assembly Cache";
				errorMessage += Environment.NewLine + ex.Message;
				MessageBox.Show(errorMessage, "Transact installation", MessageBoxButtons.OK, MessageBoxIcon.Exclamation); 
			}
			return successfull;
		}

		private void GacAll(GacAction action)
		{
			string[] modules = new string[]{"VideoOS.Transact.COMInterface", "VideoOS.Transact", "VideoOS.Transact.Util", "VideoOS.CommonUtility","VideoOS.Diagnostics.Logging"};
			for (int i = 0; i < modules.Length; i++) 
			{
				// The return value is ignored: one failure only shows a message and the remaining
				// modules are still processed.
				RunGacUtil(modules[i], action);
			}
		}

		private void COMInstaller_BeforeUninstall(object sender, System.Configuration.Install.InstallEventArgs e)
		{
			GacAll(GacAction.Uninstall);
		}

		private void COMInstaller_AfterInstall(object sender, System.Configuration.Install.InstallEventArgs e)
		{
			GacAll(GacAction.Install);
		}

		/// <summary>
		/// Rollback removes the same modules, since AfterInstall may have added some of them.
		/// </summary>
		private void COMInstaller_AfterRollback(object sender, System.Configuration.Install.InstallEventArgs e)
		{
			GacAll(GacAction.Uninstall);
		}
	}
}
