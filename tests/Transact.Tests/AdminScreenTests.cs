/*
 * Checks that FactoryFinder maps each listed plug-in's provider id to a UI factory defined in that
 * plug-in's own assembly, and maps an unknown id to null. The test sets
 * TransactGlobals.AdminPathFull to the install folder first, and afterwards removes the AdminPath
 * registry value even when an assertion fails, so the setting does not carry over into other
 * tests.
 */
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
    /// The administration client's screens (001), in what runs without a display: the plug-ins'
    /// editors that FactoryFinder finds, and the resources under the names the screens ask for.
    /// </summary>
    public class AdminScreenTests
    {
        private static readonly string[] PlugIns = { "ClientTcp", "SerialPort", "TcpXml", "TroyBox" };

        private static Assembly PlugIn(string name)
        {
            // The assembly file name is built from the plug-in name, so each new entry in PlugIns
            // needs a matching DLL in the Providers folder.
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
                    // Assert.Same on the assembly shows that the factory came from this plug-in's
                    // own DLL and not from some other loaded assembly.
                    Assert.Same(plugIn, factory.GetType().Assembly);
                }
                Assert.Null(FactoryFinder.FindUIFactory(Guid.NewGuid()));
            }
            finally
            {
                RegistryTools.RemoveRegistryValue(TransactGlobals._RegistryKey, "AdminPath");
            }
        }
    }
}
