using System;

namespace VideoOS.Transact.Reader
{
    /// <summary>
    ///     This structure encapsulates the result of a read operation for the TransactDbReader.
    /// </summary>
    [Serializable()]
    public class TransactReaderReturn : ITransactReaderReturn
    {
        private TransactReaderTransactions _transactions = new TransactReaderTransactions();

        #region ITransactReaderReturn Members

        /// <summary>
        ///     Get number of transactions.
        /// </summary>
        /// <value>
        ///     An integer representing the number of transactions returned.
        /// </value>
        public int TransactionCount
        {
            get { return _transactions.Count; }
        }

        /// <summary>
        ///     Get start reading time.
        /// </summary>
        /// <value>
        ///     The start time of the read.
        /// </value>
        public DateTime FromTime
        {
            get
            {
                // With no transactions, both FromTime and ToTime are DateTime.MinValue.
                DateTime retVal = DateTime.MinValue;
                if (TransactionCount > 0)
                {
                    // Assumes the transactions are in time order: the first start and the last end
                    // mark out the read.
                    retVal = _transactions[0].StartTime;
                }

                return retVal;
            }
        }

        /// <summary>
        ///     Get end reading time.
        /// </summary>
        /// <value>
        ///     The end time of the read.
        /// </value>
        public DateTime ToTime
        {
            get
            {
                DateTime retVal = DateTime.MinValue;
                if (TransactionCount > 0)
                {
                    // Uses the last item's EndTime, not the latest EndTime, so results out of
                    // order give a wrong range.
                    retVal = _transactions[_transactions.Count - 1].EndTime;
                }

                return retVal;
            }
        }

        /// <summary>
        ///     Get all transactions.
        /// </summary>
        /// <value>
        ///     A <see cref="Video.Transactions.Reader.ITransactReaderTransactions" /> collection object.
        /// </value>
        public ITransactReaderTransactions Transactions
        {
            get { return _transactions; }
        }

        /// <summary>
        ///     Retrieve an array of all the transactions in the collection.
        /// </summary>
        /// <value>
        ///     An array of <see cref="Video.Transactions.Reader.ITransactReaderTransaction" />.
        /// </value>
        public ITransactReaderTransaction[] TransactionsArray
        {
            get { return _transactions.TransactionsArray; }
        }

        /// <summary>
        ///     Get a XML string representation of the current instance.
        /// </summary>
        /// <returns>
        ///     A string representation of the current instance.
        /// </returns>
        public string ToXml()
        {
            string result = _transactions.ToXml();
            return result;
        }
        #endregion
    }
}
