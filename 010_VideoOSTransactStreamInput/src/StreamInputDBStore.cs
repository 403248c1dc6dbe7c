using System;
using System.Collections.Generic;
using System.Threading;

using VideoOS.Transact.Data;
using VideoOS.Transact.Reader;

namespace VideoOS.Transact.StreamInput
{
    /// <summary>
    /// This class stores transaction data in the database servise
    /// Uses the TransactParser to understand how the data should be handleled (e.i. when there is a new transaction etc.)
    /// </summary>
    public class StreamInputDBStore
    {
        private StreamInputListener _listener;

        private TransactParser _parser;

        private int _transId = 0;
        private int _lineNumber = 0;
        private bool _inTransaction = false;
        private readonly object _transactionLock = new object();

        /// <summary>
        /// In seconds; used only when there is no start mask, to close a transaction after two
        /// minutes without new lines.
        /// </summary>
        private static readonly int _TransactionTimeOut = 120;
        private Timer _longTransactionTimer = null;

        private Guid _sourceId = Guid.Empty;

        private ITransactServer Server { get { return TransactServer.GetInstance(); } }

        private Guid SourceId
        {
            get
            {
                // Read once and cached; Guid.Empty is treated as not yet read.
                if (_sourceId == Guid.Empty && _listener != null)
                {
                    _sourceId = _listener.Source.Id;
                }
                return _sourceId;
            }
        }

        private Timer LongTransactionTimer
        {
            get
            {
                if (_longTransactionTimer == null)
                {
                    // Created disarmed; StartLongTransactionTimer arms it. The callback runs on a
                    // thread-pool thread, separate from the data thread.
                    _longTransactionTimer = new Timer(OnLongTransactionTimer, null, Timeout.Infinite, Timeout.Infinite);
                }
                return _longTransactionTimer;
            }
        }

        private TransactParser Parser
        {
            get
            {
                if (_parser == null)
                {
                    // Built once from the listener's settings; later configuration changes are not
                    // picked up by this store.
                    _parser = new TransactParser(_listener.StartMask, _listener.StopMask, _listener.EncodingPage, _listener.SearchMethod);
                }
                return _parser;
            }
        }


        public StreamInputDBStore(StreamInputListener listener)
        {
            _listener = listener;
        }

        /// <summary>
        /// Try to reset the current transaction.
        /// </summary>
        private void ResetTransaction()
        {
            // Ids below 1 mean no transaction exists, such as 0 after a reset or -1 after a failed
            // insert, so there is nothing to complete.
            if (_transId > 0)
            {
                TransactDbUtil.SetCompletedTransaction(_transId);
            }
            _transId = 0;
            _lineNumber = 0;
        }

        /// <summary>
        /// Returns true if incoming lines currently belong to a transaction.
        /// </summary>
        /// <returns><c>true</c> if in a transaction; <c>false</c> otherwise</returns>
        private bool IsInTransaction()
        {
            // a NullParser does not have any masks, so it is always in transaction.
            if (! Parser.HasStartMask)
            {
                return true;
            }
            else
            {
                return _inTransaction;
            }
        }

        /// <summary>
        /// Create a new Transaction in the dwatabase and return its ID. 
        /// Return -1 if failed.
        /// </summary>
        private int InsertTransaction()
        {
            int newTransId = -1;
            try
            {
                ITransactServer server = this.Server;
                if (server != null)
                    newTransId = server.InsertTransaction(this.SourceId);
            }
            catch (Exception ex)
            {
                TransactLogger.LogException(ex);
                newTransId = -1;
            }
            return newTransId;
        }

        /// <summary>
        /// Insert a new Transaction in the database unless there is an active transaction going on
        /// Return the ID of the transaction, or -1 if it failed to create a new transaction.
        /// </summary>
        /// <returns></returns>
        private int NewTransactionIfNeeded()
        {
            // Check if we should create a new transaction
            if (_transId < 1)
            {
                _transId = InsertTransaction();
            }
            return _transId;
        }

        /// <summary>
        /// Insert a Transaction Line in the database, and return the Line ID (>0).
        /// Returns -1 if it failed
        /// </summary>
        /// <param name="line"></param>
        private int InsertTransactionLine(string line)
        {
             int lineId = -1;
             try
             {
                ITransactServer server = this.Server;
                if (server != null)
                    lineId = server.InsertTransactionLine(this.SourceId, _transId, ++_lineNumber, DateTime.Now, TransactReaderLineType.Receipt, line);
             }
             catch (Exception ex)
             {
                TransactLogger.LogException(ex);
                lineId = -1;
             }
             return lineId;
        }


        private void StartTransaction()
        {
            // A start line while a transaction is open completes the old one first, so a missing
            // stop line does not merge two receipts.
            ResetTransaction();
            _inTransaction = true;
        }

        private void EndTransaction()
        {
            ResetTransaction();
            _inTransaction = false;
            StopLongTransactionTimer();
        }

        private void OnLongTransactionTimer(Object state)
        {
            lock (_transactionLock)
            {
                EndTransaction();
            }
        }

        private void StartLongTransactionTimer()
        {
            // Since this a dummy "null parser" has no ending mask - the timeout will be used to create a new transaction.
            if (! Parser.HasStartMask) 
            {
                // Every stored line pushes the deadline back to 120 s; two minutes of silence ends
                // the transaction.
                LongTransactionTimer.Change(_TransactionTimeOut * 1000, Timeout.Infinite);
            }
        }

        private void StopLongTransactionTimer()
        {
            // We only start the timer on "NullParser" - e.i. it does not have any masks to identify start of end
            // stop it if it was running.
            if (!Parser.HasStartMask) 
            {
                LongTransactionTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Insert an array of lines in the database. Each line is sent individual to the background Server.
        /// 
        /// Returns true if all lines where inserted - false if some lines where inserted.
        /// </summary>
        internal bool InsertLineList(string[] lines)
        {
            bool success = true;
            lock (_transactionLock)
                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i];

                    // Did we start a transaction?
                    if (Parser.IsStartTransaction(line))
                    {
                        StartTransaction();
                    }

                    if (!IsInTransaction())
                    {
                        TransactLogger.LogDebug("StreamInputDBStore.InsertLineList: Not in transaction - line ignored : " + line);
                    }
                    else
                    {
                        // Create a new transaction if this is needed.
                        if (NewTransactionIfNeeded() < 1)
                        {
                            // could not create a new transaction - abort inserting!
                            return false;
                        }

                        // Insert the line into the transaction
                        if (InsertTransactionLine(line) < 0)
                        {
                            success = false;
                        }

                        StartLongTransactionTimer();

                        // Is that the end of a transaction?
                        if (Parser.IsEndTransaction(line))
                        {
                            EndTransaction();
                        }
                    }
                }
            // Return whether all lines were inserted
            return success;
        }

        internal void StoreData(List<byte>[] rawData)
        {
            String[] lines = Parser.ByteListArrayToStringArray(rawData);
            bool success = InsertLineList(lines);
            if (!success)
                throw new ApplicationException("Failed to store lines");
        }

        public void OnEventUpdated(Guid eventId)
        {
            if (_parser != null)
                _parser.OnEventUpdated(eventId);
        }
    }
}
