using System;
using System.Data;
using System.Data.SqlClient;
using VideoOS.Transact;

namespace VideoOS.Transact.Data
{
    /// <summary>
    /// The TransactDbHandler handles all database access
    /// </summary>
    public class TransactDbHandler : MarshalByRefObject
    {
        private SqlConnection _connection = null;
        private int _openCounter = 0;

        

        /// <summary>
        /// Open and return Connection
        /// </summary>
        /// <returns></returns>
        public SqlConnection Connection
        {
            get 
            {
                if (_connection == null)
                    _connection = TransactDbConnectionManager.GetConnection();
                return _connection;
            }
            set 
            { 
                TransactDbConnectionManager.CloseConnection(_connection);
                _connection = value;
            }
            
        }

        /// <summary>
        /// Opens the connection to the Transact Store
        /// </summary>        
        public Boolean OpenConnection()
        {
            bool result = false;
            lock (Connection)
            {
                result = TransactDbConnectionManager.OpenConnection(Connection);
                if (result) _openCounter++;
            }
            return result;
        }

        /// <summary>
        /// Close the connection to the Transact Store
        /// </summary>        
        public void CloseConnection()
        {
            lock (Connection)
            {
                if (_openCounter > 0)
                    _openCounter--;
                if (_openCounter == 0)
                    TransactDbConnectionManager.CloseConnection(Connection);
            }
        }

        /// <summary>
        /// Execute a fetch
        /// </summary>
        /// <param name="cmd">Fetch command</param>
        /// <returns>DataSet with results</returns>
        public DataSet ExecuteFetch(SqlCommand cmd)
        {
            
            DataSet dataSet = new DataSet();
            try
            {
                OpenConnection();
                SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                adapter.Fill(dataSet);                            
            }
            catch (Exception ex)
            {
                string msg = "Failed to open DataBase connection";
                TransactLogger.LogException(msg, ex);
                TransactLogger.LogAudit(msg);
                dataSet = null;
            }
            finally
            {
                CloseConnection();
            }
    
            return dataSet;
        }
        /// <summary>
        /// Execute 'Scalar' SQL query or Stored Procedure
        /// </summary>
        /// <param name="cmd">SQL command</param>
        /// <returns>A scalar object</returns>
        public object ExecuteScalar(SqlCommand cmd)
        {
            return ExecuteScalar(cmd, 60);
        }
        /// <summary>
        /// Execute 'Scalar' SQL query or Stored Procedure
        /// </summary>
        /// <param name="cmd">SQL command</param>
        /// <param name="timeout">timeout in seconds</param>
        /// <returns>A scalar object</returns>
        public object ExecuteScalar(SqlCommand cmd, int timeout)
        {
            object result = null;
            try
            {
                OpenConnection();
                cmd.CommandTimeout = timeout;
                result = cmd.ExecuteScalar();
            }
            catch (Exception ex)
            {
                TransactLogger.LogException("ExecuteScalar() Failed", ex);
                result = null;
            }
            finally
            {
                CloseConnection();
            }
            return result;
        }
        /// <summary>
        /// Execute NonQuery SQL command or Stored Procedure
        /// </summary>
        /// <param name="cmd">SQL command</param>
        /// <returns>Number of updated rows</returns>
        public int ExecuteNonQuery(SqlCommand cmd)
        {
            int i = -1;
            try
            {
                OpenConnection();                
                i = cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                 TransactLogger.LogException("ExecuteNonQuery() Failed", ex);
                 i= -1; 
            }
            finally
            {
                CloseConnection();
            }
            return i;
        }

        /// <summary>
        /// Execute a 'reader' type of SQL Query.
        /// </summary>
        /// <param name="cmd">SQL Command</param>
        /// <returns>SqlDataReader with results.</returns>
        public SqlDataReader ExecuteReader(SqlCommand cmd)
        {
            SqlDataReader result = null;
            try
            {
                OpenConnection();
                result = cmd.ExecuteReader(); 
            }
            catch (Exception ex)
            {
                TransactLogger.LogException("ExecuteReader() Failed", ex);
                result = null;
            }
            return result;            
        }

        /// <summary>
        /// Create SQL command
        /// </summary>
        /// <param name="sql">sql / stored procedure</param>
        /// <param name="parameters">parameters</param>
        /// <param name="commandType">CommandType</param>
        /// <returns>SQL command</returns>
        public SqlCommand CreateCommand(string sql, TransactDbParameter[] parameters, CommandType commandType)
        {
            SqlCommand cmd = null;
            try
            {
                cmd = new SqlCommand(sql, Connection);
                cmd.CommandType = commandType;
                if (parameters != null)
                {
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        string name = parameters[i].Name;
                        object value = parameters[i].Value;
                        DbType dbType = parameters[i].DbType;
                        SqlParameter parm = new SqlParameter(name, value);
                        if (dbType != DbType.String)
                        {
                            parm.DbType = dbType;
                        }
                        cmd.Parameters.Add(parm);
                    }
                }
            }
            catch (Exception ex)
            {
                TransactLogger.LogException("Failed to create command", ex);
                cmd = null;
            }
            return cmd;
        }

        /// <summary>
        /// Create SQL command of Procedure type with parameters.
        /// </summary>
        /// <param name="sql">sql / stored procedure</param>
        /// <param name="parameters">parameters</param>
        /// <returns>SQL command</returns>
        public SqlCommand CreateProcedureCommand(string sql, TransactDbParameter[] parameters)
        {
            return CreateCommand(sql, parameters, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Create SQL command of Procedure without parameters
        /// </summary>
        /// <param name="sql">Store procedure</param>
        /// <returns>SQL Command</returns>
        public SqlCommand CreateProcedureCommand(string sql)
        {
            return CreateProcedureCommand(sql, null);
        }

        /// <summary>
        /// CreateTextCommand
        /// </summary>
        /// <param name="sql">sql / stored procedure</param>
        /// <param name="parameters">parameters</param>
        /// <returns>SQL command</returns>
        public SqlCommand CreateTextCommand(string sql, TransactDbParameter[] parameters)
        {
            return CreateCommand(sql, parameters, CommandType.Text);
        }

        /// <summary>
        /// CreateTextCommand
        /// </summary>
        /// <param name="sql">sql / stored procedure</param>
        /// <returns>SQL command</returns>
        public SqlCommand CreateTextCommand(string sql)
        {
            return CreateTextCommand(sql, null);
        }
    }
}
