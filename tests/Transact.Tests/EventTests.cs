/*
 * Runs events end to end. Each test creates events, groups and a source through DataModel, stores
 * lines for the source in the service, and reads what reaches a TCP listener and a UDP socket on
 * loopback. The service runs once per class in its own application domain. Lines are stored
 * through a MarshalByRefObject proxy, and administration goes through DataModel. The timed
 * receives return null when nothing arrives, which lets the tests assert that a line sent nothing.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using VideoOS.Transact;
using VideoOS.Transact.AdminClientsUtil;
using VideoOS.Transact.Reader;
using VideoOS.Transact.TransactService;
using VideoOS.Transact.Util;
using VideoOS.Transact.Webservice;
using Xunit;

namespace Transact.Tests
{
    /// <summary>
    /// Events: defined through the admin web service of the running service, raised by the lines
    /// stored for a source, and sent to a TCP and a UDP listener on this machine.
    /// </summary>
    [Collection("Database")]
    public class EventTests : IClassFixture<EventTests.RunningService>, IDisposable
    {
        private readonly RunningService _service;
        private readonly DataModel _model;
        private readonly Guid _providerId;
        /// <summary>
        /// Port 0 lets the system pick a free port; xUnit builds a new instance for every test, so
        /// each test opens its own pair.
        /// </summary>
        private readonly TcpListener _tcp = new TcpListener(IPAddress.Loopback, 0);
        private readonly UdpClient _udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));

        /// <summary>
        /// The database fixture comes from the Database collection and supplies the provider for
        /// new sources. The listener starts here so TcpPort is known before any group is created.
        /// </summary>
        public EventTests(DatabaseFixture fixture, RunningService service)
        {
            _service = service;
            _model = service.Model;
            _providerId = fixture.Provider.Id;
            _tcp.Start();
        }

        public void Dispose()
        {
            _tcp.Stop();
            _udp.Close();
        }

        private int TcpPort { get { return ((IPEndPoint)_tcp.LocalEndpoint).Port; } }

        private int UdpPort { get { return ((IPEndPoint)_udp.Client.LocalEndPoint).Port; } }

        [Fact]
        public void LineThatMatchesSendsTheGroupsMessageOverTcpAndUdpAndOtherLinesSendNothing()
        {
            Guid voidId = NewEvent("Void", "VOID", "VOID ALARM");
            Guid byTcp = NewGroup("Voids by TCP", CommTypes.TCP, "", "", voidId);
            Guid byUdp = NewGroup("Voids by UDP", CommTypes.UDP, "", "", voidId);
            Guid sourceId = NewSource("Till with alarms", byTcp, byUdp);
            // Checks that the links made through the admin service read back from both sides
            // before any line is sent.
            Assert.Equal(new[] { byTcp, byUdp }.OrderBy(id => id), _model.GetEventGroupIdsForSource(sourceId).OrderBy(id => id));
            Assert.Equal(sourceId, Assert.Single(_model.GetSourcesForGroup(byUdp)).Id);
            Assert.Equal(2, _model.GetGroupsForEvent(voidId).Length);
            Assert.Equal("VOID ALARM", Assert.Single(_model.GetEventsForGroup(byTcp)).EventString);

            // TOTAL 10.00 does not contain VOID and sends nothing; item voided matches ignoring
            // case, so each group sends the event's message.
            _service.Line(sourceId, "TOTAL 10.00");
            _service.Line(sourceId, "item voided");
            Assert.Equal("VOID ALARM", ReceiveTcp(5000));
            Assert.Equal("VOID ALARM", ReceiveUdp(5000));
            // A second TCP connection within half a second would mean a duplicate send or a send
            // for the non-matching line.
            Assert.Null(ReceiveTcp(500));

            // Once the TCP group is deleted, a matching line reaches only the UDP listener.
            Assert.True(_model.DeleteEventGroup(byTcp));
            _service.Line(sourceId, "VOID");
            Assert.Equal("VOID ALARM", ReceiveUdp(5000));
            Assert.Null(ReceiveTcp(500));
        }

        [Fact]
        public void GroupWithAndNotIsSentOnlyWhenTheFirstGroupAloneMatches()
        {
            Guid voidId = NewEvent("Void", "VOID", "VOID"), refundId = NewEvent("Refund", "REFUND", "REFUND");
            Guid voids = NewGroup("Voids", CommTypes.UDP, "", "", voidId), refunds = NewGroup("Refunds", CommTypes.UDP, "", "", refundId);
            // This group has no events of its own; it sends VOID ALONE when its expression holds
            // over the groups that the same line triggers.
            Guid alone = NewGroup("Void alone", CommTypes.UDP, "\"Voids\" AND NOT Refunds", "VOID ALONE");
            Guid sourceId = NewSource("Till with combined alarms", voids, refunds, alone);

            _service.Line(sourceId, "VOID 2.00");
            // Datagrams may arrive in either order, so both messages are sorted before comparing.
            Assert.Equal(new[] { "VOID", "VOID ALONE" }, new[] { ReceiveUdp(5000), ReceiveUdp(5000) }.OrderBy(m => m));
            // With REFUND also in the line, Refunds triggers and the NOT fails, so only the two
            // plain messages arrive.
            _service.Line(sourceId, "VOID REFUND 2.00");
            Assert.Equal(new[] { "REFUND", "VOID" }, new[] { ReceiveUdp(5000), ReceiveUdp(5000) }.OrderBy(m => m));
            Assert.Null(ReceiveUdp(500));
        }

        [Fact]
        public void SendGenericEventSendsTheEventsMessageAtOnce()
        {
            Guid drawerId = NewEvent("Drawer", "DRAWER", "DRAWER OPEN");

            // SendGenericEvent sends straight to the given address without a source or group; an
            // unknown event id returns false and nothing arrives.
            Assert.True(_model.SendGenericEvent(drawerId, "127.0.0.1", TcpPort, "TCP"));
            Assert.Equal("DRAWER OPEN", ReceiveTcp(5000));
            Assert.False(_model.SendGenericEvent(Guid.NewGuid(), "127.0.0.1", UdpPort, "UDP"));
            Assert.Null(ReceiveUdp(500));
        }

        [Fact]
        public void DeletedEventStopsMatchingAndAChangedEventMatchesItsNewSearch()
        {
            Guid voidId = NewEvent("Void to delete", "VOID", "VOID"), refundId = NewEvent("Refund to change", "REFUND", "REFUND");
            Guid group = NewGroup("Changing alarms", CommTypes.UDP, "", "", voidId, refundId);
            Guid sourceId = NewSource("Till with changing alarms", group);

            // Deleting the event also removes it from its group, so ITEM VOIDED later sends
            // nothing.
            Assert.True(_model.DeleteEvent(voidId));
            Assert.Null(_model.GetEvent(voidId));
            Assert.Equal(refundId, Assert.Single(_model.GetEventsForGroup(group)).Id);
            _service.Line(sourceId, "ITEM VOIDED");
            // The update changes search and message to RETURN. REFUND 2.00 then misses, and return
            // 2.00 matches ignoring case, giving exactly one RETURN datagram.
            Assert.True(_model.UpdateEvent(new WSTransactEvent(refundId, "Refund to change", "RETURN", "Simple", "RETURN", false)));
            _service.Line(sourceId, "REFUND 2.00");
            _service.Line(sourceId, "return 2.00");
            Assert.Equal("RETURN", ReceiveUdp(5000));
            Assert.Null(ReceiveUdp(500));
        }

        private Guid NewEvent(string name, string search, string message)
        {
            // Guid.Empty asks the service to assign the id, and an empty id back counts as
            // failure; every event here is Simple and case-insensitive.
            Guid id = _model.CreateEvent(new WSTransactEvent(Guid.Empty, name, search, "Simple", message, false));
            Assert.NotEqual(Guid.Empty, id);
            return id;
        }

        /// <summary>A group that sends to this test's TCP or UDP listener.</summary>
        private Guid NewGroup(string name, CommTypes protocol, string combination, string combinationMessage, params Guid[] eventIds)
        {
            // The port follows the protocol, so TCP groups reach _tcp and UDP groups reach _udp; a
            // plain group passes an empty combination and message.
            WSTransactEventGroup group = new WSTransactEventGroup(Guid.Empty, name, "127.0.0.1", protocol == CommTypes.TCP ? TcpPort : UdpPort, protocol.ToString(), combination, combinationMessage);
            // The event ids are turned into full events through GetEvent, as CreateEventGroup
            // takes events.
            Guid id = _model.CreateEventGroup(group, eventIds.Select(_model.GetEvent).ToArray());
            Assert.NotEqual(Guid.Empty, id);
            return id;
        }

        private Guid NewSource(string name, params Guid[] groupIds)
        {
            // Created under the fixture's provider with no configuration id and empty properties,
            // linked to the groups given.
            Guid id = _model.CreateSource(_providerId, name, Guid.Empty, 7, groupIds.ToList(), new NameValueCollection());
            Assert.NotEqual(Guid.Empty, id);
            return id;
        }

        private string ReceiveTcp(int timeout)
        {
            // Polls Pending every 10 ms until a connection waits or the deadline passes, so
            // AcceptTcpClient never blocks beyond the timeout.
            for (DateTime end = DateTime.Now.AddMilliseconds(timeout); !_tcp.Pending(); Thread.Sleep(10))
            {
                if (DateTime.Now > end)
                    return null;
            }
            // Each message is one connection; ReadToEnd returns once the sender closes it, and the
            // bytes are decoded as ASCII.
            using (TcpClient client = _tcp.AcceptTcpClient())
            using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII))
            {
                return reader.ReadToEnd();
            }
        }

        private string ReceiveUdp(int timeout)
        {
            // Each call reads one datagram; when the timeout passes, Receive throws
            // SocketException, which becomes null.
            _udp.Client.ReceiveTimeout = timeout;
            try
            {
                IPEndPoint from = null;
                return Encoding.ASCII.GetString(_udp.Receive(ref from));
            }
            catch (SocketException)
            {
                return null;
            }
        }

        /// <summary>
        /// The service started behind its licence check as ServiceTests starts it, but in an application domain
        /// of its own: a server once stopped does not start again in its domain, and ServiceTests starts and
        /// stops the main domain's. The admin client connects to it over http.
        /// </summary>
        public sealed class RunningService : IDisposable
        {
            /// <summary>
            /// The new domain takes this domain's setup, so it resolves the same assemblies and
            /// configuration.
            /// </summary>
            private readonly AppDomain _domain = AppDomain.CreateDomain("Event tests service", null, AppDomain.CurrentDomain.SetupInformation);
            private readonly ServiceInDomain _service;

            public RunningService()
            {
                // Created inside the new domain and returned as a proxy, so Start and Line run
                // there.
                _service = (ServiceInDomain)_domain.CreateInstanceAndUnwrap(typeof(ServiceInDomain).Assembly.FullName, typeof(ServiceInDomain).FullName);
                _service.Start();
                // DataModel lives in the test domain and connects only once the service has
                // started.
                Model = new DataModel();
                Assert.True(Model.Connect());
            }

            public DataModel Model { get; }

            /// <summary>Stores a line for the source as the plug-ins do.</summary>
            public void Line(Guid sourceId, string text)
            {
                Assert.True(_service.Line(sourceId, text));
            }

            /// <summary>
            /// Stops the service before its domain is unloaded.
            /// </summary>
            public void Dispose()
            {
                _service.Stop();
                AppDomain.Unload(_domain);
            }
        }

        public sealed class ServiceInDomain : MarshalByRefObject
        {
            private CalbeviaTransactService _service;

            public void Start()
            {
                _service = TestService.Start();
            }

            public bool Line(Guid sourceId, string text)
            {
                ITransactServer server = TransactServer.GetInstance();
                return server.InsertTransactionLine(sourceId, server.InsertTransaction(sourceId), 1, DateTime.Now, TransactReaderLineType.Sale, text) > 0;
            }

            public void Stop()
            {
                TestService.Stop(_service);
            }
        }
    }
}
