using System;

namespace VideoOS.Transact.Reader
{
    /// <summary>
    /// Interface to one Transaction row from an ITransactReaderReturn
    /// </summary>
    public interface ITransactReaderTransaction
    {
        /// <summary>
        /// Very unique id of this transaction
        /// </summary>
        int Id { get; }
        /// <summary>
        /// SourceId of the source that this transaction can from.
        /// </summary>
        Guid SourceId { get; }
        
        /// <summary>
        /// Start time for the first line of this transaction (Local time of transact provider and transact source)
        /// </summary>
        DateTime StartTime { get; }

        /// <summary>
        /// End time for the last line of this transaction (Local time of transact provider and transact source)
        /// </summary>
        DateTime EndTime { get; }
        
        /// <summary>
        /// List of Lines in this transaction 
        /// </summary>
        ITransactReaderLines Lines { get; }

        /// <summary>
        /// List of Lines in this transaction as an Array
        /// </summary>
        ITransactReaderLine[] LinesArray { get; }

        /// <summary>
        /// Return a suitable xml string that returns the state information about a transaction.
        /// </summary>
        /// <returns></returns>
        string ToXml();
    }
}
