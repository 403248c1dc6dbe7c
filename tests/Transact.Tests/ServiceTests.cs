/*
 * Runs the service against the shared database fixture. One test starts it in-process through
 * TestService and checks through the fixture's server that the four plug-ins are registered.
 * Through the admin client it checks the token on the connection data, and that a source can be
 * created, read, updated and deleted while it stays suspended without a licence. It then stops the
 * service and expects both client and server to report it down. The other test runs the service
 * executable as its own process and looks for its licence failure in the event log. DroppingWay
 * sits between an admin client and the service port, to check calls made over a connection that
 * gets dropped.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using VideoOS.Transact;
using VideoOS.Transact.AdminClientsUtil;
using VideoOS.Transact.TransactService;
using VideoOS.Transact.Util;
using VideoOS.Transact.Version;
using VideoOS.Transact.Webservice;
using Xunit;

namespace Transact.Tests
{
    /// <summary>The service (015): started behind its licence check, with the plug-ins of out/Providers.</summary>
    [Collection("Database")]
    public class ServiceTests
    {
        /// <summary>
        /// Each name appears in the expected class name twice, as the namespace and the assembly
        /// name, with the class named after it plus Provider.
        /// </summary>
        private static readonly string[] PlugIns = { "ClientTcp", "SerialPort", "TcpXml", "TroyBox" };

        private readonly DatabaseFixture _fixture;

        public ServiceTests(DatabaseFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void ServiceRegistersThePlugInsAndServesTheAdminClientUntilStopped()
        {
            // Start returns only after the service's start has run to its end on a thread of its
            // own.
            CalbeviaTransactService service = TestService.Start();
            DataModel model = new DataModel();
            try
            {
                Assert.True(_fixture.Server.Running);
                // The providers as the database holds them; the admin client is expected to list
                // the same number.
                DataTable registered = _fixture.Server.DbHandler.ExecuteFetch(_fixture.Server.DbHandler.CreateProcedureCommand("mst_sp_FetchProviders")).Tables[0];
                string[] classes = registered.Rows.Cast<DataRow>().Select(row => (string)row["ClassFullName"]).ToArray();
                foreach (string plugIn in PlugIns)
                {
                    // StartsWith, so any version or key parts of the assembly name after the comma
                    // are not compared.
                    Assert.Contains(classes, name => name.StartsWith("VideoOS.Transact.Providers." + plugIn + "." + plugIn + "Provider, VideoOS.Transact.Providers." + plugIn + ","));
                }

                Assert.True(model.Connect());
                // The connection data go only to a caller with the token.
                Assert.Equal(TransactGlobals.TransactId, model.GetConnectionData().Id);
                // A wrong token gets a typed SOAP fault instead of the connection data.
                Assert.Throws<FaultException<WSTransactFault>>(() => new TransactAdminWebService().GetConnectionData("not the token"));
                WSTransactProvider tcp = model.GetProviders().Single(provider => provider.Name == "TCP XML Transact provider");
                Assert.Equal(registered.Rows.Count, model.GetProviders().Length);
                // Single: the TCP XML provider is expected to come with exactly one configuration.
                Guid configurationId = model.GetConfigurationsForProvider(tcp.Id).Single().Id;
                NameValueCollection properties = new NameValueCollection { { "Host", "127.0.0.1" }, { "PortNumber", "4100" } };
                // 30 is the days to keep transactions, read back from the source below.
                Guid sourceId = model.CreateSource(tcp.Id, "Till 7", configurationId, 30, new List<Guid>(), properties);

                Assert.NotEqual(Guid.Empty, sourceId);
                WSTransactSource source = model.GetSource(sourceId);
                Assert.Equal("Till 7", source.Name);
                Assert.Equal(30, source.DaysToKeepTransactions);
                Assert.Equal("4100", model.GetPropertiesForSource(sourceId)["PortNumber"]);
                // Without a licence no source runs, also after an update.
                Assert.Equal(WSTransactSourceState.Suspended, model.GetSourceState(sourceId));
                // The update itself succeeds, yet the source stays suspended.
                Assert.True(model.UpdateSource(sourceId, "Till 7", configurationId, 30, new List<Guid>(), properties));
                Assert.Equal(WSTransactSourceState.Suspended, model.GetSourceState(sourceId));
                model.DeleteSource(sourceId);

                // A call after the service dropped an idle connection still answers.
                using (DroppingWay way = new DroppingWay(int.Parse(TransactGlobals.TransactSOAPServicePort)))
                {
                    DataModel proxied = new DataModel();
                    // The proxied client talks to the listener's port, not the service's, using
                    // the admin service name.
                    Assert.True(proxied.Connect("127.0.0.1", way.Port, "http", TransactGlobals.TransactSOAPAdminServiceName));
                    // The relay drops a connection at its second request, so this answer can only
                    // arrive over a connection with no earlier request; it must equal the direct
                    // client's.
                    Assert.Equal(model.GetDaysToKeepTransactions(), proxied.GetDaysToKeepTransactions());
                }
            }
            finally
            {
                // Stop also gives up the Remoting channels, so a later test can use the same
                // ports.
                TestService.Stop(service);
            }
            // With the service stopped, the client must report no connection.
            Assert.False(model.IsConnected(true));
            Assert.False(_fixture.Server.Running);
        }

        [Fact]
        public void MainRefusesToStartWithoutALicence()
        {
            // One second earlier, so an entry stamped within the same second as the start still
            // counts.
            DateTime started = DateTime.Now.AddSeconds(-1);
            // The executable runs under mono as a separate process. Only its exit within 60
            // seconds is awaited; its exit code is not checked.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(TestService.InstallFolder, "VideoOS.Transact.TransactService.exe") + "\" /debug") { UseShellExecute = false };
            using (Process process = Process.Start(start))
            {
                Assert.True(process.WaitForExit(60000));
            }
            using (EventLog log = new EventLog(VersionConstants.EventLogName))
            {
                // The start time excludes entries from earlier runs, and the message is trimmed
                // before the comparison.
                Assert.Contains(log.Entries.Cast<EventLogEntry>(), entry => entry.TimeGenerated >= started && entry.Message.Trim() == "Failed to validate license!");
            }
        }

        /// <summary>
        /// A way to the service that hands on the first request of each connection and drops a connection
        /// on which a second request comes, as the service does with one that it closed while it was idle.
        /// </summary>
        private sealed class DroppingWay : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free loopback port, which Port reports.
            /// </summary>
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly int _servicePort;

            public DroppingWay(int servicePort)
            {
                _servicePort = servicePort;
                _listener.Start();
                // The accept loop ends when Stop makes the pending accept throw. Each connection
                // is served on its own task, so one connection that waits does not hold up the
                // others.
                Task.Run(async () =>
                {
                    while (true)
                    {
                        TcpClient client = await _listener.AcceptTcpClientAsync();
                        _ = Task.Run(() => Serve(client));
                    }
                });
            }

            public string Port => ((IPEndPoint)_listener.LocalEndpoint).Port.ToString();

            private void Serve(TcpClient client)
            {
                // A new connection to the service for each client connection, so the relayed
                // request always goes out on a connection the service has just accepted.
                using (client)
                using (TcpClient service = new TcpClient("127.0.0.1", _servicePort))
                {
                    // The request without "Expect: 100-continue", so the service answers at once.
                    byte[] request = Encoding.ASCII.GetBytes(Encoding.ASCII.GetString(Read(client.GetStream())).Replace("Expect: 100-continue\r\n", ""));
                    // One request and one response are relayed on each connection.
                    service.GetStream().Write(request, 0, request.Length);
                    byte[] response = Read(service.GetStream());
                    client.GetStream().Write(response, 0, response.Length);
                    // Waits for the client's next request, or for its close, and discards it.
                    // Leaving the using blocks then closes both connections, which the client sees
                    // as a dropped connection.
                    Read(client.GetStream());
                }
            }

            /// <summary>One HTTP message: its head and the body that its Content-Length gives.</summary>
            private static byte[] Read(NetworkStream stream)
            {
                // Read byte by byte, so nothing past the one message is taken from the stream.
                List<byte> message = new List<byte>();
                int length = -1;
                // length stays -1 until the blank line that ends the head; it then becomes the
                // head's length plus Content-Length. Example: a 120-byte head with Content-Length:
                // 300 is read until the message holds 420 bytes.
                while (length < 0 || message.Count < length)
                {
                    int b = stream.ReadByte();
                    // At the end of the stream, whatever was read is returned, which may be empty
                    // or a partial message.
                    if (b < 0)
                        break;
                    message.Add((byte)b);
                    string head = Encoding.ASCII.GetString(message.ToArray());
                    if (length < 0 && head.EndsWith("\r\n\r\n"))
                    {
                        Match contentLength = Regex.Match(head, @"Content-Length: (\d+)", RegexOptions.IgnoreCase);
                        // Without a Content-Length header, the message ends with its head.
                        length = message.Count + (contentLength.Success ? int.Parse(contentLength.Groups[1].Value) : 0);
                    }
                }
                return message.ToArray();
            }

            public void Dispose()
            {
                // Stopping the listener ends the accept loop; connections already being served go
                // on.
                _listener.Stop();
            }
        }
    }
}
