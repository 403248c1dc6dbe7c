using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using VideoOS.Transact;
using VideoOS.Transact.Data;
using VideoOs.Transact.Installer;
using Xunit;

namespace Transact.Tests
{
    /// <summary>006: the installer's database creation through the SQL Server stand-in, and its password rules.</summary>
    public class InstallerTests
    {
        [Fact]
        public void CreateTransactDBMakesTheDatabaseThatTheServerUses()
        {
            DatabaseInstallationControl control = new DatabaseInstallationControl();
            // The page's "create new database" choice with the stand-in's login.
            Field<RadioButton>(control, "_newRadioButton").Checked = true;
            Field<TextBox>(control, "_newIDText").Text = DatabaseFixture.Login;
            Field<TextBox>(control, "_newPassText").Text = DatabaseFixture.Password;
            string scripts = Path.Combine(Path.GetDirectoryName(typeof(DatabaseInstall).Assembly.Location), "DatabaseInstaller/SQL");
            DatabaseInstall.ExecuteSQLScriptFile(Path.Combine(scripts, "dropdb.sql"), DatabaseFixture.Instance, "master", DatabaseFixture.Login, DatabaseFixture.Password, false);
            // A pooled connection would still open after the drop.
            SqlConnection.ClearAllPools();

            Assert.Throws<SqlException>(() => DatabaseInstall.ExistDatabase(DatabaseFixture.Instance, TransactConstants.DbDataBaseName, control));
            Assert.True(DatabaseInstall.CreateTransactDB(DatabaseFixture.Instance, TransactConstants.DbDataBaseName, control));
            Assert.True(DatabaseInstall.ExistDatabase(DatabaseFixture.Instance, TransactConstants.DbDataBaseName, control));

            // The server reaches the new database through the connection string the installer saved.
            Assert.Equal(DatabaseFixture.Instance, new SqlConnectionStringBuilder(TransactDbConnectionManager.LoadAndDecryptConnectionString()).DataSource);
        }

        [Fact]
        public void ScriptWithUnixLineEndingsRunsEachBatchWhole()
        {
            string script = Path.GetTempFileName();
            File.WriteAllText(script, "SELECT (1)\nGO\nSELECT (2)\n");
            try
            {
                DatabaseInstall.ExecuteSQLScriptFile(script, DatabaseFixture.Instance, "master", DatabaseFixture.Login, DatabaseFixture.Password, false);
            }
            finally
            {
                File.Delete(script);
            }
        }

        [Theory]
        [InlineData("aB1!x", false)]     // shorter than six characters, though of all four kinds
        [InlineData("abcDEF", false)]    // two kinds only
        [InlineData("abcDE1", true)]     // three kinds
        [InlineData("abc 12", true)]     // a space counts as the fourth kind
        public void PasswordIsComplexWithSixCharactersOfThreeKinds(string password, bool complex)
        {
            Assert.Equal(complex, PasswordComplexity.IsComplex(password));
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }
    }
}
