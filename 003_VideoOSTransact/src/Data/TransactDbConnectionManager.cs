namespace VideoOS.Transact.Data
{
    using System;
    using System.Windows.Forms;
    using System.Data.SqlClient;
    using System.Data;
    using System.Text;

    using VideoOS.Transact.Util;
    using VideoOS.CommonUtility;

    /// <summary>
    /// A manager class for Connections to Datasources.
    /// </summary>
    public class TransactDbConnectionManager
    {
        /// <summary>
        /// String format to construct an SQL Server connection string
        /// </summary>
        public static readonly string FormatConnectionString = "Data Source='{0}';initial catalog='{1}';user id='{2}';password='{3}'";

        /// <summary>
        /// String format to construct an SQL Server connection string using trusted option
        /// </summary>
        public static readonly string FormatConnectionStringTrusted = "Data Source='{0}';initial catalog='{1}';Trusted_Connection=Yes";

        /// <summary>connection string for SqlServler</summary>
        static string _connectionString = string.Empty;


        /// <summary>
        /// Gets the connection string.
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                if (_connectionString.Trim() == string.Empty)
                {
                    try
                    {
                        _connectionString = LoadAndDecryptConnectionString();
                    }
                    catch (Exception ex)
                    {
                        string msg = "Failed to retrieve DataBase connection string from the registry";
                        TransactLogger.LogException(msg, ex);
                        TransactLogger.LogAudit(msg);
                        _connectionString = string.Empty;
                    }
                }
                return _connectionString;
            }
        }

        /// <summary>
        /// Returns a SqlConnection object with a connection to
        /// the database.
        /// </summary>
        /// <returns>Connection to the database</returns>
        public static SqlConnection GetConnection()
        {
            return GetConnection(false);
        }

        /// <summary>
        /// Returns a SqlConnection object with an open connection to
        /// the database.
        /// </summary>
        /// <returns>Open connection to the database</returns>
        public static SqlConnection OpenConnection()
        {
            return GetConnection(true);
        }


        /// <summary>
        /// Opens the connection.
        /// </summary>
        /// <param name="con">Database connection</param>
        /// <returns>Returns true if succeeded, false otherwise</returns>
        /// <remarks>Connection pooling will be used when opening the Datasource</remarks>
        public static bool OpenConnection(SqlConnection con)
        {
            bool bRetVal = false;
            try
            {
                if (con != null)
                {
                    if (con.State != ConnectionState.Open)
                    {
                        con.Open();
                    }

                    if (con.State == ConnectionState.Open)
                    {
                        bRetVal = true;
                    }
                }
            }
            catch (Exception ex)
            {
                string msg = "Failed to open DataBase connection";
                TransactLogger.LogException(msg, ex);
                TransactLogger.LogAudit(msg);
                bRetVal = false;
            }

            return bRetVal;
        }

        /// <summary>Closes a database connection</summary>
        /// <param name="con">Database connection to close</param>
        public static void CloseConnection(SqlConnection con)
        {
            if (con != null && con.State == System.Data.ConnectionState.Open)
                con.Close();
        }
        
        /// <summary>
        /// Fills FormatConnectionString, with each apostrophe doubled so that a value stays inside
        /// its quotes.
        /// </summary>
        public static string FormatConnection(string serverName, string databaseName, string userName, string password)
        {
            return string.Format(FormatConnectionString,
                (serverName ?? string.Empty).Replace("'", "''"),
                (databaseName ?? string.Empty).Replace("'", "''"),
                (userName ?? string.Empty).Replace("'", "''"),
                (password ?? string.Empty).Replace("'", "''"));
        }

        #region Encrypt/Decrypt of Connection String
        /// <summary>
        /// Encrypt and save the connection string in the registry
        /// </summary>
        public static void SaveAndEncryptConnectionString(string serverName,
            string databaseName,
            string userName,
            string password)
        {
            string connection = FormatConnection(serverName, databaseName, userName, password);

            byte[] encrypted = TransactEncryption.DesEncrypt(ASCIIEncoding.ASCII.GetBytes(connection),
                                        ASCIIEncoding.ASCII.GetBytes(TransactGlobals.ConnectionEncryptionKey),
                                        ASCIIEncoding.ASCII.GetBytes(TransactGlobals.ConnectionEncryptionKey));

            string encryptedString = Convert.ToBase64String(encrypted);
            TransactGlobals.ConnectionString = encryptedString;
        }

        /// <summary>
        /// Decrypt the connection string from the registry
        /// </summary>
        public static string LoadAndDecryptConnectionString()
        {
            string str =  TransactGlobals.ConnectionString;

            if (str == null)
                return string.Empty;

            if (!IsConnectionStringEncripted(str))
                return str;

            try
            {
                byte[] encrypted = Convert.FromBase64String(str);
                byte[] connArray = TransactEncryption.DesDecrypt(encrypted,
                ASCIIEncoding.ASCII.GetBytes(TransactGlobals.ConnectionEncryptionKey),
                ASCIIEncoding.ASCII.GetBytes(TransactGlobals.ConnectionEncryptionKey));

                return ASCIIEncoding.ASCII.GetString(connArray);
            }
            catch
            {
                return str;
            }
        }

        #endregion

        /// <summary>Returns a SqlConnection object through a connection pool</summary>
        /// <param name="shouldOpen">true if the pool should return an open connection, false if not</param>
        /// <returns>SqlConnection object</returns>
        private static SqlConnection GetConnection(bool shouldOpen)
        {
            SqlConnection connection = new SqlConnection(ConnectionString);

            if (shouldOpen)
            {
                // Open Database connection
                if (!OpenConnection(connection))
                {
                    connection.Dispose();
                    throw new InvalidOperationException("Failed to open DataBase connection");
                }
            }

            return connection;
        }

        private static bool IsConnectionStringEncripted(string constr)
        {
            int intCompVal = string.Compare(constr, 0, FormatConnectionString, 0, 11, true);
            return !(intCompVal == 0);
        }

        /// <summary>
        /// Private constructor to prevent instances of this class from being created
        /// </summary>
        private TransactDbConnectionManager() : base() { }
    }
}
