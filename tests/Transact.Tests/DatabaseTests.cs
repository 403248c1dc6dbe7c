/*
 * Exercises the server's data operations against the database that DatabaseFixture creates and
 * shares across the Database collection. It covers provider registration, configurations, sources,
 * transactions and their lines, system properties, masters, and events with event groups. The
 * database persists between tests, so each test creates rows under names of its own. The server is
 * reached both as TransactServer and through IInternalTransactServer. TestProvider is the provider
 * the fixture registers. SpareProvider lets one test watch registration go from not registered to
 * up to date, and then to needing an update once its description changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using VideoOS.Transact;
using VideoOS.Transact.Data;
using VideoOS.Transact.Reader;
using VideoOS.Transact.Webservice;
using Xunit;

namespace Transact.Tests
{
    /// <summary>003 with the database: the server's data operations through the SQL Server stand-in.</summary>
    [Collection("Database")]
    public class DatabaseTests
    {
        /// <summary>
        /// Both fields hold the same server object. The interface gives the data calls, and the
        /// class gives GetEventGroupIdsForSource, which the interface does not expose here.
        /// </summary>
        private readonly TransactServer _transactServer;
        private readonly IInternalTransactServer _server;
        private readonly Guid _providerId;

        public DatabaseTests(DatabaseFixture fixture)
        {
            _server = _transactServer = fixture.Server;
            _providerId = fixture.Provider.Id;
        }

        [Fact]
        public void ProviderIsRegisteredThenUpdatedWhenItsTextsChange()
        {
            // SpareProvider carries its own provider id attribute, so it starts out unregistered
            // even though the fixture has registered TestProvider.
            SpareProvider provider = new SpareProvider(_server);

            Assert.Equal(TransactProviderRegistrationStatus.NotRegistered, provider.CheckRegistrationStatus());
            Assert.True(provider.Register());
            Assert.Equal(TransactProviderRegistrationStatus.UpToDate, provider.CheckRegistrationStatus());
            // Changing the static description makes the provider's texts differ from the stored
            // ones, which CheckRegistrationStatus reports as NeedUpdate. A second Register brings
            // the status back to UpToDate.
            SpareProvider.Text = "Changed description";
            Assert.Equal(TransactProviderRegistrationStatus.NeedUpdate, provider.CheckRegistrationStatus());
            Assert.True(provider.Register());
            Assert.Equal(TransactProviderRegistrationStatus.UpToDate, provider.CheckRegistrationStatus());
        }

        [Fact]
        public void ConfigurationWithDetailsIsInsertedUpdatedCopiedAndDeleted()
        {
            // The test treats Guid.Empty as a failed insert. The new id then finds the
            // configuration among the provider's configurations.
            Guid id = _server.InsertConfiguration(_providerId, "Lane setup", Props("Port", "4000", "Echo", "no"));
            Assert.NotEqual(Guid.Empty, id);
            Assert.Equal("4000", _server.FetchConfigurations(_providerId).FindById(id).Properties["Port"]);

            Assert.True(_server.UpdateConfiguration(id, "Lane setup 2", Props("Port", "4001")));
            ITransactSourceConfiguration stored = _server.FetchConfigurations(_providerId).FindById(id);
            Assert.Equal("Lane setup 2", stored.Name);
            // An update replaces the whole property set. Echo is missing from the new properties,
            // so it is gone and only Port remains.
            Assert.Equal(new[] { "Port" }, stored.Properties.AllKeys);
            Assert.Equal("4001", stored.Properties["Port"]);

            // The copy takes the properties the configuration has after the update, here Port
            // 4001.
            Guid copy = _server.CopyConfiguration(id, "Lane setup copy");
            Assert.Equal("4001", _server.FetchConfigurations(_providerId).FindById(copy).Properties["Port"]);

            Assert.True(_server.deleteConfiguration(id));
            Assert.Null(_server.FetchConfigurations(_providerId).FindById(id));
        }

        [Fact]
        public void SourceWithPropertiesAndConfigurationIsInsertedFetchedUpdatedAndDeleted()
        {
            Guid configurationId = _server.InsertConfiguration(_providerId, "Till setup", Props("Port", "4100"));
            // The source is linked to the configuration, so it reads Port through
            // source.Configuration while Lane comes from its own properties.
            Guid id = _server.InsertSource(_providerId, "Till 1", configurationId, 5, new List<Guid>(), Props("Lane", "1"));
            Assert.NotEqual(Guid.Empty, id);

            DataRow row = _server.FetchSource(id);
            Assert.Equal("Till 1", row["name"]);
            Assert.Equal(5, row["DaysToKeepTransactions"]);
            Assert.Equal(configurationId, row["ConfigurationId"]);
            ITransactSource source = _server.Sources.GetById(id);
            Assert.Equal("1", source.Properties["Lane"]);
            Assert.Equal("4100", source.Configuration.Properties["Port"]);
            // A source with a configuration reports Running. After the update passes Guid.Empty as
            // its configuration, it reports Disabled.
            Assert.Equal(SourceState.Running, _server.GetSourceState(source));

            Assert.True(_server.UpdateSource(id, "Till 1b", Guid.Empty, 9, new List<Guid>(), Props("Lane", "2")));
            row = _server.FetchSource(id);
            Assert.Equal("Till 1b", row["name"]);
            Assert.Equal(9, row["DaysToKeepTransactions"]);
            // A configuration of Guid.Empty is stored as a database null.
            Assert.Equal(DBNull.Value, row["ConfigurationId"]);
            Assert.Equal("2", _server.FetchSourceProperties(id)["Lane"]);
            Assert.Equal(SourceState.Disabled, _server.GetSourceState(_server.Sources.GetById(id)));

            Assert.True(_server.DeleteSource(id));
            Assert.Null(_server.FetchSource(id));
            // The delete removes both the stored row and the entry in the server's Sources list.
            Assert.Null(_server.Sources.GetById(id));
        }

        [Fact]
        public void DuplicateSourceAndMissingSourceAreRefused()
        {
            Assert.NotEqual(Guid.Empty, NewSource("Till twice", 7));
            // A second source with the same name for the same provider is refused with Guid.Empty
            // and no exception. Updating an unknown id returns false.
            Assert.Equal(Guid.Empty, NewSource("Till twice", 7));

            Guid missing = Guid.NewGuid();
            Assert.Null(_server.FetchSource(missing));
            Assert.False(_server.UpdateSource(missing, "No till", Guid.Empty, 7, new List<Guid>(), new Properties()));
        }

        [Fact]
        public void TransactionLinesAreStoredCompletedAndReadBack()
        {
            Guid sourceId = NewSource("Till lines", 30);
            int transactionId = _server.InsertTransaction(sourceId);
            Assert.True(transactionId > 0);
            DateTime start = new DateTime(2024, 5, 1, 10, 0, 0);
            // Three lines, numbered 1 to 3, are inserted one second apart from start. Their ids
            // come back in insertion order, and ids[2] is expected to be the source's largest line
            // id.
            int[] ids = Enumerable.Range(0, 3)
                .Select(i => _server.InsertTransactionLineUTC(sourceId, transactionId, i + 1, start.AddSeconds(i), TransactReaderLineType.Sale, "Item " + i))
                .ToArray();
            Assert.All(ids, id => Assert.True(id > 0));
            Assert.True(TransactDbUtil.SetCompletedTransaction(transactionId));
            // The completed transaction must appear among the rows the raw query returns.
            Assert.Contains(transactionId, _server.GetDataSet("SELECT id FROM transactions WHERE completed", -1).Tables[0].Rows.Cast<DataRow>().Select(r => (int)r["id"]));
            Assert.Equal(ids[2], _server.GetMaxLineIdForSource(sourceId));
            // The source's first and last line ids follow the lines, also after an update restarts it.
            Assert.Equal(new[] { ids[0], ids[2] }, new[] { _server.Sources.GetById(sourceId).FirstTransactionLineId, _server.Sources.GetById(sourceId).LastTransactionLineId });
            Assert.True(_server.UpdateSource(sourceId, "Till lines", Guid.Empty, 30, new List<Guid>(), new Properties()));
            Assert.Equal(new[] { ids[0], ids[2] }, new[] { _server.Sources.GetById(sourceId).FirstTransactionLineId, _server.Sources.GetById(sourceId).LastTransactionLineId });

            ITransactReader reader = _server.CreateReader();
            // A window of one minute either side of start holds all three lines as one
            // transaction, while the following minute holds none.
            ITransactReaderReturn receipts = reader.ReadForSource(sourceId, start.AddMinutes(-1), start.AddMinutes(1), 10);
            ITransactReaderTransaction transaction = Assert.Single(receipts.Transactions.Cast<ITransactReaderTransaction>());
            Assert.Equal(transactionId, transaction.Id);
            Assert.Equal(new[] { "Item 0", "Item 1", "Item 2" }, Texts(transaction.Lines));
            Assert.Equal(TransactReaderLineType.Sale, transaction.LinesArray[0].LineType);
            Assert.Equal(start.AddSeconds(2), transaction.LinesArray[2].TimeStamp);
            Assert.Empty(reader.ReadForSource(sourceId, start.AddMinutes(1), start.AddMinutes(2), 10).Transactions);

            // The time-based neighbours include the line at the given time: after start plus one
            // second gives Items 1 and 2, before it gives Items 0 and 1, and ReadLinesFromTime
            // here yields only Item 1.
            Assert.Equal(new[] { "Item 1", "Item 2" }, Texts(reader.GetLinesAfter(sourceId, start.AddSeconds(1), 5)));
            Assert.Equal(new[] { "Item 0", "Item 1" }, Texts(reader.GetLinesBefore(sourceId, start.AddSeconds(1), 5)));
            Assert.Equal(new[] { "Item 1" }, Texts(reader.ReadLinesFromTime(sourceId, start.AddSeconds(1), -1)));

            // The id-based neighbours leave out the given line: after ids[0] gives Items 1 and 2,
            // before ids[2] gives Items 0 and 1, and nothing follows the last line.
            Assert.Equal(new[] { "Item 1", "Item 2" }, Texts(reader.GetLinesAfter(sourceId, ids[0], 5)));
            Assert.Equal(new[] { "Item 0", "Item 1" }, Texts(reader.GetLinesBefore(sourceId, ids[2], 5)));
            Assert.Empty(reader.GetLinesAfter(sourceId, ids[2], 5));
        }

        [Fact]
        public void DaysToKeepTransactionsIsStoredAndDefaultsToSeven()
        {
            // Once the system properties are deleted, DaysToKeepTransactions answers 7. After that
            // read, the fetched system properties hold "7" as well.
            Assert.True(_server.DeleteSystemProperties());
            Assert.Equal(7, _server.DaysToKeepTransactions);
            Assert.Equal("7", _server.FetchSystemProperties()["DaysToKeepTransactions"]);

            // The setter stores the new value, and the getter returns it afterwards.
            _server.DaysToKeepTransactions = 3;
            Assert.Equal(3, _server.DaysToKeepTransactions);
        }

        [Fact]
        public void MasterIsInsertedListedAndDeleted()
        {
            // Delete is given the same object that was inserted. Assert.Single expects no other
            // master to be in the database while this test runs.
            WSTransactConnectionData master = new WSTransactConnectionData("Head office", Guid.Empty, "127.0.0.1", "8733", "http", "", "");

            Assert.True(_server.InsertMaster(master));
            WSTransactConnectionData stored = Assert.Single(_server.GetMasters());
            Assert.Equal("Head office", stored.ServiceName);
            Assert.Equal("127.0.0.1", stored.Host);
            Assert.Equal("8733", stored.Port);

            Assert.True(_server.DeleteMaster(master));
            Assert.Empty(_server.GetMasters());
        }

        [Fact]
        public void EventsAndEventGroupsAreStoredAssignedAndDeleted()
        {
            // The event is created with simple search and then updated to wildcards and
            // case-sensitive. These updated values are the ones the fresh server must read back.
            Guid eventId = _server.InsertEvent("Void", "VOID", SearchTypes.Simple, "void", false);
            Assert.True(_server.UpdateEvent(eventId, "Void line", "VOID*", SearchTypes.Wildcards, "void line", true));
            ITransactEvents events = new TransactEvents { _server.Events.Find(eventId) };
            // The group is created on port 9000 over TCP and then updated to port 9001 over UDP.
            // The later checks expect the updated values.
            Guid groupId = _server.InsertEventConfiguration("Alarms", "127.0.0.1", 9000, CommTypes.TCP, events, "", "");
            Assert.True(_server.UpdateEventConfiguration(groupId, "Alarms 2", "127.0.0.1", 9001, CommTypes.UDP, events, "", ""));
            // The source is linked to the group through the list of group ids given at insert.
            Guid sourceId = _server.InsertSource(_providerId, "Till with events", Guid.Empty, 7, new List<Guid> { groupId }, new Properties());
            Assert.Equal(new[] { groupId }, _transactServer.GetEventGroupIdsForSource(sourceId));
            Assert.Equal(groupId, Assert.Single(_server.Sources.GetById(sourceId).EventConfigurations).Id);

            // A server started afresh reads them back from the database.
            TransactServer fresh = new TransactServer();
            // Matching values on this separate instance show that the updates reached the database
            // and not only the singleton's lists.
            ITransactEvent storedEvent = fresh.Events.Find(eventId);
            Assert.Equal("Void line", storedEvent.Name);
            Assert.Equal(SearchTypes.Wildcards, storedEvent.SearchType);
            Assert.True(storedEvent.CaseSensitive);
            ITransactEventConfiguration storedGroup = fresh.EventConfigurations.Find(groupId);
            Assert.Equal(9001, storedGroup.Port);
            Assert.Equal(CommTypes.UDP, storedGroup.CommType);
            Assert.True(storedGroup.Events.Contains(eventId));

            // Deleting the group also unlinks it from the source, both in the stored links and in
            // the source's EventConfigurations.
            Assert.True(_server.DeleteEventConfiguration(groupId));
            Assert.Empty(_transactServer.GetEventGroupIdsForSource(sourceId));
            Assert.Empty(_server.Sources.GetById(sourceId).EventConfigurations);
            Assert.True(_server.DeleteEvent(eventId));
            // Another new instance confirms that the event row itself is gone from the database.
            Assert.Null(new TransactServer().Events.Find(eventId));
        }

        private Guid NewSource(string name, int daysToKeepTransactions)
        {
            return _server.InsertSource(_providerId, name, Guid.Empty, daysToKeepTransactions, new List<Guid>(), new Properties());
        }

        /// <summary>
        /// Arguments alternate name and value, so the count must be even. For example,
        /// Props("Port", "4000", "Echo", "no") gives two entries.
        /// </summary>
        private static Properties Props(params string[] namesAndValues)
        {
            Properties properties = new Properties();
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                properties.Add(namesAndValues[i], namesAndValues[i + 1]);
            }
            return properties;
        }

        /// <summary>
        /// Turns reader lines into their texts so that sequences can be compared with Assert.Equal.
        /// </summary>
        private static string[] Texts(ITransactReaderLines lines)
        {
            return lines.Cast<ITransactReaderLine>().Select(line => line.Text).ToArray();
        }
    }

    /// <summary>A provider as the plug-ins are made: found by its id attribute and GetInstance, one listener per source.</summary>
    [TransactProvider("6f1d7c52-0c8e-4f57-9d0a-5e2b1f3a4c01")]
    public class TestProvider : TransactProviderBase
    {
        /// <summary>
        /// GetInstance creates the instance on its first call and returns that same one afterwards,
        /// whatever server a later call passes.
        /// </summary>
        private static TestProvider _instance;

        public TestProvider(ITransactServer server) : base(server)
        {
        }

        public static TestProvider GetInstance(ITransactServer server)
        {
            return _instance ?? (_instance = new TestProvider(server));
        }

        public override string Name { get { return GetType().Name; } }

        public override string Description { get { return "Receipts of the tests"; } }

        /// <summary>
        /// The source's id is the key, so every source gets a distinct listener key.
        /// </summary>
        protected internal override object GetListnerKey(ITransactSource source)
        {
            return source.Id;
        }

        protected internal override ITransactListener CreateListener(ITransactSource source)
        {
            // The listener's Start and Stop succeed at once, so sources of this provider run
            // without any device behind them.
            return new TestListener(this);
        }

        private class TestListener : TransactListenerBase
        {
            public TestListener(ITransactProvider provider) : base(provider)
            {
            }

            public override bool Start() { return true; }

            public override bool Stop() { return true; }
        }
    }

    /// <summary>A second provider, registered by its test; its description may change.</summary>
    [TransactProvider("6f1d7c52-0c8e-4f57-9d0a-5e2b1f3a4c02")]
    public class SpareProvider : TestProvider
    {
        /// <summary>
        /// The field is static and can be changed, so a change made by one test stays for every
        /// later read of Description in the process.
        /// </summary>
        public static string Text = "Not registered yet";

        public SpareProvider(ITransactServer server) : base(server)
        {
        }

        public override string Description { get { return Text; } }
    }
}
