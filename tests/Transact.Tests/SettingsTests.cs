/*
 * Saving a connection string must keep the plain password out of TransactGlobals.ConnectionString.
 * Loading must rebuild it with each value in single quotes, and a password holding a quote and a
 * semicolon must come back unchanged. The earlier setting is put back afterwards.
 */
using System.Data.SqlClient;
using VideoOS.Transact.Data;
using VideoOS.Transact.Util;
using Xunit;

namespace Transact.Tests
{
    /// <summary>018/003: the connection string is kept encrypted in the settings.</summary>
    public class SettingsTests
    {
        [Fact]
        public void ConnectionStringIsStoredEncryptedAndReadBack()
        {
            string saved = TransactGlobals.ConnectionString;
            try
            {
                // The data source carries its port after a comma; the quoting keeps it as one
                // value.
                TransactDbConnectionManager.SaveAndEncryptConnectionString("127.0.0.1,14330", "db", "sa", "secret");

                Assert.DoesNotContain("secret", TransactGlobals.ConnectionString);
                Assert.Equal("Data Source='127.0.0.1,14330';initial catalog='db';user id='sa';password='secret'",
                    TransactDbConnectionManager.LoadAndDecryptConnectionString());

                // A quote and a semicolon would split an unquoted value, so
                // SqlConnectionStringBuilder must parse the password back whole.
                TransactDbConnectionManager.SaveAndEncryptConnectionString("127.0.0.1,14330", "db", "sa", "it's;x");
                Assert.Equal("it's;x", new SqlConnectionStringBuilder(TransactDbConnectionManager.LoadAndDecryptConnectionString()).Password);
            }
            finally
            {
                TransactGlobals.ConnectionString = saved;
            }
        }
    }
}
