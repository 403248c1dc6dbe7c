/*
 * Tests RetailCOMInterface against a Remoting server that TransactRemoting configures in a
 * separate application domain on a free loopback port. The server's data side is the shared
 * database fixture. Each test first stores a receipt through StoreReceipt, which returns the
 * source's COM id. It then opens a RemotingServer, whose constructor points the TransactGlobals
 * host, port and channel type at that server. Dispose removes those registry values and unloads
 * the domain. The theory runs the reader in another process over both tcp and http and parses the
 * XML it prints. The other tests call the interface in this process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using VideoOS.Transact;
using VideoOS.Transact.COMInterface;
using VideoOS.Transact.Reader;
using VideoOS.Transact.Util;
using Xunit;

namespace Transact.Tests
{
    /// <summary>
    /// 005: the COM reader library reads receipts through TransactRemoting from a Remoting
    /// server set up as the service sets it up, with the server's data side on the test database.
    /// </summary>
    [Collection("Database")]
    public class COMInterfaceTests
    {
        /// <summary>
        /// Lines are stored at this UTC instant and after it. Every read range derived from it is
        /// converted with ToLocalTime before it is passed to the reader.
        /// </summary>
        private static readonly DateTime Noon = new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc);

        private readonly DatabaseFixture _fixture;

        public COMInterfaceTests(DatabaseFixture fixture)
        {
            _fixture = fixture;
        }

        [Theory]
        [InlineData("tcp")]
        [InlineData("http")]
        public void AnotherProcessReadsTheStoredLinesAsXml(string channelType)
        {
            int comId = StoreReceipt("COM till " + channelType, "MILK 1.20", "TOTAL 1.20");
            // The bounds are local times one minute either side of Noon, given as tick counts from
            // a fixed epoch, which is the form ReadForSourceNative takes here. Both stored lines,
            // at Noon and one second later, fall inside the range.
            long start = (Noon.AddMinutes(-1).ToLocalTime() - new DateTime(1601, 1, 1)).Ticks;
            long end = (Noon.AddMinutes(1).ToLocalTime() - new DateTime(1601, 1, 1)).Ticks;
            using (new RemotingServer(channelType))
            {
                // A COM client's part, played by a script in Mono's C# shell.
                string library = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VideoOS.Transact.COMInterface.dll");
                // The script writes the returned XML to standard output, so the test only has to
                // capture the shell's output to get the result.
                string script = "Console.Write(new VideoOS.Transact.COMInterface.RetailCOMInterface().ReadForSourceNative(" + comId + ", " + start + ", " + end + ", 0));";
                ProcessStartInfo info = new ProcessStartInfo("csharp", "-r:\"" + library + "\" -e \"" + script + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
                string xml;
                using (Process client = Process.Start(info))
                {
                    // Reading all the output before WaitForExit keeps the child from blocking on a
                    // full pipe. The 60-second wait puts a limit on a client that hangs.
                    xml = client.StandardOutput.ReadToEnd();
                    Assert.True(client.WaitForExit(60000));
                }

                XElement transaction = Assert.Single(XElement.Parse(xml).Elements("transaction"));
                XElement[] lines = transaction.Descendants("line").ToArray();
                Assert.Equal(new[] { "MILK 1.20", "TOTAL 1.20" }, lines.Select(line => line.Value));
                // The second line was stored at Noon plus one second, and its time attribute shows
                // that UTC instant with no offset.
                Assert.Equal("2024-05-01T12:00:01", (string)lines[1].Attribute("time"));
            }
        }

        [Fact]
        public void ARangeWithoutLinesGivesNoTransactions()
        {
            int comId = StoreReceipt("COM till, no lines later", "BREAD 2.00");
            using (new RemotingServer("tcp"))
            {
                // The range from one to two hours after Noon lies past the only stored line, so
                // the root element has no children.
                string xml = new RetailCOMInterface().ReadForSource(comId, Noon.AddHours(1).ToLocalTime(), Noon.AddHours(2).ToLocalTime(), 0);

                Assert.Empty(XElement.Parse(xml).Elements());
            }
        }

        [Fact]
        public void GetSourcesListsTheSources()
        {
            int comId = StoreReceipt("COM till listed", "SOAP 3.10");
            using (new RemotingServer("tcp"))
            {
                // The server URL given to the object is the one it reads from, whatever the settings say.
                string url = TransactRemoting.MakeServerUrl();
                // No listener is on port 1, so this call would fail if the object rebuilt its URL
                // from TransactGlobals instead of using the URL it was given.
                TransactGlobals.TransactPort = "1";
                XElement sources = XElement.Parse(new RetailCOMInterface(url).GetSources());

                // The predicate picks this test's source by name, because other tests in the
                // collection leave their own sources in the shared database.
                XElement source = Assert.Single(sources.Elements("Source"), element => (string)element.Attribute("Name") == "COM till listed");
                Assert.Equal(comId.ToString(), (string)source.Attribute("ComId"));
            }
        }

        [Fact]
        public void WriteServerUrlPropertiesWritesTheIniThatIsReadBack()
        {
            string folder = Path.Combine(Path.GetTempPath(), "transact-ini-" + Guid.NewGuid().ToString("N"));
            // Pointing IniFolder at a new temporary folder keeps the written ini file apart from
            // any other. The finally block removes the setting and deletes the folder.
            RegistryTools.WriteRegistryValue(TransactGlobals._RegistryKey, "IniFolder", folder);
            try
            {
                Assert.True(new RetailCOMInterface().WriteServerUrlProperties("127.0.0.1", "9123"));

                Assert.True(File.Exists(Path.Combine(folder, TransactRemoting.INI_FILENAME)));
                Assert.Equal("127.0.0.1", IniFileRemoting.Host);
                Assert.Equal("9123", IniFileRemoting.PortNumber);
                // The expected URL shows how host and port are combined: the tcp scheme, then
                // host:port, then the TransactService/RetailserverCreator path.
                Assert.Equal("tcp://127.0.0.1:9123/TransactService/RetailserverCreator", IniFileRemoting.ServerUrl);
            }
            finally
            {
                RegistryTools.RemoveRegistryValue(TransactGlobals._RegistryKey, "IniFolder");
                Directory.Delete(folder, true);
            }
        }

        /// <summary>Stores one receipt (its lines a second apart from noon UTC) for a new source; returns the source's COM id.</summary>
        private int StoreReceipt(string sourceName, params string[] texts)
        {
            IInternalTransactServer server = _fixture.Server;
            Guid sourceId = server.InsertSource(_fixture.Provider.Id, sourceName, Guid.Empty, 30, new List<Guid>(), new Properties());
            int transactionId = server.InsertTransaction(sourceId);
            for (int i = 0; i < texts.Length; i++)
            {
                server.InsertTransactionLineUTC(sourceId, transactionId, i + 1, Noon.AddSeconds(i), TransactReaderLineType.Sale, texts[i]);
            }
            // The COM id is read from the server's source list, because the COM interface
            // addresses sources by this id and not by the Guid.
            return _fixture.Server.Sources.GetById(sourceId).ComId;
        }

        /// <summary>
        /// A Remoting server configured by TransactRemoting on a free port, in an application domain of
        /// its own (Remoting's channels and objects belong to a domain, and the service tests configure
        /// one in the main domain); the client settings point at it until disposed.
        /// </summary>
        private sealed class RemotingServer : IDisposable
        {
            private readonly AppDomain _domain;

            public RemotingServer(string channelType)
            {
                // The new domain copies this domain's setup so it can load the same assemblies.
                // Values cross between the domains only through SetData and GetData.
                _domain = AppDomain.CreateDomain("Remoting server " + channelType, null, AppDomain.CurrentDomain.SetupInformation);
                _domain.SetData("channelType", channelType);
                // DoCallBack runs Configure inside the new domain. Configure is static, so no
                // object has to be marshalled across.
                _domain.DoCallBack(Configure);
                Assert.True((bool)_domain.GetData("configured"));
                TransactGlobals.TransactHost = "127.0.0.1";
                TransactGlobals.TransactPort = _domain.GetData("port").ToString();
                TransactGlobals.TransactChannelType = channelType;
            }

            private static void Configure()
            {
                AppDomain domain = AppDomain.CurrentDomain;
                // A listener bound to port 0 gets a free port from the system. The port is
                // released at once so that the Remoting channel can take it.
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                domain.SetData("port", port);
                // configured is true only when the channel was set up and that domain's server
                // singleton exists. The constructor asserts this flag before it points the client
                // settings at the port.
                domain.SetData("configured", TransactRemoting.ConfigureRemotingServer(port, (string)domain.GetData("channelType")) && TransactServer.GetInstance() != null);
            }

            public void Dispose()
            {
                // Removing these three Remoting registry values before the domain is unloaded
                // undoes the client settings the constructor made.
                foreach (string name in new[] { "Transact.Remoting.Host", "Transact.Remoting.PortNumber", "Transact.Remoting.ChannelType" })
                {
                    RegistryTools.RemoveRegistryValue(TransactGlobals._RegistryKey, name);
                }
                AppDomain.Unload(_domain);
            }
        }
    }
}
