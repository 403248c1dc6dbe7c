namespace VideoOS.Transact.Reader
{
    using System;
    using System.Data.SqlClient;
    using System.Data;

    using VideoOS.Transact.Data;

    /// <summary>
    /// Implements the ITransactReader interface
    /// Reads transactions and receipts.
    /// </summary>
    public class TransactReader : MarshalByRefObject, ITransactReader
    {
        ITransactServer _server;

        /// <summary>
        /// Gets the reference to the actual transact server
        /// providing the information to display as transactions
        /// </summary>
        public ITransactServer server
        {
            get { return _server; }
        }

        /// <summary>
        /// Read transactions and receipts for a give set of parameters.
        /// </summary>
        /// <param name="sourceId">The id of the source for which to fetch transactions and receipts</param>
        /// <param name="start">The time from when to fetch data</param>
        /// <param name="end">The time up until when to fetch data</param>
        /// <param name="maxRows">The maximum amount of rows to fetch - do not use for normal applications as this has huge memory and performance impact</param>
        /// <returns>A set of transactions and receipts from the parameters in the call</returns>
        public ITransactReaderReturn ReadForSource(Guid sourceId, DateTime start, DateTime end, int maxRows)
        {
            TransactReaderReturn ret = null;

            try
            {
                ret = new TransactReaderReturn();

                DataSet ds = FetchLines(sourceId, start, end, maxRows);
                
                MoveLines(ds, ret);
            }
            catch (Exception ex)
            {
                ret = null;
                TransactLogger.LogException("Failed to fetch receipt", ex);
            }
            return ret;
        }

        /// <summary>
        /// Reads transactions and receipts for a single day.
        /// </summary>
        /// <param name="sourceId">The id of the source for which to fetch transactions and receipts</param>
        /// <param name="day">The date from when to fetch transactions and receipts (only the date part of the Datetime structure is relevant)</param>
        /// <param name="maxRows">The maximum amount of rows to fetch - do not use for normal applications as this has huge memory and performance impact</param>
        /// <returns>A set of transactions and receipts from the parameters in the call</returns>
        public ITransactReaderReturn ReadOneDayForSource(Guid sourceId, DateTime day, int maxRows)
        {
            DateTime start = new DateTime(day.Year, day.Month, day.Day);

            TimeSpan span = new TimeSpan(0,23,59,59,997);

            DateTime end = start + span;

            ITransactReaderReturn ret = ReadForSource(sourceId, start, end, maxRows);

            return ret;
        }

        /// <summary>
        /// Read the receipt lines with their time stamps.
        /// </summary>
        /// <param name="sourceId">The id of the source for which to fetch transactions and receipts</param>
        /// <param name="start">The time from when to fetch data</param>
        /// <param name="end">The time up until when to fetch data</param>
        /// <param name="maxRows">The maximum amount of rows to fetch - do not use for normal applications as this has huge memory and performance impact</param>
        /// <returns>A set of receipt lines from the parameters in the call</returns>
        public ITransactReaderLines ReadLinesFlat(Guid sourceId, DateTime start, DateTime end, int maxRows)
        {
            ITransactReaderLines ret = null;

            try
            {
                ret = new TransactReaderLines();

                DataSet ds = FetchLines(sourceId, start, end, maxRows);

                MoveLinesFlat(ds, ret);
            }
            catch (Exception ex)
            {
                ret = null;
                TransactLogger.LogException("Failed to fetch receipt-lines", ex);
            }
            return ret;
        }

        /// <summary>
        /// Read the receipt lines from a base time to a number of subsequent (or previous) lines
        /// </summary>
        /// <param name="sourceId">The id of the source for which to fetch transactions and receipts</param>
        /// <param name="baseTime">The time from when to fetch data - from or up until this point, depending on the MaxLines</param>
        /// <param name="maxLines">The maximum amount of rows to fetch.  If positive this is subsequent entries, otherwise previous data</param>
        /// <returns>A set of receipt lines from the parameters in the call</returns>
        public ITransactReaderLines ReadLinesFromTime(Guid sourceId, DateTime baseTime, int maxLines)
        {
            ITransactReaderLines ret = null;

            try
            {
                ret = new TransactReaderLines();

                DataSet ds = FetchinesFromTime(sourceId, baseTime, maxLines);

                bool backwards = (maxLines < 0);
                MoveLinesFlat(ds, ret, baseTime, backwards);
            }
            catch (Exception ex)
            {
                ret = null;
                TransactLogger.LogException("Failed to fetch receipt-lines", ex);
            }
            return ret;
        }

        /// <summary>
        /// Read the receipt lines from a base line to a number of subsequent (or previous) lines
        /// </summary>
        /// <param name="lineId">The id of the line from where to fetch data - from or up until this point, depending on the MaxLines</param>
        /// <param name="maxLines">The maximum amount of rows to fetch.  If positive this is subsequent entries, otherwise previous data</param>
        /// <returns>A set of receipt lines from the parameters in the call</returns>
        public ITransactReaderLines ReadLinesFromPosition(int lineId, int maxLines)
        {
            ITransactReaderLines ret = null;

            try
            {
                ret = new TransactReaderLines();

                DataSet ds = FetchinesFromPosition(lineId, maxLines);

                bool backwards = (maxLines < 0);
                MoveLinesFlat(ds, ret, lineId, backwards);
            }
            catch (Exception ex)
            {
                ret = null;
                TransactLogger.LogException("Failed to fetch receipt-lines", ex);
            }
            return ret;
        }


        /// <summary>
        /// Get lines for a specified source before a specified time
        /// </summary>
        /// <param name="sourceId">The id of the source for which to fetch lines</param>
        /// <param name="baseTime">The time from when to get lines</param>
        /// <param name="maxLines">The max number of lines to get</param>
        public ITransactReaderLines GetLinesBefore(Guid sourceId, DateTime baseTime, int maxLines)
        {
            return ReadLinesFromTime(sourceId, baseTime, -1 * maxLines);
        }

        /// <summary>
        /// Get lines for a specified source after a specified time
        /// </summary>
        /// <param name="sourceId">The id of the source for which to fetch lines</param>
        /// <param name="baseTime">The time from when to get lines</param>
        /// <param name="maxLines">The max number of lines to get</param>
        public ITransactReaderLines GetLinesAfter(Guid sourceId, DateTime baseTime, int maxLines)
        {
            return ReadLinesFromTime(sourceId, baseTime, maxLines);
        }


        /// <summary>
        /// Get lines for a specified source before the given line position
        /// </summary>
        /// <param name="sourceId">The id of the source for which to fetch lines</param>
        /// <param name="lineId">The id of the start line</param>
        /// <param name="maxLines">The max number of lines to get</param>
        public ITransactReaderLines GetLinesBefore(Guid sourceId, int lineId, int maxLines)
        {
            return ReadLinesFromPosition(lineId, -1 * maxLines);
        }

        /// <summary>
        /// Get lines for a specified source after the given line position
        /// </summary>
        /// <param name="sourceId">The id of the source for which to fetch lines</param>
        /// <param name="lineId">The id of the start line</param>
        /// <param name="maxLines">The max number of lines to get</param>
        public ITransactReaderLines GetLinesAfter(Guid sourceId, int lineId, int maxLines)
        {
            ITransactReaderLines ret = new TransactReaderLines();

                    DateTime timeBuffer;
                    int lastPos = _server.GetLastValuesForSource(sourceId, out timeBuffer);
                    if (lastPos > lineId)
                        ret = ReadLinesFromPosition(lineId, maxLines);

            
            return ret;
        }


        /// <summary>
        /// Get list of the sources that are available on this server
        /// </summary>
        /// <returns>A list of sources</returns>
        public ITransactSources ReadSources()
        {
            TransactDbHandler TransactDbHandler = new TransactDbHandler();
            TransactSources sources = new TransactSources();

            try
            {
                // Create sqlcommand 
                SqlCommand sqlCommand = TransactDbHandler.CreateProcedureCommand("mst_sp_FetchSources");

                // Fetch and add to the collection
                DataSet dsSources = TransactDbHandler.ExecuteFetch(sqlCommand);
                if (dsSources != null)
                {
                    DataTable table = dsSources.Tables[0];
                    if (table != null)
                    {
                        DataRowCollection rows = table.Rows;
                        int numSources = rows.Count;
                        for (int i = 0; i < numSources; i++)
                        {
                            DataRow row = rows[i];
                            string name = (string)row["name"];
                            Guid id = (Guid)row["id"];
                            int comId = (int)row["comId"];

                            TransactSource newSource = new TransactSource(id, comId, name, null);

                            sources.Add(newSource);
                        }
                    }
                }

            }
            catch (Exception exc)
            {
                sources = null;
                TransactLogger.LogException("Failed to fetch sources", exc);
            }

            return sources;
        }


        /// <summary>
        /// Get Transaction lines cached on the server for realtime display
        /// </summary>
        /// <param name="sourceId">Source id</param>
        /// <param name="maxLines">Maximum number of lines to return</param>
        /// <param name="lastTimeStamp">Timestamp for last received transaction line</param>
        /// <param name="lastLineId">Lineid for the last line received</param>
        public ITransactReaderLines GetLiveLines(Guid sourceId, int maxLines, DateTime lastTimeStamp, int lastLineId)
        {
            ITransactReaderLines ret = null;

            try
            {
                IInternalTransactServer internalServer = _server as IInternalTransactServer;
                ret = internalServer.GetCachedTransactionLines(sourceId, maxLines);
            }
            catch (Exception ex)
            {
                ret = new TransactReaderLines();
                TransactLogger.LogException("Failed to fetch sources", ex);
            }

            return ret;
        }

        /// <summary>
        /// This method is provided to provide a method to execute simple SQL queries and return the result as a 
        /// dataset.   IT IS NOT INTENDED AS PART OF FINAL API, but is provided for debugging purposes
        /// Note that there are obviously SQL-injection issues with this way of executing SQL and it is to be used only
        /// on a secure database.
        /// </summary>
        public System.Data.DataSet GetDataSet(string query, int maxLines)
        {
            System.Data.DataSet ret;

            try
            {
                IInternalTransactServer internalServer = _server as IInternalTransactServer;
                ret = internalServer.GetDataSet(query, maxLines);
            }
            catch (Exception ex)
            {
                ret = new System.Data.DataSet();
                TransactLogger.LogException("Failed to perform GetDataSet query", ex);
            }

            return ret;
        }


        public virtual DataSet FetchLines(Guid sourceId, DateTime start, DateTime end, int maxRows)
        {
            DataSet ds = null;

            TransactDbParameter sourceParameter = new TransactDbParameter("@sourceid", sourceId);
            TransactDbParameter startParameter = new TransactDbParameter("@fromtime", start);
            TransactDbParameter endParameter = new TransactDbParameter("@totime", end);
            TransactDbParameter maxTransactionsParameter = new TransactDbParameter("@maxtransactions", maxRows);

            TransactDbParameter[] parameters = new TransactDbParameter[4] { sourceParameter, startParameter, endParameter, maxTransactionsParameter };

            TransactDbHandler TransactDbHandler = new TransactDbHandler();
            SqlCommand sqlCommand = TransactDbHandler.CreateProcedureCommand("mst_sp_FetchReceipts", parameters);
            sqlCommand.CommandTimeout = 10*60;

            ds = TransactDbHandler.ExecuteFetch(sqlCommand);

            return ds;
        }

        protected virtual DataSet FetchinesFromTime(Guid sourceId, DateTime baseTime, int maxLines)
        {
            DataSet ds = null;

            // if basetime is out of range where sqlserver 2000 fails (datetime is internally just two 4 byte ints), back it up to something reasonable
            DateTime NinteenFiftyThree = new DateTime(1753, 1, 1, 0, 0, 0);
            if (baseTime < NinteenFiftyThree)
                baseTime = NinteenFiftyThree;

            // Map params
            TransactDbParameter sourceParameter = new TransactDbParameter("@sourceid", sourceId);
            TransactDbParameter startParameter = new TransactDbParameter("@fromtime", baseTime);
            TransactDbParameter maxLinesParameter = new TransactDbParameter("@maxlines", maxLines);

            // Array for all params
            TransactDbParameter[] parameters = new TransactDbParameter[3] { sourceParameter, startParameter, maxLinesParameter };

            // Create sqlcommand 
            TransactDbHandler TransactDbHandler = new TransactDbHandler();
            SqlCommand sqlCommand = TransactDbHandler.CreateProcedureCommand("mst_sp_FetchLinesFromTime", parameters);


            ds = TransactDbHandler.ExecuteFetch(sqlCommand);

            return ds;
        }


        protected virtual DataSet FetchinesFromPosition(int lineId, int maxLines)
        {
            DataSet ds = null;


            // Map params
            TransactDbParameter lineParameter = new TransactDbParameter("@lineId", lineId);
            TransactDbParameter maxLinesParameter = new TransactDbParameter("@maxlines", maxLines);

            // Array for all params
            TransactDbParameter[] parameters = new TransactDbParameter[2] { lineParameter, maxLinesParameter };

            // Create sqlcommand 
            TransactDbHandler TransactDbHandler = new TransactDbHandler();
            SqlCommand sqlCommand = TransactDbHandler.CreateProcedureCommand("mst_sp_FetchLinesFromPosition", parameters);


            ds = TransactDbHandler.ExecuteFetch(sqlCommand);

            return ds;
        }




        public virtual void MoveLines(DataSet ds, ITransactReaderReturn transactReaderReturn)
        {
            if (ds.Tables.Count != 1)
                return;

            int lastTransactionId = -1;

            DataTable table = ds.Tables[0];

            int count = table.Rows.Count;
            TransactReaderTransaction transaction = null;

            for (int transNum = 0; transNum < count; transNum++)
            {
                DataRow row = table.Rows[transNum];

                int transactionId = (int)row["transactionId"];

                Guid sourceId = (Guid)row["sourceid"];

                int lineId = (int)row["LineId"];

                if (transactionId != lastTransactionId)
                {
                    transaction = new TransactReaderTransaction(transactionId, sourceId);
                    transactReaderReturn.Transactions.Add(transaction);
                    lastTransactionId = transactionId;
                }
                int lineNumber = (int)row["LineNumber"];
                DateTime timeStamp = (DateTime)row["linetime"];
                string lineType = (string)row["linetype"];
                TransactReaderLineType type = (TransactReaderLineType)Enum.Parse(typeof(TransactReaderLineType), lineType, true);
                string text = (string)row["ReceiptText"];
                TransactReaderLine line = new TransactReaderLine(lineId, text, timeStamp, transactionId, lineNumber, type);
                transaction.Lines.Add(line);
            }
        }

        protected virtual void MoveLinesFlat(DataSet ds, ITransactReaderLines lines)
        {
            if (ds.Tables.Count != 1)
                return;

            DataTable table = ds.Tables[0];

            int lineCount = table.Rows.Count;

            for (int lineNum = 0; lineNum < lineCount; lineNum++)
            {
                DataRow row = table.Rows[lineNum];
                TransactReaderLine line = MakeLine(row);
                lines.Add(line);
            }
        }

        protected virtual void MoveLinesFlat(DataSet ds, ITransactReaderLines lines, DateTime baseTime, bool backwords)
        {
            if (ds.Tables.Count != 1)
                return;

            DataTable table = ds.Tables[0];

            int lineCount = table.Rows.Count;
            int lineNum = 0;
            bool atBaseTime = false;

            for (int i = 0; i < lineCount; i++)
            {
                if (backwords)
                    lineNum = lineCount - 1 - i;
                else
                    lineNum = i;

                DataRow row = table.Rows[lineNum];
                TransactReaderLine line = MakeLine(row);

                if (!atBaseTime)
                {
                    if (backwords)
                        atBaseTime = line.TimeStamp <= baseTime;
                    else
                        atBaseTime = line.TimeStamp >= baseTime;

                    if (!atBaseTime)
                        continue;
                }

                lines.Add(line);
            }
        }


        protected virtual void MoveLinesFlat(DataSet ds, ITransactReaderLines lines, int baseLineId, bool backwords)
        {
            if (ds.Tables.Count != 1)
                return;

            DataTable table = ds.Tables[0];

            int lineCount = table.Rows.Count;

            for (int lineNum = 0; lineNum < lineCount; lineNum++)
            {
                DataRow row = table.Rows[lineNum];
                TransactReaderLine line = MakeLine(row);

                if (backwords)
                    lines.Insert(0, line);
                else
                    lines.Add(line);
            }
        }


        private TransactReaderLine MakeLine(DataRow r)
        {
            int transactionId = (int)r["transactionId"];
            int lineNumber = (int)r["LineNumber"];
            int lineId = (int)r["LineId"];
            DateTime timeStamp = (DateTime)r["linetime"];
            string lineType = (string)r["linetype"];
            TransactReaderLineType type = (TransactReaderLineType)Enum.Parse(typeof(TransactReaderLineType), lineType, true);
            string text = (string)r["ReceiptText"];
            TransactReaderLine line = new TransactReaderLine(lineId, text, timeStamp, transactionId, lineNumber, type);
            return line;
        }


        public TransactReader(ITransactServer server)
        {
            _server = server;
        }

        /// <summary>
        /// Constructor for remoting access
        /// </summary>
        public TransactReader()
            : this(null)
        {
        }
    }
}
