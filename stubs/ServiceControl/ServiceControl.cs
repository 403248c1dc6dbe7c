/*
 * Stand-in for the service manager (a host program). A service is installed when the registry
 * holds its executable under HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\<name>\ImagePath,
 * where the service manager keeps it. Starting runs that executable with Mono in its console mode
 * (/debug), in a session of its own, and keeps its process id in a pid file in a folder of this
 * machine, beside its start time; stopping sends that process SIGTERM and waits for it to end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Mono.Unix.Native;

namespace VideoOS.CommonUtility
{
	/// <summary>
	/// Starts, stops and reports the services of this machine.
	/// </summary>
	public static class ServiceControl
	{
		/// <summary>
		/// How long a started service must keep running before it counts as running.
		/// </summary>
		const int StartWaitMs = 5000;

		/// <summary>
		/// How long a stopped service may take to end.
		/// </summary>
		const int StopWaitMs = 30000;

		/// <summary>
		/// Starts the service, unless it runs already.
		/// </summary>
		/// <param name="serviceName">Name of the service</param>
		/// <returns>The state of the service afterwards</returns>
		public static ServiceStatus StartService(string serviceName)
		{
			if (FindProcess(serviceName) != 0)
				return ServiceStatus.Running;

			string imagePath = GetImagePath(serviceName);
			if (imagePath == null)
				return ServiceStatus.Unknown;
			if (!File.Exists(imagePath))
				return ServiceStatus.Stopped;

			ProcessStartInfo info = new ProcessStartInfo("setsid", "mono \"" + imagePath + "\" /debug");
			info.UseShellExecute = false;
			info.WorkingDirectory = Path.GetDirectoryName(imagePath);
			Process process = Process.Start(info);
			string pidFile = GetPidFile(serviceName);
			Directory.CreateDirectory(Path.GetDirectoryName(pidFile));
			File.WriteAllText(pidFile, process.Id + " " + GetStartTicks(process.Id));

			// A service that fails its start (e.g. its licence check) ends within this time.
			if (process.WaitForExit(StartWaitMs))
			{
				File.Delete(pidFile);
				return ServiceStatus.Stopped;
			}
			return ServiceStatus.Running;
		}

		/// <summary>
		/// Stops the service, if it runs.
		/// </summary>
		/// <param name="serviceName">Name of the service</param>
		/// <returns>The state of the service afterwards</returns>
		public static ServiceStatus StopService(string serviceName)
		{
			int pid = FindProcess(serviceName);
			if (pid == 0)
				return GetServiceStatus(serviceName);

			Syscall.kill(pid, Signum.SIGTERM);
			for (int waited = 0; FindProcess(serviceName) != 0; waited += 100)
			{
				if (waited >= StopWaitMs)
					return ServiceStatus.StopPending;
				Thread.Sleep(100);
			}
			return ServiceStatus.Stopped;
		}

		/// <summary>
		/// Gets the state of the service.
		/// </summary>
		/// <param name="serviceName">Name of the service</param>
		/// <returns>Running, Stopped, or Unknown for a service that is not installed</returns>
		public static ServiceStatus GetServiceStatus(string serviceName)
		{
			if (FindProcess(serviceName) != 0)
				return ServiceStatus.Running;
			return GetImagePath(serviceName) == null ? ServiceStatus.Unknown : ServiceStatus.Stopped;
		}

		/// <summary>
		/// The executable of an installed service, or null.
		/// </summary>
		static string GetImagePath(string serviceName)
		{
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + serviceName))
			{
				object imagePath = key == null ? null : key.GetValue("ImagePath");
				return imagePath == null ? null : imagePath.ToString().Trim('"');
			}
		}

		static string GetPidFile(string serviceName)
		{
			return Path.Combine(Path.Combine(Path.GetTempPath(), "ServiceControl"), serviceName + ".pid");
		}

		/// <summary>
		/// The process id of the running service, or 0; a pid file left by an ended process is removed.
		/// </summary>
		static int FindProcess(string serviceName)
		{
			string pidFile = GetPidFile(serviceName);
			if (!File.Exists(pidFile))
				return 0;
			// The start time kept beside the id tells the service's process from a later one given the same id.
			string[] entry = File.ReadAllText(pidFile).Split(' ');
			int pid;
			if (entry.Length == 2 && int.TryParse(entry[0], out pid) && GetStartTicks(pid) == entry[1])
				return pid;
			File.Delete(pidFile);
			return 0;
		}

		/// <summary>
		/// The start time of a process in clock ticks since boot (field 22 of /proc/[pid]/stat), or
		/// null when it has ended.
		/// </summary>
		static string GetStartTicks(int pid)
		{
			try
			{
				string stat = File.ReadAllText("/proc/" + pid + "/stat");
				// Fields from the third (the state) on follow the program name in brackets.
				string[] fields = stat.Substring(stat.LastIndexOf(')') + 2).Split(' ');
				return fields[0] == "Z" ? null : fields[19];
			}
			catch (IOException)
			{
				return null;
			}
		}
	}
}
