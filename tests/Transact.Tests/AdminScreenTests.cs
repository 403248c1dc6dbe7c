using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using VideoOS.Transact;
using VideoOS.Transact.AdminClientsUtil;
using VideoOS.Transact.ClientAdmin;
using VideoOS.Transact.Util;
using Xunit;

namespace Transact.Tests
{
    /// <summary>
    /// The administration client's screens (001, issue 8), in what runs without a display: the plug-ins'
    /// editors that FactoryFinder finds, and the resources under the names the screens ask for.
    /// </summary>
    public class AdminScreenTests
    {
        private static readonly string[] PlugIns = { "ClientTcp", "SerialPort", "TcpXml", "TroyBox" };

        private static Assembly PlugIn(string name)
        {
            return Assembly.LoadFrom(Path.Combine(TestService.InstallFolder, "Providers", "VideoOS.Transact.Providers." + name + ".dll"));
        }

        [Fact]
        public void FactoryFinderFindsEachPlugInsEditorsInTheProvidersFolder()
        {
            TransactGlobals.AdminPathFull = TestService.InstallFolder;
            try
            {
                foreach (string name in PlugIns)
                {
                    Assembly plugIn = PlugIn(name);
                    Guid providerId = TransactProviderFactory.GetProviderId(plugIn.GetType("VideoOS.Transact.Providers." + name + "." + name + "Provider", true));

                    IConfigUIFactory factory = FactoryFinder.FindUIFactory(providerId);

                    Assert.NotNull(factory);
                    Assert.Same(plugIn, factory.GetType().Assembly);
                }
                Assert.Null(FactoryFinder.FindUIFactory(Guid.NewGuid()));
            }
            finally
            {
                RegistryTools.RemoveRegistryValue(TransactGlobals._RegistryKey, "AdminPath");
            }
        }

        [Fact]
        public void ScreensFindTheirResourcesUnderTheNamesTheyAsk()
        {
            // The designer values name their types by partial assembly names, which resolve once loaded.
            Assert.NotNull(typeof(System.Drawing.Point).Assembly);
            foreach (Type screen in new[] { typeof(FormTransactClientAdmin), typeof(VideoOs.Transact.ClientAdmin.SplashForm), typeof(TransactAdminControl),
                typeof(TransactSourcesAdmin), typeof(FormSelectProvider), typeof(FormEditSource), typeof(SourceHeaderUI), typeof(SourceConfigUI), typeof(EditConfigurationForm) })
            {
                Assert.NotNull(new ComponentResourceManager(screen).GetResourceSet(CultureInfo.InvariantCulture, true, false));
            }
            // SourcePropertiesUI casts what it reads, so its values must be there with their types.
            ResourceManager properties = new ResourceManager(typeof(SourcePropertiesUI));
            Assert.False((bool)properties.GetObject("$this.AutoScroll"));
            Assert.True((bool)properties.GetObject("$this.Enabled"));

            ResourceManager strings = new ResourceManager("VideoOS.Transact.ClientAdmin.resources.resources", typeof(FormEditSource).Assembly);
            foreach (string key in new[] { "FormEditSource.FailedToPlacePropertyUI", "EditConfigurationForm.GeneralFailure", "EventGroup.DeleteFail", "SourceState.Running" })
            {
                Assert.False(string.IsNullOrEmpty(strings.GetString(key)), key);
            }
            Assert.Equal(strings.GetString("ErrorCaption"), new ResourceManager("AdminClientsUtil.resources.resources", typeof(DataModel).Assembly).GetString("ErrorCaption"));
            foreach (string name in new[] { "ClientTcp", "TcpXml", "TroyBox" })
            {
                Assert.NotNull(new ResourceManager("VideoOS.Transact.Providers." + name + ".resources.resources", PlugIn(name)).GetString("HostNotFillMessage"));
            }
            // The serial panel selects 9600 bits per second among the rates of its resources.
            ComponentResourceManager serial = new ComponentResourceManager(PlugIn("SerialPort").GetType("VideoOS.Transact.Providers.SerialPort.SerialPortSourcePropertiesUI", true));
            Assert.Contains("9600", new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 }.Select(i => serial.GetString("_bitsPerSecondComboBox.Items" + (i == 0 ? "" : i.ToString()))));
        }
    }
}
