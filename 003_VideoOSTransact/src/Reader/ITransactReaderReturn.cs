using System;


namespace VideoOS.Transact.Reader
{
    /// <summary>
    /// Interface to what ReadForSource is retruning
    /// </summary>
    public interface ITransactReaderReturn
    {
        /// <summary>
        /// Number of transactions in Transactions object
        /// </summary>
        int TransactionCount { get; }

        /// <summary>
        /// Time of first transaction (greater than requested starttime if more than one source)
        /// </summary>
        DateTime FromTime { get; }

        /// <summary>
        /// Time of last transaction (smaller than requested endtime if more than one source)
        /// </summary>
        DateTime ToTime { get; }

        /// <summary>
        /// List of requested Transactions
        /// </summary>
        ITransactReaderTransactions Transactions { get; }

        /// <summary>
        /// List of requested Transactions as an array
        /// </summary>
        ITransactReaderTransaction[] TransactionsArray { get; }

        /// <summary>
        /// Return a suitable xml string that returns the state information about all transactions in a ReaderReturn object.
        /// </summary>
        /// <returns></returns>
        string ToXml();
    }
}
