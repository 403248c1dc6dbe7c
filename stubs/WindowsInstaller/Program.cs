/*
 * Stand-in for the Windows Installer setup of the server (ServerInstaller\Setup.exe), a host
 * program. The server's files are already in the install folder (the folder above this one), so
 * what is left of the setup is to register the server's service with the service manager: the
 * service's name and display name are taken from the service installers of the server program, as
 * the real setup does, and written where the service manager keeps its services
 * (HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\<name>: ImagePath, DisplayName), which the
 * service manager's stand-in reads. Options of the real setup (TRANSFORMS=...) have nothing to do
 * here. Exit code 0 when the service is registered.
 */
using System;
using System.Configuration.Install;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using Microsoft.Win32;

namespace WindowsInstaller
{
    public static class Program
    {
        /// <summary>The server program that the setup installs as a service.</summary>
        private const string ServerProgram = "VideoOS.Transact.TransactService.exe";

        public static int Main(string[] args)
        {
            try
            {
                string installFolder = Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                string program = Path.Combine(installFolder, ServerProgram);
                int registered = 0;
                foreach (Type type in Assembly.LoadFrom(program).GetTypes())
                {
                    RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
                    if (run == null || !run.RunInstaller || !typeof(Installer).IsAssignableFrom(type))
                        continue;
                    foreach (Installer installer in ((Installer)Activator.CreateInstance(type)).Installers)
                    {
                        ServiceInstaller service = installer as ServiceInstaller;
                        if (service == null)
                            continue;
                        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\" + service.ServiceName))
                        {
                            key.SetValue("ImagePath", "\"" + program + "\"");
                            key.SetValue("DisplayName", service.DisplayName);
                        }
                        registered++;
                    }
                }
                if (registered == 0)
                    throw new Exception(program + " holds no service installer.");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Setup failed: " + e.Message);
                return 1;
            }
            return 0;
        }
    }
}
