/*
 * A service installer that, beside what ServiceInstaller sets up (name, display name, description,
 * start type), holds the recovery settings of the service (the actions taken after its failures
 * and the time after which the failure count is reset) and whether the service is started once it
 * is installed. The service manager is a host program that Mono lacks (Mono's ServiceInstaller
 * installs nothing): the service is entered in the registry where the service manager keeps it,
 * which is where its stand-in, ServiceControl, finds it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.ServiceProcess;
using Microsoft.Win32;
using VideoOS.CommonUtility;

namespace Lormedex.ServiceUtils
{
	/// <summary>
	/// Installs a service together with its recovery options.
	/// </summary>
	public class ServiceInstallerEx : ServiceInstaller
	{
		/// <summary>
		/// The key under which the service manager keeps the services.
		/// </summary>
		private const string ServicesKey = @"SYSTEM\CurrentControlSet\Services\";

		#region Member Variables
		private List<FailureAction>	failureActions = new List<FailureAction>();
		private int					failCountResetTime;
		private bool				startOnInstall;
		#endregion

		#region Properties
		/// <summary>
		/// The recovery actions, in the order of the failures they answer (first, second, subsequent).
		/// </summary>
		public List<FailureAction> FailureActions
		{
			get { return failureActions; }
		}

		/// <summary>
		/// Seconds without a failure after which the failure count is reset to zero.
		/// </summary>
		public int FailCountResetTime
		{
			get { return failCountResetTime; }
			set { failCountResetTime=value; }
		}

		/// <summary>
		/// Indicates whether the service is started once it is installed.
		/// </summary>
		public bool StartOnInstall
		{
			get { return startOnInstall; }
			set { startOnInstall=value; }
		}
		#endregion

		/// <summary>
		/// Enters the service (the executable given as the context's assemblypath) with its
		/// settings and recovery options under its key.
		/// </summary>
		public override void Install(IDictionary stateSaver)
		{
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ServicesKey + ServiceName))
			{
				key.SetValue("Type", 0x10, RegistryValueKind.DWord);	// a service in a process of its own
				key.SetValue("Start", (int)StartType, RegistryValueKind.DWord);
				key.SetValue("ErrorControl", 1, RegistryValueKind.DWord);
				key.SetValue("ImagePath", "\"" + Context.Parameters["assemblypath"] + "\"", RegistryValueKind.ExpandString);
				key.SetValue("DisplayName", DisplayName);
				key.SetValue("Description", Description);
				key.SetValue("FailureActions", GetFailureActionsValue(), RegistryValueKind.Binary);
			}
		}

		/// <summary>
		/// Starts the service when it is to be started on install.
		/// </summary>
		public override void Commit(IDictionary savedState)
		{
			base.Commit(savedState);
			if (startOnInstall)
				ServiceControl.StartService(ServiceName);
		}

		/// <summary>
		/// Stops the service and removes its key.
		/// </summary>
		public override void Uninstall(IDictionary savedState)
		{
			ServiceControl.StopService(ServiceName);
			Registry.LocalMachine.DeleteSubKeyTree(ServicesKey + ServiceName, false);
		}

		/// <summary>
		/// The recovery options as the service manager keeps them (SERVICE_FAILURE_ACTIONS): the
		/// reset time, no reboot message, no command, the number of actions and where they begin,
		/// then each action's type and delay.
		/// </summary>
		private byte[] GetFailureActionsValue()
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(failCountResetTime);
			writer.Write(0);
			writer.Write(0);
			writer.Write(failureActions.Count);
			writer.Write(20);
			foreach (FailureAction action in failureActions)
			{
				writer.Write((int)action.Type);
				writer.Write(action.Delay);
			}
			return stream.ToArray();
		}
	}
}
