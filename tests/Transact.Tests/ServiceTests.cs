using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using VideoOS.Transact;
using VideoOS.Transact.AdminClientsUtil;
using VideoOS.Transact.TransactService;
using VideoOS.Transact.Util;
using VideoOS.Transact.Version;
using VideoOS.Transact.Webservice;
using Xunit;

namespace Transact.Tests
{
    /// <summary>The service (015, issue 5): started behind its licence check, with the plug-ins of out/Providers.</summary>
    [Collection("Database")]
    public class ServiceTests
    {
        private static readonly string[] PlugIns = { "ClientTcp", "SerialPort", "TcpXml", "TroyBox" };

        private readonly DatabaseFixture _fixture;

        public ServiceTests(DatabaseFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void ServiceRegistersThePlugInsAndServesTheAdminClientUntilStopped()
        {
            CalbeviaTransactService service = TestService.Start();
            DataModel model = new DataModel();
            try
            {
                Assert.True(_fixture.Server.Running);
                DataTable registered = _fixture.Server.DbHandler.ExecuteFetch(_fixture.Server.DbHandler.CreateProcedureCommand("mst_sp_FetchProviders")).Tables[0];
                string[] classes = registered.Rows.Cast<DataRow>().Select(row => (string)row["ClassFullName"]).ToArray();
                foreach (string plugIn in PlugIns)
                {
                    Assert.Contains(classes, name => name.StartsWith("VideoOS.Transact.Providers." + plugIn + "." + plugIn + "Provider, VideoOS.Transact.Providers." + plugIn + ","));
                }

                Assert.True(model.Connect());
                WSTransactProvider tcp = model.GetProviders().Single(provider => provider.Name == "TCP XML Transact provider");
                Assert.Equal(registered.Rows.Count, model.GetProviders().Length);
                Guid configurationId = model.GetConfigurationsForProvider(tcp.Id).Single().Id;
                NameValueCollection properties = new NameValueCollection { { "Host", "127.0.0.1" }, { "PortNumber", "4100" } };
                Guid sourceId = model.CreateSource(tcp.Id, "Till 7", configurationId, 30, new List<Guid>(), properties);

                Assert.NotEqual(Guid.Empty, sourceId);
                WSTransactSource source = model.GetSource(sourceId);
                Assert.Equal("Till 7", source.Name);
                Assert.Equal(30, source.DaysToKeepTransactions);
                Assert.Equal("4100", model.GetPropertiesForSource(sourceId)["PortNumber"]);
                // Without a licence no source runs, also after an update.
                Assert.Equal(WSTransactSourceState.Suspended, model.GetSourceState(sourceId));
                Assert.True(model.UpdateSource(sourceId, "Till 7", configurationId, 30, new List<Guid>(), properties));
                Assert.Equal(WSTransactSourceState.Suspended, model.GetSourceState(sourceId));
                model.DeleteSource(sourceId);
            }
            finally
            {
                TestService.Stop(service);
            }
            Assert.False(model.IsConnected(true));
            Assert.False(_fixture.Server.Running);
        }

        [Fact]
        public void MainRefusesToStartWithoutALicence()
        {
            DateTime started = DateTime.Now.AddSeconds(-1);
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(TestService.InstallFolder, "VideoOS.Transact.TransactService.exe") + "\" /debug") { UseShellExecute = false };
            using (Process process = Process.Start(start))
            {
                Assert.True(process.WaitForExit(60000));
            }
            using (EventLog log = new EventLog(VersionConstants.EventLogName))
            {
                Assert.Contains(log.Entries.Cast<EventLogEntry>(), entry => entry.TimeGenerated >= started && entry.Message.Trim() == "Failed to validate license!");
            }
        }
    }
}
