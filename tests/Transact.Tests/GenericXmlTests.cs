/*
 * Exercises the GenericXml plug-in through its http web services. Alerts with XML and optional
 * image data are posted with the installation token. Lines are then read straight from the
 * database, and images are fetched through the data service. The service runs once per class in a
 * separate application domain, driven by DoCallBack with values passed in and out as domain data.
 * Tests check that an alert joins an existing transaction when its id is given. They also check
 * that a wrong token, an unknown transaction id or XML failing a source's XSD ends in a fault.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;
using VideoOS.Transact;
using VideoOS.Transact.Data;
using VideoOS.Transact.Providers.GenericXml;
using VideoOS.Transact.TransactService;
using VideoOS.Transact.Util;
using Xunit;

namespace Transact.Tests
{
    /// <summary>
    /// The GenericXml plug-in (007) in the running service: a client posts XML and data to its
    /// web service and reads the data back.
    /// </summary>
    [Collection("Database")]
    public class GenericXmlTests : IClassFixture<GenericXmlTests.RunningService>
    {
        /// <summary>
        /// Fits the XSD used below, so both sources accept it.
        /// </summary>
        private const string Xml = "<Alert><Camera>Door</Camera></Alert>";

        private readonly DatabaseFixture _fixture;
        private readonly RunningService _service;

        public GenericXmlTests(DatabaseFixture fixture, RunningService service)
        {
            _fixture = fixture;
            _service = service;
        }

        [Fact]
        public void InsertXmlStoresALineWithItsDataThatGetAlertImageReturns()
        {
            // 100000 bytes cycling through 0 to 255, larger than WCF's default message size, so
            // the raised limits in Binding are needed.
            byte[] image = Enumerable.Range(0, 100000).Select(i => (byte)i).ToArray();

            // An empty transaction id starts a new transaction and returns its id; passing that id
            // adds the second alert to the same transaction.
            string transactionId = Post(s => s.InsertXml(Token, _service.SourceId, DateTime.Now, Xml, image, "Door alarm", ""));
            string sameTransaction = Post(s => s.InsertXml(Token, _service.SourceId, DateTime.Now, "<Alert><Camera>Hall</Camera></Alert>", null, "Hall alarm", transactionId));

            Assert.Equal(transactionId, sameTransaction);
            DataRow[] lines = Lines(_service.SourceId, int.Parse(transactionId));
            // Lines are numbered in insert order and stored as EventRaised. Images are fetched by
            // line id, and the line posted without one returns null.
            Assert.Equal(new[] { 1, 2 }, lines.Select(line => (int)line["linenumber"]));
            Assert.Equal(Xml, lines[0]["receipttext"]);
            Assert.Equal("EventRaised", lines[0]["linetype"]);
            using (ChannelFactory<IGenericXmlDataWebService> factory = new ChannelFactory<IGenericXmlDataWebService>(Binding(), _service.Address("GenericXmlDataWebService")))
            {
                IGenericXmlDataWebService data = factory.CreateChannel();
                Assert.Equal(image, data.GetAlertImage(lines[0]["id"].ToString()));
                Assert.Null(data.GetAlertImage(lines[1]["id"].ToString()));
            }
        }

        [Fact]
        public void AWrongTokenIsRefused()
        {
            // A token other than the one Token derives is refused with the fault message Invalid
            // token.
            FaultException fault = Assert.ThrowsAny<FaultException>(() => Post(s => s.InsertXml("bm90IHRoZSB0b2tlbg==", _service.SourceId, DateTime.Now, Xml, null, "Door alarm", "")));

            Assert.Equal("Invalid token", fault.Message);
        }

        [Fact]
        public void AnUnknownTransactionIdIsRefused()
        {
            // A transaction id that was never issued is refused; the message only has to begin
            // with the quoted id.
            FaultException fault = Assert.ThrowsAny<FaultException>(() => Post(s => s.InsertXml(Token, _service.SourceId, DateTime.Now, Xml, null, "Door alarm", "999999")));

            Assert.StartsWith("Unknown transaction id '999999'", fault.Message);
        }

        [Fact]
        public void XmlNotMatchingTheXsdOfTheConfigurationIsRefused()
        {
            const string xsd = "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'><xs:element name='Alert'><xs:complexType><xs:sequence>"
                + "<xs:element name='Camera' type='xs:string'/></xs:sequence></xs:complexType></xs:element></xs:schema>";
            // A second source on its own configuration carrying the XSD, on the default
            // configuration's port, so the same endpoints serve it.
            Guid sourceId = _service.CreateSource("Checked alarm panel", xsd);

            // Zone is not in the schema, so the first post faults. The valid XML then goes
            // through, and its new transaction holds that single line.
            FaultException fault = Assert.ThrowsAny<FaultException>(() => Post(s => s.InsertXml(Token, sourceId, DateTime.Now, "<Alert><Zone>2</Zone></Alert>", null, "Zone alarm", "")));
            string transactionId = Post(s => s.InsertXml(Token, sourceId, DateTime.Now, Xml, null, "Door alarm", ""));

            Assert.StartsWith("Invalid XML", fault.Message);
            Assert.Equal(Xml, Assert.Single(Lines(sourceId, int.Parse(transactionId)))["receipttext"]);
        }

        /// <summary>The installation's token, as its web service callers make it.</summary>
        private static string Token
        {
            get
            {
                // MD5 of the UTF-8 text of the installation id, returned in Base64.
                using (MD5 md5 = MD5.Create())
                {
                    return Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(TransactGlobals.TransactId.ToString())));
                }
            }
        }

        private static BasicHttpBinding Binding()
        {
            // 1 << 20 allows 1 MiB for the whole message and for byte arrays, so the 100000-byte
            // image passes both ways.
            BasicHttpBinding binding = new BasicHttpBinding { MaxReceivedMessageSize = 1 << 20 };
            binding.ReaderQuotas.MaxArrayLength = 1 << 20;
            return binding;
        }

        private string Post(Func<IGenericXmlAlertWebService, string> call)
        {
            // A new channel factory for every call, closed on dispose; service faults surface as
            // FaultException.
            using (ChannelFactory<IGenericXmlAlertWebService> factory = new ChannelFactory<IGenericXmlAlertWebService>(Binding(), _service.Address("GenericXmlAlertWebService")))
            {
                return call(factory.CreateChannel());
            }
        }

        private DataRow[] Lines(Guid sourceId, int transactionId)
        {
            // Reads the database directly through the fixture's server rather than through the
            // service, ordered by line number.
            TransactDbHandler db = _fixture.Server.DbHandler;
            TransactDbParameter[] parameters = { new TransactDbParameter("SourceId", sourceId), new TransactDbParameter("TransactionId", transactionId) };
            DataTable lines = db.ExecuteFetch(db.CreateTextCommand("SELECT id, linenumber, linetype, receipttext FROM dbo.transaction_lines WHERE sourceid = @SourceId AND transactionid = @TransactionId ORDER BY linenumber", parameters)).Tables[0];
            return lines.Rows.Cast<DataRow>().ToArray();
        }

        /// <summary>
        /// The service with the plug-ins of out/Providers, started as ServiceTests starts it but in an
        /// application domain of its own (a domain's Remoting channel stays registered after the service
        /// stops, so a second start in one domain fails), with a GenericXml source on its default configuration.
        /// </summary>
        public sealed class RunningService : IDisposable
        {
            private readonly AppDomain _domain;

            public RunningService()
            {
                // A domain of its own set up like this one; Start runs inside it through
                // DoCallBack.
                _domain = AppDomain.CreateDomain("Transact service", null, AppDomain.CurrentDomain.SetupInformation);
                _domain.DoCallBack(Start);
                // The default source is added after the service has started, since AddSource works
                // through the running server.
                SourceId = CreateSource("Alarm panel", null);
            }

            public Guid SourceId { get; }

            public EndpointAddress Address(string service)
            {
                // The port is the one AddSource stored in domain data from the default
                // configuration.
                return new EndpointAddress("http://127.0.0.1:" + _domain.GetData("port") + "/" + service);
            }

            /// <summary>
            /// A source added by the server itself (one created through the admin web service stays suspended
            /// without a licence): on the default configuration, or on one of its own, same port, with the XSD.
            /// </summary>
            public Guid CreateSource(string name, string xsd)
            {
                // DoCallBack takes no arguments and returns nothing, so the name and XSD go in,
                // and the new source id comes out, as domain data.
                _domain.SetData("name", name);
                _domain.SetData("xsd", xsd);
                _domain.DoCallBack(AddSource);
                return (Guid)_domain.GetData("sourceId");
            }

            private static void AddSource()
            {
                AppDomain domain = AppDomain.CurrentDomain;
                IInternalTransactServer server = TransactServer.GetInstance();
                // The plug-in is found by its provider name, and its first configuration serves as
                // the default.
                ITransactProvider provider = TransactServer.GetInstance().Providers["Generic XML Transact provider"];
                ITransactSourceConfiguration configuration = provider.Configurations[0];
                string name = (string)domain.GetData("name"), xsd = (string)domain.GetData("xsd");
                Guid configurationId = configuration.Id;
                // With an XSD, a new configuration copies only the port and adds the schema;
                // without one, the source uses the default configuration.
                if (xsd != null)
                {
                    Properties properties = new Properties();
                    properties["PortNumber"] = configuration.Properties["PortNumber"];
                    properties["Xsd"] = xsd;
                    configurationId = server.InsertConfiguration(provider.Id, name, properties);
                }
                // The port always comes from the default configuration, which both branches share.
                domain.SetData("port", configuration.Properties["PortNumber"]);
                // The source gets no event groups and empty properties.
                domain.SetData("sourceId", server.InsertSource(provider.Id, name, configurationId, 30, new List<Guid>(), new Properties()));
            }

            private static void Start()
            {
                // Kept in domain data so Stop, a separate callback, reaches the same service
                // instance.
                AppDomain.CurrentDomain.SetData("service", TestService.Start());
            }

            private static void Stop()
            {
                TestService.Stop((CalbeviaTransactService)AppDomain.CurrentDomain.GetData("service"));
            }

            public void Dispose()
            {
                // Stop runs inside the domain before the domain is unloaded.
                _domain.DoCallBack(Stop);
                AppDomain.Unload(_domain);
            }
        }
    }
}
