/*
 * A service installer that, beside what ServiceInstaller sets up (name, display name, description,
 * start type), holds the recovery settings of the service (the actions taken after its failures
 * and the time after which the failure count is reset) and whether the service is started once it
 * is installed.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;

namespace Lormedex.ServiceUtils
{
	/// <summary>
	/// Installs a service together with its recovery options.
	/// </summary>
	public class ServiceInstallerEx : ServiceInstaller
	{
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
	}
}
