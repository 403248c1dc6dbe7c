using System;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using VideoOS.Transact;
using VideoOS.Transact.Data;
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

        /// <summary>Splits a script into batches on GO lines as the installer's ExecuteSQLScript does.</summary>
        private static void RunScriptFile(string fileName, string database)
        {
            string remainingSQL;
            using (StreamReader reader = new StreamReader(fileName, true))
            {
                remainingSQL = reader.ReadToEnd();
            }
            while (remainingSQL != "")
            {
                string statement;
                string upper = remainingSQL.ToUpper();
                int posGo = upper.IndexOf("GO\r");
                if (upper.IndexOf("\nGO") < posGo && upper.IndexOf("\nGO") != -1 || posGo == -1)
                    posGo = upper.IndexOf("\nGO");
                if (upper.IndexOf("\rGO") < posGo && upper.IndexOf("\rGO") != -1 || posGo == -1)
                    posGo = upper.IndexOf("\rGO");
                if (posGo != -1)
                {
                    statement = remainingSQL.Substring(0, posGo - 1);
                    if (statement.Substring(0, 2) == "\r\n")
                        statement = statement.Substring(2);
                    remainingSQL = remainingSQL.Substring(posGo + 3);
                    if (remainingSQL.Length > 2 && remainingSQL.Substring(0, 2) == "\r\n")
                        remainingSQL = remainingSQL.Substring(2);
                }
                else
                {
                    statement = remainingSQL;
                    remainingSQL = "";
                }
                posGo = statement.IndexOf("/*");
                if (posGo != -1)
                {
                    statement = statement.Substring(0, posGo) + statement.Substring(statement.IndexOf("*/") + 2);
                    if (statement.Substring(0, 2) == "\r\n")
                        statement = statement.Substring(2);
                }
                using (SqlConnection connection = new SqlConnection(string.Format(TransactDbConnectionManager.FormatConnectionString, Instance, database, Login, Password)))
                {
                    connection.Open();
                    connection.ChangeDatabase(connection.Database);
                    new SqlCommand(statement, connection).ExecuteNonQuery();
                }
            }
        }
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }
}
