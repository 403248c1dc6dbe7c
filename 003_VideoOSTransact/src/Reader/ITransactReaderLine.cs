using System;

namespace VideoOS.Transact.Reader
{
    /// <summary>
    /// Enum for TransactReaderLineTypes
    /// </summary>
    public enum TransactReaderLineType
    {
        /// <summary>
        /// Undefined transaction
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Sale transaction
        /// </summary>
        Sale = 1,

        /// <summary>
        /// Tender transaction
        /// </summary>
        Tender = 2,

        /// <summary>
        /// Total transaction
        /// </summary>
        Total = 3,

        /// <summary>
        /// MetaData transaction
        /// </summary>
        MetaData = 4,

        /// <summary>
        /// Receipt line read from a stream input
        /// </summary>
        Receipt = 5,

        /// <summary>
        /// Transaction received as a whole from an xml stream input
        /// </summary>
        StreamInput = 6,

        /// <summary>
        /// Alert raised by an external system
        /// </summary>
        EventRaised = 7
    }

    /// <summary>
    /// Interface to one row in ReaderLines Collection
    /// </summary>
    public interface ITransactReaderLine
    {
        /// <summary>
        /// Unique id for this line
        /// </summary>
        int LineId { get; }

        /// <summary>
        /// Text in this line
        /// </summary>
        string Text { get; }

        /// <summary>
        /// Timestamp for this line
        /// </summary>
        DateTime TimeStamp { get; }

        /// <summary>
        /// Unique TransactionId for this line
        /// </summary>
        int TransactionId { get; }
        
        /// <summary>
        /// Line number within a Transaction
        /// </summary>
        int LineNumber { get; }

        /// <summary>
        /// Line type
        /// </summary>
        TransactReaderLineType LineType { get; }

        /// <summary>
        /// Return a suitable xml string that returns the state information about a line.
        /// </summary>
        /// <returns></returns>
        string ToXml();
    }
}
