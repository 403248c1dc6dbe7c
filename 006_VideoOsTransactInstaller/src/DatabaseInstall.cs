/*
 * Creates, upgrades and relocates the SQL Server database behind the installer, reporting progress
 * and errors through Windows Forms. The create and update methods find SQL script files in a
 * DatabaseInstaller/SQL folder beside the executing assembly and run them in a fixed order through
 * ExecuteSQLScriptFile. That method splits each file into GO-separated batches and hands each
 * batch to ExecuteSQL, which opens a new connection per statement and retries the connection
 * before running it. Progress is written as a percentage into the progress field of the
 * DatabaseInstallationControl passed in, whose DBLoginID and DBPassword supply the credentials,
 * except in the two methods with 22 in their names, which log in as sa. Most failures are shown in
 * a message box and turned into a false return. The connection string is saved encrypted through
 * TransactDbConnectionManager by InsertConnectionString.
 */
using System;
using System.Collections;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using static System.Environment;
using System.Reflection;
using System.ServiceProcess;
using Microsoft.Win32;
using System.Security.Principal;
using System.Threading;
using VideoOS.Transact.Data;
using VideoOS.Transact.Util;
using System.Windows.Forms;

using System.Collections.Generic;
using VideoOS.Transact.Version;

namespace VideoOs.Transact.Installer
{
    public static class DatabaseInstall
    {
        #region create and update functions

        /// <summary>
        /// Builds a fresh database by running seven scripts in sequence with continueOnError false,
        /// so the first failing batch throws and the method returns false without running the later
        /// scripts. The drop and create scripts are run against master, so the database they act on
        /// is named inside those scripts, not by databaseName. Progress moves from 10 to 70 in
        /// steps of ten, then to 80 before the connection string is saved and to 100 on success.
        /// </summary>
        public static bool CreateTransactDB(string sqlInstance, string databaseName, DatabaseInstallationControl DBInstallControl)
        {
            // The script folder is resolved from the assembly's location, not from the current
            // working directory, so the installer can be started from anywhere.
            string sqlScriptPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            sqlScriptPath = Path.Combine(sqlScriptPath, "DatabaseInstaller/SQL");

            DBInstallControl.progress = 10;
            try
            {
                // Runs against master because the target database may not exist yet, and because a
                // database cannot be dropped while a connection is using it.
                ExecuteSQLScriptFile(Path.Combine(sqlScriptPath, "dropdb.sql"), sqlInstance, "master", DBInstallControl.DBLoginID, DBInstallControl.DBPassword, false);
            }
            catch (Exception e)
            {
                MessageBox.Show(Resource.DBDropFail + NewLine + e.Message, VersionConstants.ProductNameFull, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Drop database error
                return false;
            }

            DBInstallControl.progress = 20;
            try
            {
                ExecuteSQLScriptFile(Path.Combine(sqlScriptPath, "createdb.sql"), sqlInstance, "master", DBInstallControl.DBLoginID, DBInstallControl.DBPassword, false);
            }
            catch (Exception e)
            {
                MessageBox.Show(Resource.DBCreateFail + NewLine + e.Message, VersionConstants.ProductNameFull, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Create database error
                return false;
            }

            DBInstallControl.progress = 30;

            try
            {
                // From here on, the scripts run inside databaseName, which the create script on
                // master is expected to have just produced. ExecuteSQL's connection retries cover
                // the short delay before a new database accepts connections.
                ExecuteSQLScriptFile(Path.Combine(sqlScriptPath, "createfunctions.sql"), sqlInstance, databaseName, DBInstallControl.DBLoginID, DBInstallControl.DBPassword, false);
            }
            catch (Exception e)
            {
                MessageBox.Show(Resource.DBCreateFuncFail + NewLine + e.Message, VersionConstants.ProductNameFull, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Create database function failed
                return false;
            }

            DBInstallControl.progress = 40;

            try
            {
                ExecuteSQLScriptFile(Path.Combine(sqlScriptPath, "createtables.sql"), sqlInstance, databaseName, DBInstallControl.DBLoginID, DBInstallControl.DBPassword, false);
            }
            catch (Exception e)
            {
                MessageBox.Show(Resource.DBCreateTableFail + NewLine + e.Message, VersionConstants.ProductNameFull, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Create database tables failed
                return false;
            }

            DBInstallControl.progress = 50;

            try
            {
                ExecuteSQLScriptFile(Path.Combine(sqlScriptPath, "createprocedures.sql"), sqlInstance, databaseName, DBInstallControl.DBLoginID, DBInstallControl.DBPassword, false);
            }
            catch (Exception e)
            {
                MessageBox.Show(Resource.DBCreateSPFail + NewLine + e.Message, VersionConstants.ProductNameFull, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Create database sps failed
                return false;
            }

            DBInstallControl.progress = 60;

            try
            {
                ExecuteSQLScriptFile(Path.Combine(sqlScriptPath, "createtriggers.sql"), sqlInstance, databaseName, DBInstallControl.DBLoginID, DBInstallControl.DBPassword, false);
            }
            catch (Exception e)
            {
                MessageBox.Show(Resource.DBCreateTriggerFail + NewLine + e.Message, VersionConstants.ProductNameFull, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Create database tiggers failed
                return false;
            }

            DBInstallControl.progress = 70;
            try
            {
                ExecuteSQLScriptFile(Path.Combine(sqlScriptPath, "createProviderSpecific.sql"), sqlInstance, databaseName, DBInstallControl.DBLoginID, DBInstallControl.DBPassword, false);
            }
            catch (Exception e)
            {
                MessageBox.Show(Resource.createProviderSpecificFail + NewLine + e.Message, VersionConstants.ProductNameFull, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Create provider specific objects failed
                return false;
            }

            DBInstallControl.progress = 80;

            // The connection string is saved only after every script has succeeded.
            // InsertConnectionString shows its own error message, so nothing more is shown here.
            if (!InsertConnectionString(sqlInstance, databaseName, DBInstallControl.DBLoginID, DBInstallControl.DBPassword))
            {
                return false;
            }

            DBInstallControl.progress = 100;

            return true;
        }

        /// <summary>
        /// Reports whether a connection to databaseName can be opened with the control's
        /// credentials. A failed Open throws out of this method instead of returning false, so
        /// callers must catch it. A connection that opens is closed again straight away.
        /// </summary>
        public static bool ExistDatabase(string sqlInstance, string databaseName, DatabaseInstallationControl DBInstallControl)
        {
            SqlConnection con = new SqlConnection();
            con.ConnectionString = TransactDbConnectionManager.FormatConnection(sqlInstance, databaseName, DBInstallControl.DBLoginID, DBInstallControl.DBPassword);
            con.Open();

            if (con.State == ConnectionState.Open)
            {
                con.Close();
                return true;
            }
            else
                return false;
        }
        
        /// <summary>
        /// Returns true when the sources table lacks a COMID column, and false when it has one or
        /// when anything throws, such as a failed login. UpdateTransact22Database renames
        /// sources.Id to COMID and keeps it, so a database it has converted returns false here. For
        /// example, columns Id and ConfigurationId give true; COMID, Id and ConfigurationId give
        /// false.
        /// </summary>
        public static bool IsTransact22Database(string sqlInstance, string databaseName)
        {
            try
            {
                string DBLoginPass = "<sa-password>";
                string DBLoginID = "sa";
                SqlConnection con = new SqlConnection();                
                con.ConnectionString = TransactDbConnectionManager.FormatConnection(sqlInstance, databaseName, DBLoginID, DBLoginPass);
                con.Open();
                // INFORMATION_SCHEMA returns no rows when no table named sources exists, so a
                // database without that table also yields true.
                string sql = "SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.Columns WHERE TABLE_NAME = 'sources'";
                SqlCommand cmd = new SqlCommand(sql, con);
                SqlDataReader rdr = cmd.ExecuteReader();
                ArrayList cols = new ArrayList();
                while (rdr.Read())
                {
                    string str = rdr.GetString(0);
                    // Names are upper-cased so that the COMID check below matches regardless of
                    // how the column was cased when it was created.
                    cols.Add(str.ToUpper());
                }
                rdr.Close();
                con.Close();

                if (cols.Contains("COMID"))
                    return false;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Converts the integer source and configuration ids to uniqueidentifier. The order is:
        /// drop the constraints and indexes that depend on the id columns, build an int-to-Guid
        /// map, rewrite every referencing column, then rebuild keys, indexes and foreign keys. The
        /// drop steps pass continueOnError = true, so objects that are already gone are skipped.
        /// The conversion steps fail hard. ExecuteSQL wraps its errors in an ApplicationException,
        /// which is caught here with any other error, so a failed conversion step shows a message
        /// and returns false.
        /// </summary>
        public static bool UpdateTransact22Database(string sqlInstance, string databaseName, DatabaseInstallationControl DBInstallControl)
        {
            string sqlScriptPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            sqlScriptPath = Path.Combine(sqlScriptPath, "DatabaseInstaller/SQL");

            // This conversion logs in as sa with fixed credentials rather than the login held by
            // DBInstallControl. The same pair is also saved as the connection string below.
            string DBLoginPass = "<sa-password>";
            string DBLoginID = "sa";
            SqlConnection con = new SqlConnection();
            // ConStr is passed to every inline statement, each of which opens its own connection.
            // The con object is used only to read the two id lists.
            string ConStr = TransactDbConnectionManager.FormatConnection(sqlInstance, databaseName, DBLoginID, DBLoginPass);
            con.ConnectionString = ConStr;
            try
            {
                // Make sure the connection string is properly encrypted
                InsertConnectionString(sqlInstance, databaseName, DBLoginID, DBLoginPass);

                #region Update Database scripts

                DBInstallControl.progress = 10;
                // The drop and create-table scripts run with continueOnError true, so failing
                // batches, for example for objects that do not exist, are skipped.
                ExecuteSQLScriptFile(Path.Combine(sqlScriptPath, "dropprocedures.sql"), sqlInstance, databaseName, DBLoginID, DBLoginPass, true);

                DBInstallControl.progress = 20;
                ExecuteSQLScriptFile(Path.Combine(sqlScriptPath, "dropfunctions.sql"), sqlInstance, databaseName, DBLoginID, DBLoginPass, true);

                DBInstallControl.progress = 30;
                ExecuteSQLScriptFile(Path.Combine(sqlScriptPath, "CreateMasterTable.sql"), sqlInstance, databaseName, DBLoginID, DBLoginPass, true);

                DBInstallControl.progress = 40;
                ExecuteSQLScriptFile(Path.Combine(sqlScriptPath, "CreateEventTables.sql"), sqlInstance, databaseName, DBLoginID, DBLoginPass, true);

                DBInstallControl.progress = 50;
                // Foreign keys are dropped first because the id columns they use are renamed and
                // dropped below, and SQL Server refuses to drop a column that a constraint
                // references.
                ExecuteSQL("ALTER TABLE transaction_lines DROP FK_TRANSACTION_LINES_SOURCES", con.ConnectionString, true);
                ExecuteSQL("ALTER TABLE transactions DROP FK_TRANSACTIONS_SOURCES", con.ConnectionString, true);
                ExecuteSQL("ALTER TABLE source_properties DROP FK_SOURCE_PROPERTIES_SOURCES", con.ConnectionString, true);
                ExecuteSQL("ALTER TABLE source_properties DROP FK_SOURCE_PROPERTIES_SOURCES", con.ConnectionString, true);
                ExecuteSQL("ALTER TABLE source_properties DROP FK_SOURCE_PROPERTIES_SOURCES", con.ConnectionString, true);
                ExecuteSQL("ALTER TABLE sources DROP FK_SOURCES_CONFIGURATIONS", con.ConnectionString, true);
                ExecuteSQL("ALTER TABLE SOURCE_CONFIG_DETAILS DROP CONSTRAINT FK_CONFIGURATIONDETAILS_CONFIGURATIONS", con.ConnectionString, true);

                // Indexes on the id columns are dropped for the same reason. A column cannot be
                // dropped while an index covers it.
                ExecuteSQL("DROP INDEX transactions.IX_TRANSACTIONS_SourceId_StartTime", con.ConnectionString, true);
                ExecuteSQL("DROP INDEX source_config_details.IX_CONFIGURATIONDETAILS_alt", con.ConnectionString, true);
                ExecuteSQL("DROP INDEX transactions.IX_TRANSACTIONS_SOURCEID", con.ConnectionString, true);
                ExecuteSQL("DROP INDEX transaction_lines.IX_TRANSACTION_LINES_secondary", con.ConnectionString, true);

                // Primary keys are removed only after the foreign keys that reference them, since
                // SQL Server will not drop a key that a foreign key still points at.
                ExecuteSQL("ALTER TABLE source_properties DROP PK_SOURCEPROPERTIES", con.ConnectionString, true);
                ExecuteSQL("ALTER TABLE source_config_details DROP PK_CONFIGURATIONDETAILS", con.ConnectionString, true);
                ExecuteSQL("ALTER TABLE source_configurations DROP PK_Configurations", con.ConnectionString, true);
                ExecuteSQL("ALTER TABLE sources DROP PK_SOURCES", con.ConnectionString, true);
                // The default constraint on transaction_lines.SourceId has to go before the
                // renamed column can be dropped.
                ExecuteSQL("ALTER TABLE transaction_lines DROP CONSTRAINT DF_TRANSACTION_LINES_SourceId", con.ConnectionString, true);
                ExecuteSQL("ALTER TABLE TRANSACTION_LINES DROP CONSTRAINT IX_TRANSACTION_LINES_Main", con.ConnectionString, true);

                //====================================================Hent alle IDes til sources i Sources.
                DBInstallControl.progress = 60;
                // Each existing integer source id gets a freshly generated Guid. Dictionary.Add
                // throws on a repeated id, and that exception ends the conversion with a false
                // return.
                con.Open();
                string sql = "SELECT Id FROM sources";
                SqlCommand cmd = new SqlCommand(sql, con);
                SqlDataReader rdr = cmd.ExecuteReader();
                Dictionary<int, Guid> sources = new Dictionary<int, Guid>();
                while (rdr.Read())
                {
                    // GetInt32 requires the Id column to be an int. Any other type throws
                    // InvalidCastException.
                    sources.Add(rdr.GetInt32(0), System.Guid.NewGuid());
                }
                rdr.Close();

                sql = "SELECT ID FROM source_configurations";
                cmd = new SqlCommand(sql, con);
                rdr = cmd.ExecuteReader();
                Dictionary<int, Guid> configurations = new Dictionary<int, Guid>();
                while (rdr.Read())
                {
                    configurations.Add(rdr.GetInt32(0), System.Guid.NewGuid());
                }
                rdr.Close();
                // The reader connection is closed before the conversion statements, which open
                // their own connections through ExecuteSQL.
                con.Close();

                //====================================================Transaction Lines
                DBInstallControl.progress = 70;
                // Each referencing table follows the same four steps: rename the int column aside,
                // add a Guid column, copy the mapping over, and drop the old column. For example,
                // if source 3 was mapped to Guid g, every transaction_lines row with sourceCOMID 3
                // gets SourceId g. Rows whose old id is not in the map keep Guid.Empty.
                ExecuteSQL("sp_rename 'transaction_lines.SourceId', 'sourceCOMID', 'COLUMN'", ConStr, false);
                // The DEFAULT is what lets a NOT NULL column be added to a table that already has
                // rows. Every existing row starts at Guid.Empty until the updates below overwrite
                // it.
                ExecuteSQL("ALTER TABLE transaction_lines ADD SourceId uniqueidentifier DEFAULT '" + Guid.Empty + "' NOT NULL", ConStr, false);
                // One UPDATE is issued per source, each on its own connection, so the time taken
                // grows with the number of sources.
                foreach (var kvp in sources)
                {
                    ExecuteSQL("UPDATE transaction_lines SET SourceId = '" + kvp.Value + "' WHERE sourceCOMID = '" + kvp.Key + "'", ConStr, false);
                }
                ExecuteSQL("ALTER TABLE transaction_lines DROP COLUMN sourceCOMID", ConStr, false);

                //====================================================Transaction
                ExecuteSQL("sp_rename 'transactions.SourceId', 'sourceCOMID', 'COLUMN'", ConStr, false);
                ExecuteSQL("ALTER TABLE transactions ADD SourceId uniqueidentifier DEFAULT '" + Guid.Empty + "' NOT NULL", ConStr, false);
                foreach (var kvp in sources)
                {
                    ExecuteSQL("UPDATE transactions SET SourceId = '" + kvp.Value + "' WHERE sourceCOMID = '" + kvp.Key + "'", ConStr, false);
                }
                ExecuteSQL("ALTER TABLE transactions DROP COLUMN sourceCOMID", ConStr, false);

                //====================================================Source Properties
                ExecuteSQL("sp_rename 'source_properties.SourceId', 'sourceCOMID', 'COLUMN'", ConStr, false);
                ExecuteSQL("ALTER TABLE source_properties ADD SourceId uniqueidentifier DEFAULT '" + Guid.Empty + "' NOT NULL", ConStr, false);
                foreach (var kvp in sources)
                {
                    ExecuteSQL("UPDATE source_properties SET SourceId = '" + kvp.Value + "' WHERE sourceCOMID = '" + kvp.Key + "'", ConStr, false);
                }
                ExecuteSQL("ALTER TABLE source_properties DROP COLUMN sourceCOMID", ConStr, false);

                DBInstallControl.progress = 80;
                // Configuration references are rewritten with the configurations map, in the same
                // way the source references were rewritten with the sources map.
                ExecuteSQL("sp_rename 'source_config_details.ConfigurationId', 'configCOMID', 'COLUMN'", ConStr, false);
                ExecuteSQL("ALTER TABLE source_config_details ADD ConfigurationId uniqueidentifier DEFAULT '" + Guid.Empty + "' NOT NULL", ConStr, false);
                foreach (var kvp in configurations)
                {
                    ExecuteSQL("UPDATE source_config_details SET ConfigurationId = '" + kvp.Value + "' WHERE configCOMID = '" + kvp.Key + "'", ConStr, false);
                }
                ExecuteSQL("ALTER TABLE source_config_details DROP COLUMN configCOMID", ConStr, false);

                //====================================================Source Configurations
                ExecuteSQL("sp_rename 'source_configurations.ID', 'configCOMID', 'COLUMN'", ConStr, false);
                // The configurations table's own ID takes the same Guids that were written into
                // source_config_details, so the references still match once the keys are rebuilt.
                ExecuteSQL("ALTER TABLE source_configurations ADD ID uniqueidentifier DEFAULT '" + Guid.Empty + "' NOT NULL", ConStr, false);
                foreach (var kvp in configurations)
                {
                    ExecuteSQL("UPDATE source_configurations SET ID = '" + kvp.Value + "' WHERE configCOMID = '" + kvp.Key + "'", ConStr, false);
                }
                ExecuteSQL("ALTER TABLE source_configurations DROP COLUMN configCOMID", ConStr, false);

                //====================================================Sources
                ExecuteSQL("sp_rename 'sources.Id', 'COMID', 'COLUMN'", ConStr, false);
                // The old sources.Id column is renamed to COMID and, unlike the other old columns,
                // is never dropped. That leftover column is what IsTransact22Database checks for.
                ExecuteSQL("ALTER TABLE sources ADD Id uniqueidentifier DEFAULT '" + Guid.Empty + "' NOT NULL", ConStr, false);
                // StartOnStartup is added as a nullable bit and set to 1 only for rows whose old
                // id is in the sources map.
                ExecuteSQL("ALTER TABLE sources ADD StartOnStartup bit", ConStr, false);
                foreach (var kvp in sources)
                {
                    ExecuteSQL("UPDATE sources SET Id = '" + kvp.Value + "' , StartOnStartup = '1' WHERE COMID = '" + kvp.Key + "'", ConStr, false);
                }

                // The configuration reference held in sources is converted last, using the
                // configurations map.
                ExecuteSQL("sp_rename 'sources.ConfigurationId', 'COMConfigurationId', 'COLUMN'", ConStr, false);
                ExecuteSQL("ALTER TABLE sources ADD ConfigurationId uniqueidentifier DEFAULT '" + Guid.Empty + "' NOT NULL", ConStr, false);
                foreach (var kvp in configurations)
                {
                    ExecuteSQL("UPDATE sources SET ConfigurationId = '" + kvp.Value + "' WHERE COMConfigurationId = '" + kvp.Key + "'", ConStr, false);
                }
                ExecuteSQL("ALTER TABLE sources DROP COLUMN COMConfigurationId", ConStr, false);

                // Functions are recreated after the schema change and before the keys, with
                // continueOnError false, so a failure here stops the conversion.
                ExecuteSQLScriptFile(Path.Combine(sqlScriptPath, "createfunctions.sql"), sqlInstance, databaseName, DBLoginID, DBLoginPass, false);

                DBInstallControl.progress = 90;

                // Primary keys are rebuilt on the new Guid columns before any foreign key is
                // added, because a foreign key needs a primary or unique key on the column it
                // references.
                ExecuteSQL("ALTER TABLE sources WITH NOCHECK ADD CONSTRAINT PK_SOURCES PRIMARY KEY CLUSTERED(ID)", ConStr, false);
                ExecuteSQL("ALTER TABLE SOURCE_CONFIGURATIONS WITH NOCHECK ADD CONSTRAINT PK_Configurations PRIMARY KEY CLUSTERED (ID)", ConStr, false);
                ExecuteSQL("ALTER TABLE SOURCE_CONFIG_DETAILS WITH NOCHECK ADD CONSTRAINT PK_CONFIGURATIONDETAILS PRIMARY KEY CLUSTERED (ID)", ConStr, false);
                ExecuteSQL("ALTER TABLE SOURCE_PROPERTIES WITH NOCHECK ADD CONSTRAINT PK_SOURCEPROPERTIES PRIMARY KEY CLUSTERED (SourceId, PropertyName)", ConStr, false);

                // These recreate the indexes dropped earlier, now over the Guid columns.
                ExecuteSQL("CREATE CLUSTERED INDEX IX_TRANSACTIONS_SourceId_StartTime ON TRANSACTIONS(SourceId, StartTime)", ConStr, false);
                ExecuteSQL("CREATE INDEX IX_CONFIGURATIONDETAILS_alt ON SOURCE_CONFIG_DETAILS(ConfigurationId, PropertyName)", ConStr, false);
                ExecuteSQL("CREATE INDEX IX_TRANSACTIONS_SOURCEID ON TRANSACTIONS(SourceId)", ConStr, false);
                ExecuteSQL("CREATE INDEX IX_TRANSACTION_LINES_secondary ON TRANSACTION_LINES(SourceId, id)", ConStr, false);

                /****** Object:  ForeignKey [FK_SOURCES_CONFIGURATIONS] ******/
                ExecuteSQL("ALTER TABLE SOURCES ADD CONSTRAINT FK_SOURCES_CONFIGURATIONS FOREIGN KEY (ConfigurationId) REFERENCES SOURCE_CONFIGURATIONS (ID)", ConStr, false);

                /****** Object:  ForeignKey [FK_CONFIGURATIONDETAILS_CONFIGURATIONS] ******/
                ExecuteSQL("ALTER TABLE SOURCE_CONFIG_DETAILS ADD CONSTRAINT FK_CONFIGURATIONDETAILS_CONFIGURATIONS FOREIGN KEY (ConfigurationId) REFERENCES SOURCE_CONFIGURATIONS (ID) ON DELETE CASCADE ON UPDATE CASCADE", ConStr, false);
                // Deleting or re-keying a source cascades to its properties and transactions. The
                // foreign key added next for transaction_lines has no cascade rule.
                ExecuteSQL("ALTER TABLE SOURCE_PROPERTIES ADD CONSTRAINT FK_SOURCE_PROPERTIES_SOURCES FOREIGN KEY (SourceId) REFERENCES SOURCES (ID) ON DELETE CASCADE ON UPDATE CASCADE", ConStr, false);
                ExecuteSQL("ALTER TABLE TRANSACTIONS ADD CONSTRAINT FK_TRANSACTIONS_SOURCES FOREIGN KEY (SourceId) REFERENCES SOURCES (ID) ON DELETE CASCADE ON UPDATE CASCADE ", ConStr, false);
                ExecuteSQL("ALTER TABLE TRANSACTION_LINES ADD CONSTRAINT FK_TRANSACTION_LINES_SOURCES FOREIGN KEY (SourceId) REFERENCES SOURCES (Id)", ConStr, false);
                // The tab inside the column list is only whitespace to SQL Server.
                ExecuteSQL("ALTER TABLE TRANSACTION_LINES WITH NOCHECK ADD CONSTRAINT IX_TRANSACTION_LINES_Main UNIQUE CLUSTERED (SourceId, LineTime,\tid)", ConStr, false);                

                // EventConfigurationId is added as a nullable column, so existing sources need no
                // value. The constraint is then created WITH CHECK and enabled by the CHECK
                // CONSTRAINT statement.
                ExecuteSQL("ALTER TABLE sources ADD EventConfigurationId uniqueidentifier", ConStr, false);
                ExecuteSQL("ALTER TABLE [dbo].[SOURCES]  WITH CHECK ADD  CONSTRAINT [FK_SOURCES_EVENT_CONFIGURATIONS] FOREIGN KEY([EventConfigurationId]) REFERENCES [dbo].[EVENT_CONFIGURATIONS] ([ID])", ConStr, false);
                ExecuteSQL("ALTER TABLE [dbo].[SOURCES] CHECK CONSTRAINT [FK_SOURCES_EVENT_CONFIGURATIONS]", ConStr, false);

                // Stored procedures are created only after the final schema is in place. The
                // provider-specific script runs with continueOnError true, so its failing batches
                // are skipped.
                ExecuteSQLScriptFile(Path.Combine(sqlScriptPath, "createprocedures.sql"), sqlInstance, databaseName, DBLoginID, DBLoginPass, false);
                ExecuteSQLScriptFile(Path.Combine(sqlScriptPath, "createProviderSpecific.sql"), sqlInstance, databaseName, DBLoginID, DBLoginPass, true);

                DBInstallControl.progress = 95;
                con.Close();

                DBInstallControl.progress = 100;
                #endregion
            }
            catch (Exception ex)
            {
                // Statements that already ran stay applied, because each one executes on its own
                // connection with no surrounding transaction.
                MessageBox.Show(Resource.DBUpdate22Fail + NewLine + ex.Message, VersionConstants.ProductNameFull, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Applies four incremental scripts in a fixed order, each with continueOnError true, so
        /// failing batches inside them are skipped rather than stopping the update. Only
        /// SqlException is caught here. Other exceptions, such as a missing script file, propagate
        /// to the caller. Progress goes 10, 20, 30, 40 and then 80 before the connection string is
        /// saved.
        /// </summary>
        public static bool UpdateDatabase(string sqlInstance, string databaseName, DatabaseInstallationControl DBInstallControl)
        {
            string sqlScriptPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            sqlScriptPath = Path.Combine(sqlScriptPath, "DatabaseInstaller/SQL");

            DBInstallControl.progress = 10;

            try
            {
                ExecuteSQLScriptFile(Path.Combine(sqlScriptPath, "25bTo25c.sql"), sqlInstance, databaseName, DBInstallControl.DBLoginID, DBInstallControl.DBPassword, true);
            }
            catch (SqlException ex)
            {
                MessageBox.Show(Resource.UpdateDatabase + NewLine + ex.Message);
                return false;
            }
            DBInstallControl.progress = 20;
            try
            {
                ExecuteSQLScriptFile(Path.Combine(sqlScriptPath, "DBCleanup.sql"), sqlInstance, databaseName, DBInstallControl.DBLoginID, DBInstallControl.DBPassword, true);
            }
            catch (SqlException ex)
            {
                MessageBox.Show(Resource.UpdateDatabase + NewLine + ex.Message);
                return false;
            }
            DBInstallControl.progress = 30;
            try
            {
                ExecuteSQLScriptFile(Path.Combine(sqlScriptPath, "25fTo25g.sql"), sqlInstance, databaseName, DBInstallControl.DBLoginID, DBInstallControl.DBPassword, true);
            }
            catch (SqlException ex)
            {
                MessageBox.Show(Resource.UpdateDatabase + NewLine + ex.Message);
                return false;
            }
            DBInstallControl.progress = 40;
            try
            {
                ExecuteSQLScriptFile(Path.Combine(sqlScriptPath, "25gTo25h.sql"), sqlInstance, databaseName, DBInstallControl.DBLoginID, DBInstallControl.DBPassword, true);
            }
            catch (SqlException ex)
            {
                MessageBox.Show(Resource.UpdateDatabase + NewLine + ex.Message);
                return false;
            }
            DBInstallControl.progress = 80;

            if (!InsertConnectionString(sqlInstance, databaseName, DBInstallControl.DBLoginID, DBInstallControl.DBPassword))
            {
                return false;
            }

            DBInstallControl.progress = 100;

            return true;
        }

        /// <summary>
        /// Moves the application's data and log files out of every SQL Server instance folder found
        /// under Program Files. For example, MSSQL.1\MSSQL\Data\VideoOS_Transact.mdf goes to
        /// MSSQL.1\MSSQL\Data\TransactBackup\. Instances without the data file are left untouched.
        /// Any exception shows a message and returns false.
        /// </summary>
        public static bool MoveOldDB()
        {
            try
            {
                string dbfile = @"VideoOS_Transact.mdf";
                string logfile = @"VideoOS_Transact_log.LDF";

                // GetFolderPath resolves ProgramFiles according to the process bitness, and
                // GetDirectories throws when the Microsoft SQL Server folder is absent, which ends
                // in a false return.
                string[] dirs = Directory.GetDirectories(Environment.GetFolderPath(SpecialFolder.ProgramFiles) + @"\Microsoft SQL Server", "MSSQL.*");
                foreach (string path in dirs)
                {
                    String datapath = path + @"\MSSQL\Data\";
                    string backuppath = datapath + @"TransactBackup\";

                    if (File.Exists(datapath + dbfile))
                    {
                        if (Directory.Exists(backuppath))
                        {
                            // An existing backup folder is deleted with its contents first, so
                            // only the most recent move is kept.
                            Directory.Delete(backuppath, true);
                        }
                        Directory.CreateDirectory(backuppath);
                        File.Move(datapath + dbfile, backuppath + dbfile);
                        // The log file is moved after the data file. If this move throws, the data
                        // file has already been moved into the backup folder.
                        File.Move(datapath + logfile, backuppath + logfile);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(Resource.DBMoveOldFail + NewLine + e.Message, VersionConstants.ProductNameFull, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Wraps SaveAndEncryptConnectionString so that callers only test a boolean. Any exception
        /// is shown to the user and reported as false.
        /// </summary>
        private static bool InsertConnectionString(string dbSourceName, string dbName, string dbUser, string dbPass)
        {
            try
            {
                TransactDbConnectionManager.SaveAndEncryptConnectionString(dbSourceName, dbName, dbUser, dbPass);
            }
            catch (Exception e)
            {
                MessageBox.Show(Resource.DBSetConnectStrFail + NewLine + e.Message, VersionConstants.ProductNameFull, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Formats the four connection parts into a connection string and delegates to the
        /// string-based overload.
        /// </summary>
        private static void ExecuteSQL(string sql, string serverName, string databaseName, string userName, string password, bool continueOnError)
        {
            ExecuteSQL(sql, TransactDbConnectionManager.FormatConnection(serverName, databaseName, userName, password), continueOnError);
        }

        /// <summary>
        /// Runs one statement on a connection of its own and closes it afterwards. When
        /// continueOnError is false, a failure is rethrown as an ApplicationException that carries
        /// the statement text and the underlying cause.
        /// </summary>
        private static void ExecuteSQL(string sql, string connectionstring, bool continueOnError)
        {
            SqlConnection conn = new SqlConnection();
            conn.ConnectionString = connectionstring;

            // Tries to connect up to 1000 times with a 500 ms pause each time, which is roughly 8
            // minutes at most. This covers a server that is still starting or a database that was
            // just created or dropped. If every attempt fails, the loop ends without an exception,
            // and the last connection error is reported when ExecuteNonQuery fails on the closed
            // connection.
            Exception connectError = null;
            for (int i = 0; i < 1000; i++)
            {

                try
                {
                    conn.Open();
                    // Switching to the database already named in the connection string is part of
                    // each attempt, so a database that accepts the login but cannot yet be used is
                    // retried like a failed Open.
                    conn.ChangeDatabase(conn.Database);
                    connectError = null;
                    break; // got connection, no error
                }
                catch (Exception e)
                {
                    connectError = e;
                    // close open connections
                    conn.Close();
                    // Sleep quite a while to let SQL server free resources
                    Thread.Sleep(500);
                    continue;
                }
            }

            // No transaction is set on the command, and the default command timeout applies to
            // each statement.
            SqlCommand command = new SqlCommand(sql);
            command.Connection = conn;
            try
            {
                command.ExecuteNonQuery();
            } catch (Exception e)
            {
                // With continueOnError true, every execution error is discarded, including the one
                // caused by a connection that never opened.
                if (!continueOnError)
                {
                    // The connection error is preferred because, when all attempts failed, the
                    // execute error would only report a closed connection.
                    Exception cause = connectError ?? e;
                    string msg = "SQL statement failed:\n\n"+sql+"\n\nWith message:\n\n"+cause.Message;
                    ApplicationException ex = new ApplicationException(msg, cause);
                    throw ex;
                }
            }
            finally
            {
                // The connection is closed in every outcome, so each call leaves nothing open.
                if (conn.State == ConnectionState.Open)
                    conn.Close();
            }
        }

        /// <summary>
        /// Splits a script into batches at GO separators and runs each batch through ExecuteSQL.
        /// The nearest of "GO\r", "\nGO" and "\rGO" in an upper-cased copy marks the cut, and three
        /// characters are skipped past it. Trace for "A\r\nGO\r\nB": "\nGO" is found at 2 and is
        /// earlier than "GO\r" at 3, so the batch is "A\r". The rest, "\r\nB", loses its leading
        /// line break, and "B" runs as the last batch.
        /// </summary>
        private static void ExecuteSQLScript(string SQL, string serverName, string databaseName, string userName, string password, bool continueOnError)
        {
            string remainingSQL = SQL;

            while (remainingSQL != "")
            {
                string statement;
                int posGo = remainingSQL.ToUpper().IndexOf("GO\r");
                // A candidate replaces posGo when it is found earlier, or when nothing was found
                // so far. Without the -1 test, a missing match would win every comparison.
                if (remainingSQL.ToUpper().IndexOf("\nGO") < posGo && remainingSQL.ToUpper().IndexOf("\nGO") != -1 || posGo == -1)
                    posGo = remainingSQL.ToUpper().IndexOf("\nGO");
                if (remainingSQL.ToUpper().IndexOf("\rGO") < posGo && remainingSQL.ToUpper().IndexOf("\rGO") != -1 || posGo == -1)
                    posGo = remainingSQL.ToUpper().IndexOf("\rGO");
                    
                if (posGo != -1)
                {
                    // Cuts at the separator. A line break left in front of it stays in the batch,
                    // which is harmless to the server.
                    statement = remainingSQL.Substring(0, posGo);
                    // A leading line break is trimmed from the batch.
                    if (statement.StartsWith("\r\n", StringComparison.Ordinal))
                        statement = statement.Substring(2);
                    // Skipping three characters removes the GO together with the line break on one
                    // side of it. A separator at the very end leaves an empty remainder, which
                    // ends the loop.
                    remainingSQL = remainingSQL.Substring(posGo + 3);
                    if (remainingSQL.Length > 2 && remainingSQL.Substring(0,2) == "\r\n")
                        remainingSQL = remainingSQL.Substring(2);
                }
                else
                {
                    statement = remainingSQL;
                    remainingSQL = "";
                }

                // Remove comments
                posGo = statement.IndexOf("/*");
                if (posGo != -1)
                {
                    statement = statement.Substring(0, posGo) + statement.Substring(statement.IndexOf("*/") + 2);
                    if (statement.StartsWith("\r\n", StringComparison.Ordinal))
                        statement = statement.Substring(2);
                }


                // Batches holding only whitespace, such as the text after a final GO, are never
                // sent.
                if (statement.Trim() != "")
                    ExecuteSQL(statement,  serverName , databaseName , userName , password , continueOnError );
            }
        }

        /// <summary>
        /// Reads the whole file, detecting its encoding from a byte order mark, and passes the text
        /// to ExecuteSQLScript. A missing file throws before any SQL runs. Batches before a failing
        /// one stay applied, because each batch runs on its own connection.
        /// </summary>
        public static void ExecuteSQLScriptFile(string filename, string serverName, string databaseName, string userName, string password, bool continueOnError)
        {
            string SQL;

            using (StreamReader sr = new StreamReader(filename, true))
            {
                SQL = sr.ReadToEnd();
            }

            ExecuteSQLScript(SQL, serverName, databaseName, userName, password, continueOnError);
        }

        #endregion
    }
}
