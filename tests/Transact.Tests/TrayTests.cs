/*
 * Drives two tray manager windows through reflection, since the fields and methods tested are
 * private. The first test fills the server settings form and fakes an installed service whose
 * program does not exist, so every start fails. It then clicks OK and expects two message boxes,
 * with the old settings back in TransactGlobals and in the plug-in configuration file. The second
 * test calls the source-state colouring on a form that was never constructed.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using TrayApplication;
using VideoOS.Transact.Util;
using VideoOS.Transact.Webservice;
using Xunit;

namespace Transact.Tests
{
    /// <summary>016: what the tray manager's windows decide.</summary>
    public class TrayTests
    {
        [Fact]
        public void ServerConfigSavesTheSettingsAndRestoresTheOldOnesWhenTheServiceDoesNotStartWithThem()
        {
            // Taken before the form is touched, so the restored settings can be compared field by
            // field.
            string[] old = Settings();
            ServerConfigForm form = new ServerConfigForm(null);
            Field<TextBox>(form, "_serviceNameTextBox").Text = "TrayTestService";
            Field<TextBox>(form, "_adminServiceNameTextBox").Text = "TrayTestAdminService";
            Field<TextBox>(form, "_hostTextBox").Text = "localhost";
            Field<NumericUpDown>(form, "_portNumericUpDown").Value = 9050;
            Field<ComboBox>(form, "_protocolComboBox").SelectedItem = "Net.Tcp";
            Field<TextBox>(form, "_outsideHostTextBox").Text = "localhost";
            Field<NumericUpDown>(form, "_outsidePortNumericUpDown").Value = 9051;

            // Each failed start tells the user in a message box, closed here as it opens.
            int messages = 0;
            // A Windows Forms timer ticks only while messages are pumped, which the modal message
            // boxes do while the click handler runs.
            Timer closer = new Timer { Interval = 100 };
            closer.Tick += delegate
            {
                // ToArray copies the open forms first, since closing one changes
                // Application.OpenForms during the loop.
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(open => open != form).ToArray())
                {
                    messages++;
                    open.Close();
                }
            };
            closer.Start();
            // The service is installed, but its program is gone: it stops, and every start fails.
            string serviceKey = @"SYSTEM\CurrentControlSet\Services\" + TransactGlobals.TransactServiceName;
            // ImagePath names a random file in the temp folder that is never created, so the
            // service has no program to start.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(serviceKey))
                key.SetValue("ImagePath", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".exe"));
            try
            {
                // The handler is invoked directly with a null sender and returns after both starts
                // and their messages.
                typeof(ServerConfigForm).GetMethod("_okButton_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
            }
            finally
            {
                closer.Dispose();
                // The fake service key is removed even when the handler throws.
                Registry.LocalMachine.DeleteSubKeyTree(serviceKey);
            }

            // A start with the new settings, then one with the old ones.
            Assert.Equal(2, messages);
            Assert.Equal(old, Settings());
            XmlDocument configuration = new XmlDocument();
            configuration.Load(PluginConfigurationXML.ConfigurationFile);
            // The connection entry is found by the Transact id; its port and protocol must hold
            // the old values.
            XmlElement connection = (XmlElement)configuration.SelectSingleNode("//connection[@id='" + TransactGlobals.TransactId + "']");
            // The SOAP data are removed from the file before the asserts, which use the element
            // already read.
            PluginConfigurationXML.RemoveSOAPData(TransactGlobals.TransactId);
            Assert.Equal(old[3], connection.GetAttribute("port"));
            Assert.Equal(old[4], connection.GetAttribute("protocol"));
        }

        [Fact]
        public void SystemStatusColoursEachSourceByTheStateTheServerReports()
        {
            // The colouring needs no window: the form is not built (nor finalized).
            object form = FormatterServices.GetUninitializedObject(typeof(SystemStatusForm));
            // No constructor ran, so the finalizer must not run over the uninitialized fields.
            GC.SuppressFinalize(form);
            MethodInfo colour = typeof(SystemStatusForm).GetMethod("GetSourceStateColor", BindingFlags.NonPublic | BindingFlags.Instance);

            Assert.Equal(Color.Green, colour.Invoke(form, new object[] { WSTransactSourceState.Running }));
            Assert.Equal(Color.Blue, colour.Invoke(form, new object[] { WSTransactSourceState.Suspended }));
            Assert.Equal(Color.Red, colour.Invoke(form, new object[] { WSTransactSourceState.Disabled }));
            // Undefined is the case that comes out black.
            Assert.Equal(Color.Black, colour.Invoke(form, new object[] { WSTransactSourceState.Undefined }));
        }

        private static string[] Settings()
        {
            return new[] { TransactGlobals.TransactSOAPServiceName, TransactGlobals.TransactSOAPAdminServiceName, TransactGlobals.TransactSOAPServiceHost,
                TransactGlobals.TransactSOAPServicePort, TransactGlobals.WebserviceProtocol, TransactGlobals.TransactSOAPServiceOutsideHost, TransactGlobals.TransactSOAPServiceOutsidePort };
        }

        /// <summary>
        /// Reads a private instance field by name; with a wrong name GetField returns null and the
        /// call throws.
        /// </summary>
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }
    }
}
