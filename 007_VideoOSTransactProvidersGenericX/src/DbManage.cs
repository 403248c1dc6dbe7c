namespace VideoOS.Transact.Providers.GenericXml
{
  using System;
  using System.IO;
  using System.Reflection;
  using System.Data;
  using System.Data.SqlClient;
  using VideoOS.Transact;
  using VideoOS.Transact.Data;
  using VideoOS.Transact.Reader;
  using System.Xml;

  /// <summary>
  /// Static singleton helper class for the XML provider to
  /// manage database inserts and updates
  /// </summary>
  public static class DbManage
  {
    private const string _insertEventStmt = "INSERT INTO dbo.GenericXmlInfo (TransactionLineId, Xml, Data) VALUES (@TransactionLineId, @Xml, @Data)";
    private const string _fetchEventStmt = "SELECT Xml, Data FROM dbo.GenericXmlInfo WHERE TransactionLineId = @TransactionLineId";
    private const string _fetchXsdStmt = "SELECT propertyvalue FROM dbo.SOURCE_CONFIG_DETAILS WHERE ConfigurationId = @ConfigurationId AND propertyname='Xsd'";
    private const string _fetchMaxLineId = "SELECT MAX(LineNumber) FROM dbo.TRANSACTION_LINES WHERE SourceId = @SourceId AND TransactionId = @TransactionId";


    // Private server implementation
    private static ITransactServer Server { get { return TransactServer.GetInstance(); } }

    private static void ExecuteSQL(string stmt)
    {
      SqlConnection conn = CreateConnection();
      SqlCommand cmd = new SqlCommand(stmt, conn);
      cmd.CommandType = CommandType.Text;
      try
      {
        conn.Open();
        cmd.ExecuteNonQuery();
      }
      finally
      {
        if (conn != null && conn.State != ConnectionState.Closed) conn.Close();
      }
    }

    private static SqlConnection CreateConnection()
    {
      string connectionString = TransactDbConnectionManager.ConnectionString;
      SqlConnection conn = new SqlConnection(connectionString);
      return conn;
    }

    // Executes a script, with support for GO statements at the beginning of a line
    private static void ExecuteSQLScript(string SQL)
    {
      // Handle any "GO" statements by breaking the scripts into segments
      string Working = SQL;
      while (Working != "")
      {
        string Line;
        int I = Working.ToUpper().IndexOf("GO\r");
        if ((Working.ToUpper().IndexOf("\nGO") < I && Working.ToUpper().IndexOf("\nGO") != -1) || I == -1)
          I = Working.ToUpper().IndexOf("\nGO");
        if ((Working.ToUpper().IndexOf("\rGO") < I && Working.ToUpper().IndexOf("\rGO") != -1) || I == -1)
          I = Working.ToUpper().IndexOf("\rGO");

        if (I != -1)
        {
          Line = Working.Substring(0, I);
          if (Line.StartsWith("\r\n"))
            Line = Line.Substring(2);

          Working = Working.Substring(I + 3);
          if (Working.Length > 2)
            if (Working.Substring(0, 2) == "\r\n")
              Working = Working.Substring(2);
        }
        else
        {
          Line = Working;
          Working = "";
        }

        // Remove any comments
        I = Line.IndexOf("/*");
        if (I != -1)
        {
          Line = Line.Substring(0, I) + Line.Substring(Line.IndexOf("*/") + 2);
          if (Line.StartsWith("\r\n"))
            Line = Line.Substring(2);
        }

        // Execute Single GO Statement
        if (Line.Trim() != "")
          ExecuteSQL(Line);
      }
    }

    private static void ExecuteSQLScriptFile(string filename)
    {
      string sql;

      using (StreamReader sr = new StreamReader(filename, true))
      {
        sql = sr.ReadToEnd();
      }

      ExecuteSQLScript(sql);
    }

    private static string MakeAbsPath(string fileName)
    {
      // Ensures a relative filepath is made absolute to the location of the assembly
      Assembly transact = Assembly.GetExecutingAssembly();
      string path = transact.Location;
      path = Path.GetDirectoryName(path);
      path = Path.Combine(path, fileName);
      return path;
    }

    // Public interface
    /// <summary>
    /// Create the Generic_Xml table in the Transact database
    /// </summary>
    public static void CreateGenericXmlTable()
    {
      // Create Generic Xml table
      try
      {
        ExecuteSQLScriptFile(MakeAbsPath("DbUpdate.sql"));
      }
      catch (Exception e)
      {
        throw new Exception(Resources.CreateTableFailed + Environment.NewLine + Environment.NewLine + e.Message);
      }
    }

    /// <summary>
    /// Drop the Generic_Xml table in the Transact database
    /// NO EXCEPTION IS THROWN IF THE TABLE WAS NOT DROPPED - THE EXCEPTION IS LOGGED ONLY
    /// </summary>
    public static void DropGenericXmlTable()
    {
      // drop Generic Xml table
      try
      {
        ExecuteSQLScriptFile(MakeAbsPath("DbCleanup.sql"));
      }
      catch (Exception e)
      {
        TransactLogger.LogException(e);
      }
    }

    // db insert functionallity for sending to xml tables

    internal static bool validId(Guid sourceId, string id)
    {
      if (id == "") return false;

      // test if transId is valid
      TransactDbParameter p_sourceId = new TransactDbParameter("SourceId", sourceId);
      TransactDbParameter p_transId = new TransactDbParameter("TransactionId", int.Parse(id));
      TransactDbParameter[] paramCollection = new TransactDbParameter[] { p_sourceId, p_transId };
      TransactDbHandler handler = new TransactDbHandler();

      SqlCommand cmd = handler.CreateTextCommand(_fetchMaxLineId, paramCollection);
      DataSet result = handler.ExecuteFetch(cmd);
      if (result.Tables[0].Rows[0].IsNull(0)) return false;
      return true;
    }

    // insert into transaction_lines - this method is thread safe on the ITransactServer interface
    internal static int InsertTransLine(Guid sourceId, DateTime dt, string xmlText, ref int tId)
    {
      int lId = -1;

      // Check the source is running - otherwise insert is not allowed!
      ITransactSources srcs = Server.Sources;
      if (Server.GetSourceState(srcs.GetById(sourceId)) != SourceState.Running)
      {
        TransactLogger.LogWarning(string.Format("Failed to insert Transline: Source '{0}' is not running", sourceId));
        return lId;
      }

      if (tId != -1)  // dealing with an alert - transactionId already present - no need to create a new transaction
      {
        // increment maxLine ID 
        int nextId = getMaxLineId(sourceId, tId) + 1;

        lId = Server.InsertTransactionLine(sourceId, tId, nextId, dt, TransactReaderLineType.EventRaised, xmlText);
        TransactLogger.LogWarning(string.Format("Alert Inserted into transact Source '{0}' with transactId = '{1}'", sourceId, tId));
      }
      else
      {
        // insert a new transaction id
        int transId = Server.InsertTransaction(sourceId);
        if (transId > 0)
        {
          // the transaction is created without the first coupling trans id
          lId = Server.InsertTransactionLine(sourceId, transId, 1, dt, TransactReaderLineType.EventRaised, xmlText);
          tId = transId;
          TransactLogger.LogWarning(string.Format("Alert Inserted into transact Source '{0}' with transactId = '{1}'", sourceId, tId));
        }
      }

      return lId;
    }

    // insert Xml into table  - this method is thread safe on the ITransactServer interface
    internal static bool InsertEvent(int transactionLineId, string xml, byte[] data)
    {
      bool success = true;

      try
      {
        TransactDbParameter p_transactLineId = new TransactDbParameter("TransactionLineId", transactionLineId);
        TransactDbParameter p_xml = new TransactDbParameter("Xml", xml);
        object dataValue;
        if (data == null || data.Length < 1)
          dataValue = DBNull.Value;
        else
          dataValue = data;

        TransactDbParameter p_data = new TransactDbParameter("Data", DbType.Binary);
        p_data.Value = dataValue;

        TransactDbParameter[] paramCollection = new TransactDbParameter[] { p_transactLineId, p_xml, p_data };
        TransactDbHandler handler = new TransactDbHandler();

        SqlCommand cmd = handler.CreateTextCommand(_insertEventStmt, paramCollection);
        if (handler.ExecuteNonQuery(cmd) < 1)
        {
          TransactLogger.LogWarning("Failed to insert Data");
          success = false;
        }
      }
      catch(Exception e)
      {
        TransactLogger.LogException("Failed to insert Data",e);
        success = false;
      }

      return success;
    }

    private static int getMaxLineId(Guid sourceId, int transactId)
    {
      TransactDbParameter p_sourceId = new TransactDbParameter("SourceId", sourceId);
      TransactDbParameter p_transId = new TransactDbParameter("TransactionId", transactId);
      TransactDbParameter[] paramCollection = new TransactDbParameter[] { p_sourceId, p_transId };
      TransactDbHandler handler = new TransactDbHandler();

      SqlCommand cmd = handler.CreateTextCommand(_fetchMaxLineId, paramCollection);
      DataSet result = handler.ExecuteFetch(cmd);
      if (result == null)
      {
        string message = string.Format("Failed to fetch LineId for SourceId {0} and transactId {1}", sourceId, transactId);
        TransactLogger.LogWarning(message);
        throw new InvalidOperationException(message);
      }

      DataRow row = result.Tables[0].Rows[0];
      return int.Parse(row[0].ToString());
    }

    // fetch the Xml data from the db
    private static DataSet FetchEventData(int transactionLineId)
    {
      TransactDbParameter p_transactionLineId = new TransactDbParameter("TransactionLineId", transactionLineId);
      TransactDbParameter[] paramCollection = new TransactDbParameter[] { p_transactionLineId };
      TransactDbHandler handler = new TransactDbHandler();

      SqlCommand cmd = handler.CreateTextCommand(_fetchEventStmt, paramCollection);
      DataSet result = handler.ExecuteFetch(cmd);
      if (result == null)
      {
        TransactLogger.LogWarning(string.Format("Failed to fetch GenericXml event for TransactionLineId {0}", transactionLineId));
      }

      return result;
    }

    // fetch the Xsd of a configuration from the db (null when it has none)
    internal static string FetchXsd(Guid configurationId)
    {
      TransactDbParameter p_configurationId = new TransactDbParameter("ConfigurationId", configurationId);
      TransactDbParameter[] paramCollection = new TransactDbParameter[] { p_configurationId };
      TransactDbHandler handler = new TransactDbHandler();

      SqlCommand cmd = handler.CreateTextCommand(_fetchXsdStmt, paramCollection);
      DataSet result = handler.ExecuteFetch(cmd);
      if (result == null || result.Tables.Count < 1 || result.Tables[0].Rows.Count < 1) return null;

      return result.Tables[0].Rows[0][0] as string;
    }

    /// <summary>
    /// Fetch data for display in UI
    /// </summary>
    /// <param name="transactionLineId"></param>
    /// <returns></returns>
    public static byte[] FetchEventImage(int transactionLineId)
    {
      DataSet result = FetchEventData(transactionLineId);
      if (result == null) return null;

      // the evendID is not found
      if (result.Tables.Count < 1 || result.Tables[0].Rows.Count < 1) return new byte[0];

      DataRow row = result.Tables[0].Rows[0];

      byte[] data = row["Data"] as byte[];
      return data;
    }
  }
}
