/*
 * Drives the running service end to end. Each test adds a source to one input plug-in, feeds it
 * receipt bytes from a local TCP listener, a pseudo-terminal or direct input, and reads the result
 * back through the read web service. The class fixture RunningService starts the service once in
 * an application domain of its own and offers Call, which runs a static method of this class
 * there. AddServiceSource and RunOutCleanupTimer go through Call so that their sources and timers
 * belong to that domain's server. LinesAfter polls and Receipts queries the web service with the
 * token made in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using VideoOS.Transact;
using VideoOS.Transact.AdminClientsUtil;
using VideoOS.Transact.Reader;
using VideoOS.Transact.StreamInput;
using VideoOS.Transact.TransactService;
using VideoOS.Transact.Util;
using VideoOS.Transact.Webservice;
using Xunit;

namespace Transact.Tests
{
    /// <summary>
    /// Receipt bytes from a register (a peer on this machine) come in through each input
    /// plug-in of the running service, are stored as transactions and lines, and come back from
    /// the read web service; then the rules of the stream input that the store keeps.
    /// </summary>
    [Collection("Database")]
    public class ReceiptTests : IClassFixture<ReceiptTests.RunningService>
    {
        /// <summary>
        /// Set when the class is first used, a minute back, so lines that the service stores during
        /// any test of the run come after it.
        /// </summary>
        private static readonly DateTime Started = DateTime.UtcNow.AddMinutes(-1);

        private readonly DatabaseFixture _fixture;
        private readonly IInternalTransactServer _server;
        private readonly RunningService _service;
        private readonly ITransactWebService _web;
        private readonly string _token;

        public ReceiptTests(DatabaseFixture fixture, RunningService service)
        {
            _fixture = fixture;
            _server = fixture.Server;
            _service = service;
            _web = service.Web;
            // The product's token, as the admin client makes it.
            using (MD5 md5 = MD5.Create())
            {
                // The token depends only on TransactId, so one value serves every web service call
                // of the class.
                _token = Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(TransactGlobals.TransactId.ToString())));
            }
        }

        [Fact]
        public void ClientTcpLinesAreStoredAsReceiptsByWildcardMasksAndReadBack()
        {
            // The listening end is opened first so that its port can go into the new source's
            // properties; the plug-in's receiver then connects to it.
            TcpListener register = Register(out string port);
            // A line matching "RECEIPT #*" opens a transaction and one matching "*TOTAL*"
            // completes it; "noise" comes after TOTAL and before the next RECEIPT, so it belongs
            // to no transaction.
            Guid id = AddServiceSource("ClientTcp", "Register 1", "Wildcards", "RECEIPT #*", "*TOTAL*", "Host", "127.0.0.1", "PortNumber", port);

            // A line cut between two reads; ESC @ becomes "#"; a line outside a receipt is left out.
            Send(register, "RECEIPT 1\r\nMILK\x1b@1.0", "0\r\nTOTAL 1.00\r\nnoise\r\nRECEIPT 2\r\nBREAD\r\n");

            List<WSTransactLine> lines = LinesAfter(id, Started, 5);
            Assert.Equal(new[] { "RECEIPT 1", "MILK#1.00", "TOTAL 1.00", "RECEIPT 2", "BREAD" }, lines.Select(line => line.Text));
            // No stop line came after RECEIPT 2 before the register hung up, so its transaction is
            // still open.
            Assert.Equal(new[] { "completed: RECEIPT 1|MILK#1.00|TOTAL 1.00", "open: RECEIPT 2|BREAD" }, Receipts(id));
            // GetLiveLines with a count of 2 gives the two newest lines, RECEIPT 2 and BREAD,
            // compared by id with the last two stored lines.
            Assert.Equal(lines.Skip(3).Select(line => line.LineId), _web.GetLiveLines(_token, id, 2).Select(line => line.LineId));
            Assert.Contains(_web.GetSources(_token), source => source.Id == id && source.Name == "Register 1");
            Assert.Equal(WSTransactSourceState.Running, _web.GetSourceState(_token, id));
        }

        [Fact]
        public void TroyBoxLinesAreStoredByRegularExpressionMasksAndReadBackAroundATimeAndALine()
        {
            TcpListener register = Register(out string port);
            // The start mask must match a whole line; the stop mask only has to match at its
            // start.
            Guid id = AddServiceSource("TroyBox", "Register 2", "RegularExpression", @"^RECEIPT \d+$", "^TOTAL", "Host", "127.0.0.1", "PortNumber", port);

            Send(register, "RECEIPT 7\r\nSOAP 3.10\r\nTOTAL 3.10\r\n");

            List<WSTransactLine> lines = LinesAfter(id, Started, 3);
            Assert.Equal(new[] { "completed: RECEIPT 7|SOAP 3.10|TOTAL 3.10" }, Receipts(id));
            // Reading before the TOTAL line's id leaves that line out and gives the earlier two in
            // ascending order; 5 is only an upper limit.
            Assert.Equal(new[] { "RECEIPT 7", "SOAP 3.10" }, _web.GetLinesBeforeID(_token, id, lines[2].LineId, 5).Select(line => line.Text));
            Assert.Equal(new[] { "TOTAL 3.10" }, _web.GetLinesAfterID(_token, id, lines[1].LineId, 5).Select(line => line.Text));
            // A time a minute ahead with a count of 1 gives just the newest line.
            Assert.Equal("TOTAL 3.10", _web.GetLinesBeforeTime(_token, id, DateTime.UtcNow.AddMinutes(1), 1).Single().Text);
        }

        [Fact]
        public void TcpXmlDocumentsAreStoredOneLineEachAndOneFailingTheSchemaIsLeftOut()
        {
            TcpListener register = Register(out string port);
            // The XML plug-in gets no masks: each document is stored as a transaction of one line.
            Guid id = AddServiceSource("TcpXml", "Register 3", "", "", "", "Host", "127.0.0.1", "PortNumber", port);
            string first = "<Transaction><Timestamp>2024-05-01T10:00:00</Timestamp><Line>MILK</Line></Transaction>";
            string notADateTime = "<Transaction><Timestamp>2024-05-01 10:00:01</Timestamp></Transaction>";
            string second = "<Transaction><Timestamp>2024-05-01T10:00:02</Timestamp><Line>BREAD</Line></Transaction>";

            // The cut at 30 splits the middle document across the two sends; its Timestamp has a
            // space instead of "T", so it fails the schema, while the documents around it are
            // still stored.
            Send(register, first + notADateTime.Substring(0, 30), notADateTime.Substring(30) + second);

            // The lines are read from a time before the documents' own Timestamps, which the
            // stored lines carry instead of their arrival time.
            Assert.Equal(new[] { first, second }, LinesAfter(id, new DateTime(2024, 4, 30), 2).Select(line => line.Text));
            Assert.Equal(new[] { "completed: " + first, "completed: " + second }, Receipts(id));
        }

        [Fact]
        public void SerialBytesThroughAPseudoTerminalAreStoredAsReceiptsByEventMasks()
        {
            // Holds the two links socat makes: the test writes to one as the register, the service
            // opens the other as its port.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "transact-serial-" + Guid.NewGuid().ToString("N"))).FullName;
            string register = Path.Combine(folder, "register"), port = Path.Combine(folder, "port");
            using (Process socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + register + " pty,raw,echo=0,link=" + port) { UseShellExecute = false }))
            {
                try
                {
                    // socat makes the links after it starts, so the test waits up to 50 tries of
                    // 100 ms for the port's link; if it never appears, the test fails further on.
                    for (int tries = 0; tries < 50 && !File.Exists(port); tries++)
                        Thread.Sleep(100);
                    // Environment variables are process-wide, so the service's domain sees this
                    // one; it is set before the source is added because adding a source starts it.
                    Environment.SetEnvironmentVariable("SERIALPORT_COM7", port);
                    Guid id = AddServiceSource("SerialPort", "Register 4", "Events", "RECEIPT", "TOTAL", "SerialPort", "7", "Baudrate", "9600", "DataBits", "8");
                    // Bytes in the first 300 ms of an opened port are dropped.
                    Thread.Sleep(500);

                    // The lowercase "receipt" and the mixed-case "Total" still open and complete
                    // the transaction, so the Simple event search ignores case.
                    byte[] bytes = Encoding.ASCII.GetBytes("receipt 3\r\nTEA 0.90\r\nTotal 0.90\r\n");
                    // Bytes written to the register's end come out of the port's end that the
                    // service reads.
                    using (FileStream stream = new FileStream(register, FileMode.Open, FileAccess.Write))
                    {
                        stream.Write(bytes, 0, bytes.Length);
                    }

                    // Only the wait matters here; the transaction is checked through Receipts.
                    LinesAfter(id, Started, 3);
                    Assert.Equal(new[] { "completed: receipt 3|TEA 0.90|Total 0.90" }, Receipts(id));
                }
                finally
                {
                    // Runs even when an assertion fails, so neither socat nor the links outlive
                    // the test.
                    socat.Kill();
                    Directory.Delete(folder, true);
                }
            }
        }

        [Fact]
        public void ACaptureOfTheAdminWebServiceRecordsTheBytesSentWhileTheSourceIsSuspended()
        {
            TcpListener register = Register(out string port);
            Guid id = AddServiceSource("ClientTcp", "Register 5", "Wildcards", "", "", "Host", "127.0.0.1", "PortNumber", port);
            // The admin web service's client; Connect must succeed before the provider lookup and
            // capture calls.
            DataModel admin = new DataModel();
            Assert.True(admin.Connect());
            Guid providerId = admin.GetProviderForSource(id).Id;

            // While the capture runs, the source is suspended: its bytes are recorded raw and not
            // parsed, so no transaction is stored.
            Assert.True(admin.StartCapture(providerId, id));
            Assert.Equal(WSTransactSourceState.Suspended, _web.GetSourceState(_token, id));
            Send(register, "RECEIPT 5\r\n", "\x1b@TOTAL 5.00\r\n");
            // 25 is the byte count of both parts: 11 for "RECEIPT 5\r\n" and 14 for "\x1b@TOTAL
            // 5.00\r\n".
            for (int tries = 0; tries < 50 && admin.GetCaptureCount(providerId) < 25; tries++)
                Thread.Sleep(100);

            // The captured bytes keep CR LF and ESC @ as sent, with no escape filter applied.
            Assert.Equal("RECEIPT 5\r\n\x1b@TOTAL 5.00\r\n", Encoding.ASCII.GetString(admin.StopCapture(providerId)));
            Assert.Empty(Receipts(id));
        }

        [Fact]
        public void TheCleanupTimerRemovesTransactionsOlderThanTheSourceKeepsThem()
        {
            // A source of the test's own domain; only the database is shared with the service,
            // whose cleanup timer does the removing.
            Guid id = AddSource("Test", "Register 7", "Wildcards", "", "");
            foreach (string text in new[] { "OLD 1.00", "NEW 2.00" })
            {
                int transactionId = _server.InsertTransaction(id);
                _server.InsertTransactionLineUTC(id, transactionId, 1, DateTime.UtcNow, TransactReaderLineType.Receipt, text);
                // Each transaction is set back after its line is stored: one by 31 days and one by
                // 29, either side of the 30 that AddSource passes for every source.
                SqlCommand backdate = _fixture.Server.DbHandler.CreateTextCommand("UPDATE dbo.transactions SET starttime = starttime - make_interval(days => @days) WHERE id = @id");
                backdate.Parameters.AddWithValue("@days", text.StartsWith("OLD") ? 31 : 29);
                backdate.Parameters.AddWithValue("@id", transactionId);
                _fixture.Server.DbHandler.ExecuteNonQuery(backdate);
            }

            // The running server's timer (first due a minute after the start) is run out at once.
            _service.Call(nameof(RunOutCleanupTimer));
            // Polls until only one transaction is left, at most 50 tries of 100 ms.
            for (int tries = 0; tries < 50 && Receipts(id).Length > 1; tries++)
                Thread.Sleep(100);

            // NEW 2.00 got no stop line, so it is kept and still open.
            Assert.Equal(new[] { "open: NEW 2.00" }, Receipts(id));
        }

        [Fact]
        public void AnOpenTransactionIsCompletedWhenNoLineCameForItsIdleTime()
        {
            // The rule at the class level: the store's timer, due 120 s after the last line, is run out at once.
            ITransactSource source = _server.Sources.GetById(AddSource("Test", "Register 6", "Wildcards", "", ""));
            // The lane has no input of its own; the handler below is fed bytes directly.
            Lane lane = new Lane(_fixture.Provider);
            lane.Sources.Add(source);
            StreamInputDataHandler handler = new StreamInputDataHandler(lane);

            handler.HandleInput(Encoding.ASCII.GetBytes("COFFEE 2.00\r\n"));
            Assert.Equal(new[] { "open: COFFEE 2.00" }, Receipts(source.Id));
            // Both the handler's store and the store's idle timer are private, so they are reached
            // by reflection.
            object store = typeof(StreamInputDataHandler).GetField("_dbStore", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(handler);
            Timer idle = (Timer)store.GetType().GetField("_longTransactionTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(store);
            // A due time of 0 fires the callback once now; Infinite keeps it from repeating.
            idle.Change(0, Timeout.Infinite);
            for (int tries = 0; tries < 50 && Receipts(source.Id)[0].StartsWith("open"); tries++)
                Thread.Sleep(100);
            // Sent only after the first transaction is completed, so this line starts a new open
            // transaction instead of joining it.
            handler.HandleInput(Encoding.ASCII.GetBytes("CAKE 3.00\r\n"));

            Assert.Equal(new[] { "completed: COFFEE 2.00", "open: CAKE 3.00" }, Receipts(source.Id));
        }

        /// <summary>
        /// A source of the plug-in with a configuration of its own (CR LF ends a line, ESC @ becomes "#"; in
        /// events mode the masks are the search strings of new events), added to its plug-in in this domain's
        /// server and so started, as the server does after its source-count check.
        /// </summary>
        private static Guid AddSource(string plugIn, string name, string searchMethod, string startMask, string stopMask, params string[] properties)
        {
            TransactServer server = TransactServer.GetInstance();
            // The provider is found by its class name, the plug-in's name plus "Provider"; Single
            // throws if none or more than one match.
            ITransactProvider provider = server.Providers.Cast<ITransactProvider>().Single(p => p.GetType().Name == plugIn + "Provider");
            if (searchMethod == "Events")
            {
                // In events mode each mask is inserted as a Simple event whose name, text and
                // search string are all the mask, and the new event's id takes the mask's place.
                startMask = ((IInternalTransactServer)server).InsertEvent(startMask, startMask, SearchTypes.Simple, startMask, false).ToString();
                stopMask = ((IInternalTransactServer)server).InsertEvent(stopMask, stopMask, SearchTypes.Simple, stopMask, false).ToString();
            }
            Guid configurationId = ((IInternalTransactServer)server).InsertConfiguration(provider.Id, name + " receipts", Props(
                StreamInputConstants.ESCAPEFILTER_KEY, "0D,0A;;1!1B,40;23;0", StreamInputConstants.ENCODING_KEY, "20127",
                StreamInputConstants.SEARCHMETHOD_KEY, searchMethod, StreamInputConstants.STARTMASK_KEY, startMask, StreamInputConstants.STOPMASK_KEY, stopMask));
            // The source property pairs come from the caller; the source uses the configuration
            // inserted just above.
            return ((IInternalTransactServer)server).InsertSource(provider.Id, name, configurationId, 30, new List<Guid>(), Props(properties));
        }

        /// <summary>The same in the running service.</summary>
        private Guid AddServiceSource(string plugIn, string name, string searchMethod, string startMask, string stopMask, params string[] properties)
        {
            return (Guid)_service.Call(nameof(AddSource), plugIn, name, searchMethod, startMask, stopMask, properties);
        }

        /// <summary>Runs out this domain's cleanup timer (first due a minute after the start) at once.</summary>
        private static void RunOutCleanupTimer()
        {
            // The cleanup timer is a private field of the server instance in whichever domain this
            // runs, which is why the test calls it through the service.
            Timer cleanup = (Timer)typeof(TransactServer).GetField("_OldTransactionsTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(TransactServer.GetInstance());
            cleanup.Change(0, Timeout.Infinite);
        }

        private static IProperties Props(params string[] keysAndValues)
        {
            Properties properties = new Properties();
            // Reads key and value pairs; an odd number of strings makes the last key's value read
            // past the array's end and throw.
            for (int i = 0; i < keysAndValues.Length; i += 2)
                properties[keysAndValues[i]] = keysAndValues[i + 1];
            return properties;
        }

        /// <summary>The register's end on a free port, to which the receivers of the TCP plug-ins connect.</summary>
        private static TcpListener Register(out string port)
        {
            // Port 0 lets the system pick a free port, which LocalEndpoint then shows.
            TcpListener register = new TcpListener(IPAddress.Loopback, 0);
            register.Start();
            port = ((IPEndPoint)register.LocalEndpoint).Port.ToString();
            return register;
        }

        /// <summary>Waits for the receiver (it connects within 10 s), sends the parts a moment apart, and hangs up.</summary>
        private static void Send(TcpListener register, params string[] parts)
        {
            Task<TcpClient> accept = register.AcceptTcpClientAsync();
            // Waits up to 30 s for the receiver, leaving margin over its 10 s connect time.
            Assert.True(accept.Wait(30000), "The receiver did not connect");
            using (TcpClient client = accept.Result)
            {
                foreach (string part in parts)
                {
                    byte[] bytes = Encoding.ASCII.GetBytes(part);
                    client.GetStream().Write(bytes, 0, bytes.Length);
                    // The pause keeps each part in a read of its own, so a line cut between parts
                    // has to be joined by the receiver.
                    Thread.Sleep(300);
                }
            }
            // Closing the listener means the receiver cannot connect to it again.
            register.Stop();
        }

        /// <summary>The source's lines from a time on, by the read web service, once at least count are stored.</summary>
        private List<WSTransactLine> LinesAfter(Guid sourceId, DateTime time, int count)
        {
            // Asks for at most 100 lines and then polls up to 50 times, 100 ms apart; whatever is
            // there at the end is returned and the caller's asserts decide.
            List<WSTransactLine> lines = _web.GetLinesAfterTime(_token, sourceId, time, 100);
            for (int tries = 0; tries < 50 && lines.Count < count; tries++)
            {
                Thread.Sleep(100);
                lines = _web.GetLinesAfterTime(_token, sourceId, time, 100);
            }
            return lines;
        }

        /// <summary>The source's transactions in the database, read by the read web service's GetData: "completed: line|line".</summary>
        private string[] Receipts(Guid sourceId)
        {
            string xml = _web.GetData(_token, "SELECT t.id, t.completed, l.receipttext FROM dbo.transactions t JOIN dbo.transaction_lines l ON l.transactionid = t.id WHERE t.sourceid = '" + sourceId + "' ORDER BY l.id", 100);
            // The rows are ordered by line id, so each transaction's lines keep their order and
            // the transactions come in the order of their first line.
            return XElement.Parse(xml).Elements().GroupBy(row => (string)row.Element("id"))
                .Select(rows => ((bool)rows.First().Element("completed") ? "completed: " : "open: ") + string.Join("|", rows.Select(row => (string)row.Element("receipttext"))))
                .ToArray();
        }

        /// <summary>A stream input listener of its own, whose data the test hands in.</summary>
        private class Lane : StreamInputListener
        {
            public Lane(ITransactProvider provider) : base(provider)
            {
            }
        }

        /// <summary>
        /// The service started behind its licence check as ServiceTests starts it, in the install folder (its
        /// working folder, as SvcMain sets it), in an application domain of its own with its Remoting on a free
        /// port (a server started before in this process keeps its domain's Remoting); stopped after the class.
        /// </summary>
        public sealed class RunningService : IDisposable
        {
            /// <summary>
            /// Uses this domain's setup information, so the service's domain loads the same
            /// assemblies from the same folder.
            /// </summary>
            private readonly AppDomain _domain = AppDomain.CreateDomain("Receipt service", null, AppDomain.CurrentDomain.SetupInformation);
            /// <summary>
            /// The test's working folder, put back in Dispose after the service's install folder
            /// was used.
            /// </summary>
            private readonly string _folder = Environment.CurrentDirectory;

            public RunningService()
            {
                Environment.CurrentDirectory = TestService.InstallFolder;
                // Opening a listener on port 0 and closing it at once gives a port that is free
                // for the Remoting to take.
                TcpListener free = Register(out string port);
                free.Stop();
                TransactGlobals.TransactPort = port;
                try
                {
                    Call(nameof(Start));
                }
                finally
                {
                    // Runs whether Start succeeds or throws.
                    RegistryTools.RemoveRegistryValue(TransactGlobals._RegistryKey, "Transact.Remoting.PortNumber");
                }
                // The web service client is made after Start, from the host, port and name in
                // TransactGlobals.
                Web = new ChannelFactory<ITransactWebService>(new BasicHttpBinding(), "http://" + TransactGlobals.TransactSOAPServiceHost + ":"
                    + TransactGlobals.TransactSOAPServicePort + "/" + TransactGlobals.TransactSOAPServiceName).CreateChannel();
            }

            public ITransactWebService Web { get; }

            /// <summary>Calls a static method of ReceiptTests in the service's domain.</summary>
            public object Call(string method, params object[] arguments)
            {
                // Method name and arguments travel through the domain's data; CallHere runs in the
                // service's domain and leaves the return value under "result". Arguments and
                // results cross the domain boundary, so they must be serializable or marshal by
                // reference.
                _domain.SetData("call", new object[] { method, arguments });
                _domain.DoCallBack(CallHere);
                return _domain.GetData("result");
            }

            public void Dispose()
            {
                // The service is stopped inside its domain before the domain is unloaded.
                Call(nameof(Stop));
                AppDomain.Unload(_domain);
                Environment.CurrentDirectory = _folder;
            }

            private static void CallHere()
            {
                object[] call = (object[])AppDomain.CurrentDomain.GetData("call");
                // Only non-public static methods are found, looked up first on ReceiptTests and
                // then on RunningService, which is how Start and Stop are reached.
                MethodInfo method = typeof(ReceiptTests).GetMethod((string)call[0], BindingFlags.NonPublic | BindingFlags.Static) ?? typeof(RunningService).GetMethod((string)call[0], BindingFlags.NonPublic | BindingFlags.Static);
                AppDomain.CurrentDomain.SetData("result", method.Invoke(null, (object[])call[1]));
            }

            private static void Start()
            {
                // Kept in the domain's data so that Stop, called later in the same domain, can
                // find the service object.
                AppDomain.CurrentDomain.SetData("service", TestService.Start());
            }

            private static void Stop()
            {
                TestService.Stop((CalbeviaTransactService)AppDomain.CurrentDomain.GetData("service"));
            }
        }
    }
}
