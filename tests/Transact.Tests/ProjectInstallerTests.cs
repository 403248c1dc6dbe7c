/*
 * Runs the service executable's installer through Mono's installutil in a throwaway copy of the
 * build output, then checks what install and uninstall leave behind. The constructor copies the
 * output folder and its Installation subfolder into a fresh temporary folder, and Dispose deletes
 * it again, so every test works on files of its own. RunInstallUtil points Mono's registry, its
 * event log and the SSCM folders into that copy through environment variables, and RegistryValue
 * reads the values the installer wrote back from Mono's XML files. The test installs first, reads
 * settings and the plug-in configuration, and uninstalls last.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Xunit;

namespace Transact.Tests
{
    /// <summary>
    /// 015: the service's ProjectInstaller, run by Mono's installutil on a copy of the
    /// install folder, with settings (Mono's registry) and plug-in folder of the test's own.
    /// </summary>
    public class ProjectInstallerTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each instance, and xUnit makes one instance per test, so no two tests or
        /// runs share a folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "installer-" + Guid.NewGuid().ToString("N"));

        public ProjectInstallerTests()
        {
            // The out folder sits three levels above the test assembly's folder; only its
            // top-level files and the files directly in Installation are copied, not deeper
            // folders.
            string outFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "out"));
            Directory.CreateDirectory(Path.Combine(_folder, "Installation"));
            foreach (string file in Directory.GetFiles(outFolder))
                File.Copy(file, Path.Combine(_folder, Path.GetFileName(file)));
            foreach (string file in Directory.GetFiles(Path.Combine(outFolder, "Installation")))
                File.Copy(file, Path.Combine(_folder, "Installation", Path.GetFileName(file)));
        }

        public void Dispose()
        {
            // Recursive, so the registry, event log and plug-in folders the installer created
            // inside the copy go too.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void InstallWritesSettingsAndPluginConfigurationAndUninstallRemovesThem()
        {
            RunInstallUtil("");
            string transactId = RegistryValue(@"software\transact", "TransactId");
            Assert.Equal("http", RegistryValue(@"software\transact", "WebserviceProtocol"));
            Assert.Equal("\"" + Path.Combine(_folder, "VideoOS.Transact.TransactService.exe") + "\"",
                RegistryValue(@"system\currentcontrolset\services\videoostransactservice", "ImagePath"));

            XmlDocument configuration = new XmlDocument();
            configuration.Load(Path.Combine(_folder, "Installation", "pluginconfiguration.xml"));
            // The connection is found by the TransactId that the install wrote to the registry, so
            // the file and the registry must agree on it.
            XmlElement connection = (XmlElement)configuration.SelectSingleNode("//transactplugin/connections/connection[@id='" + transactId + "']");
            Assert.Equal("http", connection.GetAttribute("protocol"));
            // SSCMRegister, run from Installation/, installed the configuration as the client plug-in's.
            Assert.Equal(File.ReadAllText(Path.Combine(_folder, "Installation", "pluginconfiguration.xml")),
                File.ReadAllText(Path.Combine(_folder, "plugins", "Transact Plug-in", "pluginconfiguration.xml")));

            // The trailing space is needed because RunInstallUtil puts the options directly before
            // the executable's name.
            RunInstallUtil("-u ");
            Assert.Null(RegistryValue(@"software\transact", "TransactId"));
            Assert.False(Directory.Exists(Path.Combine(_folder, "registry", "LocalMachine", "system", "currentcontrolset", "services", "videoostransactservice")));
        }

        private void RunInstallUtil(string options)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe " + options + "VideoOS.Transact.TransactService.exe")
                { UseShellExecute = false, WorkingDirectory = _folder };
            // Each variable sends a side effect of the install into the copy instead of the
            // machine: Mono's registry, its event log, and the two SSCM folders.
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(_folder, "registry");
            info.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(_folder, "eventlog");
            info.EnvironmentVariables["SSCM_FOLDER"] = Path.Combine(_folder, "no-download-manager");
            info.EnvironmentVariables["SSCM_PLUGIN_FOLDER"] = Path.Combine(_folder, "plugins");
            using (Process process = Process.Start(info))
            {
                // An error would show a message box: the run would not end.
                bool ended = process.WaitForExit(60000);
                // The hung process is killed before the assertion fails, so it does not outlive
                // the test.
                if (!ended)
                    process.Kill();
                Assert.True(ended);
            }
        }

        // Mono keeps a registry key's values in values.xml in the key's folder.
        private string RegistryValue(string key, string name)
        {
            XmlDocument values = new XmlDocument();
            values.Load(Path.Combine(_folder, "registry", "LocalMachine", key.Replace('\\', Path.DirectorySeparatorChar), "values.xml"));
            XmlNode value = values.SelectSingleNode("/values/value[@name='" + name + "']");
            // A value missing from an existing values.xml gives null, which is how uninstall's
            // removal is checked; a missing values.xml makes Load throw instead.
            return value == null ? null : value.InnerText;
        }
    }
}
