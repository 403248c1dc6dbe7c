using System;
using VideoOS.Transact.Reader;

namespace VideoOS.Transact
{
    /// <summary>
    /// Interface to Transact Server
    /// 
    /// </summary>
    public interface ITransactServer
    {
        /// <summary>
        /// Basic internal token caching mechanism
        /// </summary>
        TokenCache TokenCache { get; }

        /// <summary>
        /// Transact database handler
        /// </summary>
        VideoOS.Transact.Data.TransactDbHandler DbHandler { get; }

        /// <summary>
        /// Configured and installed Transact Provider objects
        /// </summary>
        ITransactProviders Providers { get; }

        /// <summary>
        /// Configured transaction sources
        /// </summary>
        ITransactSources Sources { get; }

        /// <summary>
        /// Common Transact service parameter (properties)
        /// </summary>
        IProperties SystemProperties { get; }

        /// <summary>
        /// The collection of events that contains searchstrings for natch incomming transaction data.
        /// </summary>
        ITransactEvents Events { get; }

        /// <summary>
        /// The collection of event configurations. 
        /// This collection defines computers or other transact servers that should be contacted when certain transact data is received from a transact source.
        /// </summary>
        ITransactEventConfigurations EventConfigurations { get; }

        /// <summary>
        /// Check if the Transact Server is runnig
        /// </summary>
        bool Running { get; }

        /// <summary>
        /// Start the server
        /// </summary>
        /// <returns></returns>
        bool Start();

        /// <summary>
        /// Stop the server
        /// </summary>
        void Stop();

        /// <summary>
        /// Returns a collection of all registered Transact Providers
        /// </summary>
        ITransactProviders GetInstalledProviders(string providersPath);

        /// <summary>
        /// Get a TransactReader for direct inspection of the database
        /// </summary>
        /// <returns></returns>
        ITransactReader CreateReader();

        /// <summary>
        /// Suspend a Transact source
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        bool SuspendSource(ITransactSource source);

        /// <summary>
        /// Resume a Transact source
        /// </summary>
        /// <param name="source">Source to be resumed</param>
        /// <returns></returns>
        bool ResumeSource(ITransactSource source);

        /// <summary>
        /// Get a Transact source state
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        SourceState GetSourceState(ITransactSource source);

        /// <summary>
        /// Add a new transaction to the database under a known source
        /// </summary>
        /// <param name="sourceId">SourceID of a running/suspended TransactSource</param>
        /// <returns>TransactionID</returns>
        int InsertTransaction(Guid sourceId);

        /// <summary>
        /// Add a new transaction line to an existing transaction
        /// </summary>
        /// <param name="sourceId">SourceID of source</param>
        /// <param name="transactionId">TransactionID from InsertTransaction</param>
        /// <param name="lineNumber">Line number within transaction</param>
        /// <param name="lineTime">DateTime of line (Based on timezone of transact provider)</param>
        /// <param name="lineTypeAsString">Line Type</param>
        /// <param name="receiptText">Bulk data from transact source</param>
        /// <returns>TransactionLineID</returns>
        int InsertTransactionLine(Guid sourceId,
                                  int transactionId,
                                  int lineNumber,
                                  DateTime lineTime,
                                  string lineTypeAsString,
                                  string receiptText);

        /// <summary>
        /// Add a new transaction line to an existing transaction
        /// </summary>
        /// <param name="sourceId">SourceID of source</param>
        /// <param name="transactionId">TransactionID from InsertTransaction</param>
        /// <param name="lineNumber">Line number within transaction</param>
        /// <param name="lineTime">DateTime of line (Based on timezone of transact provider)</param>
        /// <param name="lineType">Line Type</param>
        /// <param name="receiptText">Bulk data from transact source</param>
        /// <returns>TransactionLineID</returns>
        int InsertTransactionLine(Guid sourceId,
                                  int transactionId,
                                  int lineNumber,
                                  DateTime lineTime,
                                  TransactReaderLineType lineType,
                                  string receiptText);

        /// <summary>
        /// Add a new transaction line to an existing transaction using UTC time
        /// </summary>
        /// <param name="sourceId">SourceID of source</param>
        /// <param name="transactionId">TransactionID from InsertTransaction</param>
        /// <param name="lineNumber">Line number within transaction</param>
        /// <param name="lineTime">DateTime of line (Converted to UTC based on the master timezone)</param>
        /// <param name="lineTypeAsString">Line Type</param>
        /// <param name="receiptText">Bulk data from transact source</param>
        /// <returns>TransactionLineID</returns>
        int InsertTransactionLineUTC(Guid sourceId,
                                  int transactionId,
                                  int lineNumber,
                                  DateTime lineTime,
                                  string lineTypeAsString,
                                  string receiptText);

        /// <summary>
        /// Add a new transaction line to an existing transaction using UTC time
        /// </summary>
        /// <param name="sourceId">SourceID of source</param>
        /// <param name="transactionId">TransactionID from InsertTransaction</param>
        /// <param name="lineNumber">Line number within transaction</param>
        /// <param name="lineTime">DateTime of line (Converted to UTC based on the master timezone)</param>
        /// <param name="lineType">Line Type</param>
        /// <param name="receiptText">Bulk data from transact source</param>
        /// <returns>TransactionLineID</returns>
        int InsertTransactionLineUTC(Guid sourceId,
                                  int transactionId,
                                  int lineNumber,
                                  DateTime lineTime,
                                  TransactReaderLineType lineType,
                                  string receiptText);

        /// <summary>
        /// Minimum LineId for Source
        /// </summary>
        /// <param name="sourceid"></param>
        /// <returns>LineID</returns>
        int GetMinLineIdForSource(Guid sourceid);

        /// <summary>
        /// Wrapper function for GetMinLineIdForSource
        /// </summary>
        /// <param name="sourceid"></param>
        /// <returns></returns>
        int GetEarliestLineIdForSource(Guid sourceid);

        /// <summary>
        /// Minimal TimeStamp To For Source
        /// </summary>
        /// <param name="sourceid"></param>
        /// <returns>DateTime</returns>
        DateTime GetMinLineTimeForSource(Guid sourceid);

        /// <summary>
        /// Maximum LineId For Source
        /// </summary>
        /// <param name="sourceid"></param>
        /// <returns>LineID</returns>
        int GetMaxLineIdForSource(Guid sourceid);

        /// <summary>
        /// Wrapper function for GetMaxLineIdForSource
        /// </summary>
        /// <param name="sourceid"></param>
        /// <returns></returns>
        int GetLatestLineIdForSource(Guid sourceid);

        /// <summary>
        /// Maximal TimeStamp To For Source
        /// </summary>
        /// <param name="sourceid"></param>
        /// <returns>DateTime</returns>
        DateTime GetMaxLineTimeForSource(Guid sourceid);

        /// <summary>
        /// Maximal TimeStamp To For Source
        /// </summary>
        /// <param name="sourceid"></param>
        /// <returns>DateTime</returns>
        int GetLastValuesForSource(Guid sourceid, out DateTime lastLineTime);

        /// <summary>
        /// Retrive all transact sources for one particular configuration.
        /// </summary>
        /// <param name="configurationId"></param>
        /// <returns></returns>
        ITransactSources GetSourcesForConfiguration(Guid configurationId);
    }
}
