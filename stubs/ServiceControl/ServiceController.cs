/*
 * Stand-in for the service manager (a host program): the list of installed services that the
 * installer asks for. A service is installed when the registry holds a key for it under
 * HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services with its ImagePath, as ServiceControl reads it;
 * its display name is the key's DisplayName.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace System.ServiceProcess
{
	/// <summary>
	/// An installed service of this machine.
	/// </summary>
	public class ServiceController
	{
		readonly string _displayName;

		ServiceController(string displayName)
		{
			_displayName = displayName;
		}

		/// <summary>
		/// The service's name as the service manager shows it.
		/// </summary>
		public string DisplayName
		{
			get { return _displayName; }
		}

		/// <summary>
		/// The installed services of this machine.
		/// </summary>
		public static ServiceController[] GetServices()
		{
			List<ServiceController> services = new List<ServiceController>();
			using (RegistryKey servicesKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services"))
			{
				if (servicesKey == null)
					return services.ToArray();
				foreach (string name in servicesKey.GetSubKeyNames())
				{
					using (RegistryKey key = servicesKey.OpenSubKey(name))
					{
						if (key != null && key.GetValue("ImagePath") != null)
							services.Add(new ServiceController((string)key.GetValue("DisplayName", name)));
					}
				}
			}
			return services.ToArray();
		}
	}
}
