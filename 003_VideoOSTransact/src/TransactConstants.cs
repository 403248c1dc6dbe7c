using System.Windows.Forms;

namespace VideoOS.Transact
{
    /// <summary>
    /// Various constants
    /// </summary>
    public class TransactConstants
    {
        private TransactConstants(){}

        /// <summary>
        /// The key file used with strong names
        /// </summary>
        public const string TransactAssemblyKeyFile = @"..\..\..\..\dotNet\Common\VideoOS.snk";
        /// <summary>
        /// The name of the Transact Service
        /// </summary>
        public static string TransactServiceName { get { return "VideoOSTransactService"; } }
        /// <summary>
        /// The name of the connection string key in the appsetting
        /// </summary>
        public static string ConnectionStringKey { get { return "ConnectionString"; } }
        /// <summary>
        /// The name of the plain connection string key in the appsetting
        /// </summary>
        public static string PlainConnectionStringKey { get { return "PlainConnectionString"; } }
        /// <summary>
        /// The name of the DBInstaller Installation path key in the appsettings
        /// </summary>
        public static string DBInstallerPathKey { get { return "Transact.DBInstaller.Path"; } }
        /// <summary>
        /// Argument for register transact service
        /// </summary>
        public static string RegisterSwitch { get { return "/register"; } }
        /// <summary>
        /// Argument for unregister transact service
        /// </summary>
        public static string UnregisterSwitch { get { return "/unregister"; } }
        /// <summary>
        /// Transactions days configuration key
        /// </summary>
        public static string TransactionsDaysKey { get { return "DaysToKeepTransactions"; } }
        /// <summary>
        /// Store database name, default is "VideoOS_Transact"
        /// </summary>
        public static string DbDataBaseName { get { return "VideoOS_Transact"; } }
        /// <summary>
        /// Store database user id, default is "sa"
        /// </summary>
        public static string DbDataBaseUserId { get { return "sa"; } }
        /// <summary>
        /// Store database server(local) name, the computer name followed by the database name
        /// </summary>
        public static string DbDataSourceName { get { return SystemInformation.ComputerName + "\\" + DbDataBaseName; } }
    }
}
