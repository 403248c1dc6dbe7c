using System;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Threading;
using VideoOS.Transact.TransactService;
using VideoOS.Transact.Util;

namespace Transact.Tests
{
    /// <summary>
    /// The service (015) as the tests run it: started behind its licence check, with the plug-ins of the
    /// install folder out/ (which the tests, in tests/Transact.Tests/bin, point the server at).
    /// </summary>
    internal static class TestService
    {
        public static readonly string InstallFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "out"));

        public static CalbeviaTransactService Start()
        {
            CalbeviaTransactService service = new CalbeviaTransactService();
            TransactGlobals.AdminPathFull = InstallFolder;
            try
            {
                // On a thread of its own, as the service's main thread: Mono's ServiceHost.Open leaves a
                // transaction scope on the thread that opens it, which SqlClient would then try to enlist in.
                Thread main = new Thread(service.Start);
                main.Start();
                main.Join();
            }
            finally
            {
                RegistryTools.RemoveRegistryValue(TransactGlobals._RegistryKey, "AdminPath");
            }
            return service;
        }

        /// <summary>Stops the service and gives up its domain's Remoting channel, which would otherwise keep its port.</summary>
        public static void Stop(CalbeviaTransactService service)
        {
            service.Stop();
            foreach (IChannelReceiver channel in ChannelServices.RegisteredChannels.OfType<IChannelReceiver>())
            {
                channel.StopListening(null);
                ChannelServices.UnregisterChannel(channel);
            }
        }
    }
}
