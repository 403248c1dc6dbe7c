/*
 * Runs the SSCMRegister program as a child process in a temporary folder of its own. It checks
 * that installcomponent registers the component described in component.xml and copies the Plugin
 * tree to the registered path, using the register.xml that the program writes into the manager
 * folder named by SSCM_FOLDER. It also checks that removecomponent undoes both, and that a
 * repeated removal or a missing argument fails with exit code 1. The constructor lays out the
 * component files for each test, and Dispose deletes the whole folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Xunit;

namespace Transact.Tests
{
    /// <summary>
    /// 017: SSCMRegister, run from the install folder, registers a component with the
    /// download manager (its stand-in keeps the register in a folder of the test's own).
    /// </summary>
    public class SSCMRegisterTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each test instance keeps repeated or parallel runs from sharing a
        /// register or component files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "sscm-" + Guid.NewGuid().ToString("N"));

        public SSCMRegisterTests()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "manager"));
            Directory.CreateDirectory(Path.Combine(_folder, "Plugin", "bin"));
            File.WriteAllText(Path.Combine(_folder, "Plugin", "TransactPlugin.dll"), "plug-in");
            File.WriteAllText(Path.Combine(_folder, "Plugin", "bin", "helper.dll"), "helper");
            // The group, version and language here are the values the removecomponent calls below
            // pass. The referencedfile is the file expected at the registered path, and
            // sourcefiles names the Plugin folder whose whole tree, including bin/helper.dll, is
            // expected to be copied.
            File.WriteAllText(Path.Combine(_folder, "component.xml"),
                "<args><group>Transact</group><product>Transact Client</product><language>en-US</language><version>2.0</version>"
                + "<referencedfile>TransactPlugin.dll</referencedfile><sourcefiles>Plugin</sourcefiles></args>");
        }

        public void Dispose()
        {
            // Recursive, so the manager register and the component files go with the folder.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void InstallComponentRegistersAndPlacesFilesAndRemoveComponentTakesThemAway()
        {
            // Exit code 0 is success; the output of the install is not checked.
            Assert.Equal(0, Run("-i component.xml installcomponent", out string output));
            XmlElement element = Element();
            Assert.Equal("Transact Client", element.GetAttribute("product"));
            // The target path is read back from the register rather than computed, so the test
            // does not depend on where the program places the files.
            string path = element.GetAttribute("path");
            // Reading the helper's content shows the bin subfolder was copied with its files, not
            // only created.
            Assert.Equal("helper", File.ReadAllText(Path.Combine(path, "bin", "helper.dll")));
            Assert.True(File.Exists(Path.Combine(path, "TransactPlugin.dll")));

            // The component is named by its referenced file, group, version and language, as in
            // component.xml.
            Assert.Equal(0, Run("removecomponent TransactPlugin.dll Transact 2.0 en-US", out output));
            Assert.Null(Element());
            Assert.False(Directory.Exists(path));

            // Once the component is gone, a second removal exits with 1 and says so in its output.
            Assert.Equal(1, Run("removecomponent TransactPlugin.dll Transact 2.0 en-US", out output));
            Assert.Contains("Not registered", output);
        }

        [Fact]
        public void MissingArgumentGivesTheHelp()
        {
            // Only three of the four removal arguments are given; the language is left out.
            Assert.Equal(1, Run("removecomponent TransactPlugin.dll Transact 2.0", out string output));
            Assert.Equal("Incorrect Parameters", output.Trim());
        }

        /// <summary>
        /// Returns null once no element of group Transact remains, which the removal check relies
        /// on. Load throws if register.xml does not exist.
        /// </summary>
        private XmlElement Element()
        {
            XmlDocument register = new XmlDocument();
            register.Load(Path.Combine(_folder, "manager", "register.xml"));
            return (XmlElement)register.SelectSingleNode("/register/element[@group='Transact']");
        }

        private int Run(string arguments, out string output)
        {
            // The executable is expected three folders up from the test binaries, in out.
            string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "out", "SSCMRegister.exe"));
            ProcessStartInfo info = new ProcessStartInfo(exe, arguments) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = _folder };
            // Points the program at the test's own manager folder, where Element then reads
            // register.xml.
            info.EnvironmentVariables["SSCM_FOLDER"] = Path.Combine(_folder, "manager");
            using (Process process = Process.Start(info))
            {
                // The output is read to its end before waiting, so a full output pipe cannot block
                // the child while the test waits; the wait gives up after 60 seconds.
                output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                return process.ExitCode;
            }
        }
    }
}
