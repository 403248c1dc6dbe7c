using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using System.IO;
using System.Xml;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Net.Sockets;
using System.Diagnostics;
using System.Windows.Forms;
using VideoOS.CommonUtility;
using VideoOS.Transact;
using VideoOS.Transact.Util;
using VideoOS.Transact.Version;


namespace VideoOS.Transact.TransactService
{
	/// <summary>
	/// Installer for the transact service.
	/// </summary>
	[RunInstaller(true)]
	public class ProjectInstaller : Installer
	{
		private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;

		/// <summary>
		/// the service installer
		/// </summary>
		private Lormedex.ServiceUtils.ServiceInstallerEx serviceInstaller1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Create project installer instance.
		/// </summary>
		public ProjectInstaller()
		{
			// This call is required by the Designer.
			InitializeComponent();

			serviceInstaller1.DisplayName = VersionConstants.ServiceDisplayName;
			serviceInstaller1.Description = VersionConstants.ServiceDescription;
			// make sure the service has the right name
			serviceInstaller1.ServiceName = TransactGlobals.TransactServiceName;
			// set the recovery options
			serviceInstaller1.FailCountResetTime = 3600; // reset counter every hour
			// try to restart after one minute
			serviceInstaller1.FailureActions.Add(new Lormedex.ServiceUtils.FailureAction(Lormedex.ServiceUtils.RecoverAction.RESTART, 60 * 1000  ));
			serviceInstaller1.FailureActions.Add(new Lormedex.ServiceUtils.FailureAction(Lormedex.ServiceUtils.RecoverAction.RESTART, 60 * 1000 ));
			serviceInstaller1.FailureActions.Add(new Lormedex.ServiceUtils.FailureAction(Lormedex.ServiceUtils.RecoverAction.NONE, 3 * 1000));
			// start the service after installation is done
			serviceInstaller1.StartOnInstall = true;
		}

		/// <summary>
		///  Run-time code.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		///  Required method for Designer support - do not modify
		/// 	the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
			this.serviceInstaller1 = new Lormedex.ServiceUtils.ServiceInstallerEx();
			// 
			// serviceProcessInstaller1
			// 
			this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
			this.serviceProcessInstaller1.Password = null;
			this.serviceProcessInstaller1.Username = null;
			//
			// serviceInstaller1
			//
			this.serviceInstaller1.DisplayName = "Transact Service";
			this.serviceInstaller1.ServiceName = "TransactService";
			this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
			// 
			// ProjectInstaller
			// 
			this.Installers.AddRange(new System.Configuration.Install.Installer[] {
																					  this.serviceProcessInstaller1,
																					  this.serviceInstaller1});
			this.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.ProjectInstaller_AfterInstall);
			this.BeforeUninstall += new System.Configuration.Install.InstallEventHandler(this.ProjectInstaller_BeforeUninstall);
		}

		/// <summary>
		/// Installs the service before the after-install steps. Mono's Installer runs none of the
		/// installers it holds and its installutil gives no context: the service installer is run
		/// here, with the service executable and its folder (InstallPath) as the context.
		/// </summary>
		protected override void OnAfterInstall(System.Collections.IDictionary savedState)
		{
			string exe = GetType().Assembly.Location;
			if (Context == null)
			{
				Context = new InstallContext();
				Context.Parameters["assemblypath"] = exe;
				Context.Parameters["InstallPath"] = Path.GetDirectoryName(exe) + Path.DirectorySeparatorChar;
			}
			serviceInstaller1.Context = Context;
			serviceInstaller1.Install(savedState);
			base.OnAfterInstall(savedState);
		}

		/// <summary>
		/// Commits the service installer (Mono's Installer does not).
		/// </summary>
		public override void Commit(System.Collections.IDictionary savedState)
		{
			base.Commit(savedState);
			serviceInstaller1.Commit(savedState);
		}

		/// <summary>
		/// Removes the service after the before-uninstall steps (Mono's Installer does not).
		/// </summary>
		protected override void OnAfterUninstall(System.Collections.IDictionary savedState)
		{
			serviceInstaller1.Uninstall(savedState);
			base.OnAfterUninstall(savedState);
		}

		private void ProjectInstaller_AfterInstall(object sender, System.Configuration.Install.InstallEventArgs e)
		{
			try
			{
				// Make new transact id
				TransactGlobals.TransactId = Guid.NewGuid();
				TransactGlobals.WebserviceProtocol = "http";  

				// Start service to enable new transact id and admin webservice
				ServiceControl.StartService(TransactGlobals.TransactServiceName);

				InstallPluginOnServer();
			}
			catch (Exception exc)
			{
				string message = "Service start or plug-in installation failed: " + Environment.NewLine + exc.Message;
				MessageBox.Show(message , "", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		private void ProjectInstaller_BeforeUninstall(object sender, System.Configuration.Install.InstallEventArgs e)
		{
			StopTrayApplication();
			// Stop service
			ServiceControl.StopService(TransactGlobals.TransactServiceName);
			// Remove registry entry
			RegistryTools.RemoveRegistryValue(TransactGlobals._RegistryKey,TransactGlobals._RegistryIdProperty);
			RegistryTools.RemoveRegistryValue(TransactGlobals._RegistryKey,TransactGlobals._RegistrySOAPServiceNameProperty);
			RegistryTools.RemoveRegistryValue(TransactGlobals._RegistryKey,TransactGlobals._RegistrySOAPAdminServiceNameProperty);
			RegistryTools.RemoveRegistryValue(TransactGlobals._RegistryKey,TransactGlobals._RegistrySOAPServiceHostProperty);
			RegistryTools.RemoveRegistryValue(TransactGlobals._RegistryKey,TransactGlobals._RegistrySOAPServicePortProperty);
			RegistryTools.RemoveRegistryValue(TransactGlobals._RegistryKey,TransactGlobals._RegistrySOAPServiceOutsideHostProperty);
			RegistryTools.RemoveRegistryValue(TransactGlobals._RegistryKey,TransactGlobals._RegistrySOAPServiceOutsidePortProperty);
		}


		private bool UpdateSOAPData()
		{
			bool retVal = true;

			try
			{
				// find config file
				string path = Path.GetDirectoryName(Context.Parameters["InstallPath"].ToString());
				TransactGlobals.AdminPathFull = path;
				path = Path.Combine(path,"Installation");
				string configFilePath = Path.Combine(path, "pluginconfiguration.xml");

				// get vars
				Guid guid = TransactGlobals.TransactId;
				string xpath = "/*/pluginconfigurations/pluginconfiguration[@id=\"B3FE37A5-F2DC-4509-A49A-E14089341066\"]/transactplugin/connections" ;

				// load config
				XmlDocument configurationDocument = new XmlDocument();
				
				// remove ReadOnly attribute on file if set
				FileAttributes fileAttributes = File.GetAttributes(configFilePath);
				if ((fileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
				{
					fileAttributes = fileAttributes & ~FileAttributes.ReadOnly;
					File.SetAttributes(configFilePath, fileAttributes);
				}
				
				// load 
				configurationDocument.Load(configFilePath);

				// find connection node
				xpath += "/connection[@id=\"" + guid + "\"]";
				XmlElement connection = configurationDocument.SelectSingleNode(xpath) as XmlElement;

				// if no connection, create one
				if (connection == null)
				{
					// create path to connections
					xpath = "/*/pluginconfigurations/pluginconfiguration[@id=\"B3FE37A5-F2DC-4509-A49A-E14089341066\"]/transactplugin/connections" ;

					// find connections
					XmlNode connections = configurationDocument.SelectSingleNode(xpath);

					// create new element
					XmlElement newConnection = configurationDocument.CreateElement("connection");

					// add new element
					connections.AppendChild(newConnection);

					// set to context variable
					connection  = newConnection;
				}


				// set ID
				connection.SetAttribute("id",guid.ToString());

				// set transact name
				connection.SetAttribute("name",TransactGlobals.TransactSOAPServiceName);

				// set transact host
				connection.SetAttribute("host",TransactGlobals.TransactSOAPServiceHost);
			
				// set transact port
				connection.SetAttribute("port",TransactGlobals.TransactSOAPServicePort);

				// set protocol
				connection.SetAttribute("protocol",TransactGlobals.WebserviceProtocol);

				// set outside host
				connection.SetAttribute("outsidehost",TransactGlobals.TransactSOAPServiceOutsideHost);
			
				// set outside port
				connection.SetAttribute("outsideport",TransactGlobals.TransactSOAPServiceOutsidePort);

				// Write to config file
				configurationDocument.Save(configFilePath);
			}
			catch (Exception exc)
			{
				retVal = false;
				string message = "Plug-in configuration update error: " + Environment.NewLine + exc.Message;
				MessageBox.Show(message , "", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
			return retVal;
		}

		private bool RunSSCMRegister()
		{
			bool retVal = true;

			try
			{
				// find register application
				string path = Path.GetDirectoryName(Context.Parameters["InstallPath"].ToString());
				path = Path.Combine(path,"Installation");
				string app = Path.Combine(path, "SSCMRegister.Exe");

				ProcessStartInfo info = new ProcessStartInfo(app);
				info.WorkingDirectory = path;
				using (Process p = Process.Start(info))
				{
					p.WaitForExit();
				}
			}
			catch (Exception exc)
			{
				retVal = false;
				string message = "Plug-in registration failed: " + Environment.NewLine + exc.Message;
                                MessageBox.Show(message, "", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
			return retVal;
		}

		private bool RunTrayApplication()
		{
			bool retVal = true;
			
			try
			{
				string path = Path.GetDirectoryName(Context.Parameters["InstallPath"].ToString());
				string app = Path.Combine(path,"VideoOS.Transact.Tray.Manager.exe");
				ProcessStartInfo info = new ProcessStartInfo(app);
				info.WorkingDirectory = path;
				Process.Start(info);
			}
			catch (Exception exc)
			{
				retVal = false;
				string message = "Tray application start failed: " + Environment.NewLine + exc.Message;
				MessageBox.Show(message , "", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
			return retVal;
		}
		
		private void StopTrayApplication()
		{
			try
			{
				// Stop tray application
				// Under Mono the tray runs in a process of the runtime (mono-sgen).
				Process[] trayList = Array.FindAll(Process.GetProcessesByName("mono-sgen"), IsTrayApplication);
				foreach (Process p in trayList)
				{
					p.Kill();	// Brutal, no mercy
				}
			}
			catch  
			{
			}
		}

		/// <summary>
		/// Whether a process of the runtime runs the tray application: the first program file in
		/// its command line is the tray's.
		/// </summary>
		private static bool IsTrayApplication(Process process)
		{
			try
			{
				string program = Array.Find(File.ReadAllText("/proc/" + process.Id + "/cmdline").Split('\0'), arg => arg.EndsWith(".exe"));
				return program != null && Path.GetFileNameWithoutExtension(program) == VersionConstants.TrayAppName;
			}
			catch (IOException)
			{
				return false;	// the process has ended
			}
		}

		private void InstallPluginOnServer()
		{
			if (UpdateSOAPData())		// if context setting of SOAP success
			{
				RunSSCMRegister();		// Update Plug-in on Server
			}
		}
	}
}
