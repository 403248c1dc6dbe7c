using System.Collections;

namespace VideoOS.Transact.Reader
{
    /// <summary>
    /// Interface to collection of ITransactReaderTransaction
    /// </summary>
    public interface ITransactReaderTransactions : IList
    {
        /// <summary>
        /// Access to a specific transaction
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        ITransactReaderTransaction this[int index] { get; set; }

        /// <summary>
        /// Array of transaction
        /// </summary>
        ITransactReaderTransaction[] TransactionsArray
        {
            // The same transactions as the list itself, in the same order, typed as an array.
            get;
        }

        /// <summary>
        /// Return a suitable xml string that returns the state information about all transaction in an object.
        /// </summary>
        /// <returns></returns>
        string ToXml();
    }
}
