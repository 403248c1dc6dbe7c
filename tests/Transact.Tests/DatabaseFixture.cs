using System;
using System.IO;
using System.Reflection;
using VideoOS.Transact;
using VideoOS.Transact.Data;
using VideoOs.Transact.Installer;
using Xunit;

// The tests share the process-wide settings (the registry that holds the connection string) and the server singleton.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Transact.Tests
{
    /// <summary>
    /// Creates the product database from the installer's scripts through the SQL Server stand-in
    /// (127.0.0.1,14330, started by build-and-test.sh), as the installer's DatabaseInstall.CreateTransactDB
    /// does, saves the connection string as the installer does, and brings the server's data side up as
    /// its Start does before the licence checks: the test provider registered and the providers loaded.
    /// </summary>
    public sealed class DatabaseFixture
    {
        public const string DatabaseName = "VideoOS_Transact", Login = "sa", Password = "Transact_1";

        /// <summary>The stand-in's address as start.sh takes it (SQLSERVER_LISTEN, host:port), as SQL Server names it.</summary>
        public static readonly string Instance = (Environment.GetEnvironmentVariable("SQLSERVER_LISTEN") ?? "127.0.0.1:14330").Replace(':', ',');

        public DatabaseFixture()
        {
            string scripts = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DatabaseInstaller/SQL");
            RunScriptFile(Path.Combine(scripts, "dropdb.sql"), "master");
            RunScriptFile(Path.Combine(scripts, "createdb.sql"), "master");
            foreach (string script in new[] { "createfunctions.sql", "createtables.sql", "createprocedures.sql", "createtriggers.sql", "createProviderSpecific.sql" })
            {
                RunScriptFile(Path.Combine(scripts, script), DatabaseName);
            }
            TransactDbConnectionManager.SaveAndEncryptConnectionString(Instance, DatabaseName, Login, Password);

            Server = TransactServer.GetInstance();
            Provider = TestProvider.GetInstance(Server);
            if (!Provider.Register())
            {
                throw new InvalidOperationException("The test provider could not be registered");
            }
            typeof(TransactServer).GetMethod("LoadProviders", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Server, null);
            // Start loads the event groups (and with them the events) before any source.
            ITransactEventConfigurations eventGroups = Server.EventConfigurations;
        }

        public TransactServer Server { get; }

        public TestProvider Provider { get; }

        /// <summary>Runs a script of the installer as the installer does, batch by batch.</summary>
        private static void RunScriptFile(string fileName, string database)
        {
            DatabaseInstall.ExecuteSQLScriptFile(fileName, Instance, database, Login, Password, false);
        }
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }
}
