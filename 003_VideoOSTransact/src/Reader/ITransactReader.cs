using System;
using System.Data;
using VideoOS.Transact;


namespace VideoOS.Transact.Reader
{
    /// <summary>
    /// Interface to the Transact Reader.
    /// </summary>
    public interface ITransactReader
    {
        /// <summary>
        /// Access to the TransactServer
        /// </summary>
        ITransactServer server { get; }

        /// <summary>
        /// Request transactions
        /// </summary>
        /// <param name="sourceId">SourceId to request transactions from.</param>
        /// <param name="start">From (local) time of request</param>
        /// <param name="end">To (local) time of request</param>
        /// <param name="maxRows">Maximum number of transactions to return</param>
        /// <returns>a TransactReaderReturn object</returns>
        ITransactReaderReturn ReadForSource(Guid sourceId, DateTime start, DateTime end, int maxRows);

        /// <summary>
        /// Request transactions
        /// </summary>
        /// <param name="sourceId">SourceId to request transactions from.</param>
        /// <param name="day">Day to read transactions from.</param>
        /// <param name="maxRows">Maximum number of transactions to return</param>
        /// <returns>a TransactReaderReturn object</returns>
        ITransactReaderReturn ReadOneDayForSource(Guid sourceId, DateTime day, int maxRows);

        /// <summary>
        /// Request lines
        /// </summary>
        /// <param name="sourceId">SourceId to request lines from.</param>
        /// <param name="start">From (local) time of request</param>
        /// <param name="end">To (local) time of request</param>
        /// <param name="maxRows">Maximum number of lines to return</param>
        /// <returns>a TransactReaderLines object</returns>
        ITransactReaderLines ReadLinesFlat(Guid sourceId, DateTime start, DateTime end, int maxRows);

        /// <summary>
        /// Read up to maxLines number of lines for a specific source.
        /// </summary>
        /// <param name="sourceId">SourceId to request lines from.</param>
        /// <param name="baseTime">Starting point of transaction lines in order to retrieve the "most current" relative to this baseTime and number of maxLines</param>
        /// <param name="maxLines">Maximum number of lines to return</param>
        /// <returns></returns>
        ITransactReaderLines ReadLinesFromTime(Guid sourceId, DateTime baseTime, int maxLines);

        /// <summary>
        /// Read up to maxLines number of lines starting at a specific LineId across all sources.
        /// </summary>
        /// <param name="lineId"></param>
        /// <param name="maxLines"></param>
        /// <returns></returns>
        ITransactReaderLines ReadLinesFromPosition(int lineId, int maxLines);

        /// <summary>
        /// Read up to maxLines number of lines before a specific baseTime for a specific source.
        /// Returns the list with the first line closest to the baseTime at the top and then older lines follow.
        /// The purpose is to be able to keep erasing, adding and scrolling all list entries...
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="baseTime"></param>
        /// <param name="maxLines"></param>
        /// <returns></returns>
        ITransactReaderLines GetLinesBefore(Guid sourceId, DateTime baseTime, int maxLines);

        /// <summary>
        /// Read up to maxLines number of lines after a specific baseTime for a specific source.
        /// Returns the list with the first line closest to the baseTime at the top and then younger lines follow.
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="baseTime"></param>
        /// <param name="maxLines"></param>
        /// <returns></returns>
        ITransactReaderLines GetLinesAfter(Guid sourceId, DateTime baseTime, int maxLines);

        /// <summary>
        /// Read up to maxLines number of lines before a specific lineId for a specific source.
        /// Returns the list with the first line closest to the lineId at the top and then older lines follow.
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="lineId"></param>
        /// <param name="maxLines"></param>
        /// <returns></returns>
        ITransactReaderLines GetLinesBefore(Guid sourceId, int lineId, int maxLines);

        /// <summary>
        /// Read up to maxLines lines after a specific lineId for a specific source.
        /// Returns the list with the first line closest to the lineId at the top and then younger lines follow.
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="lineId"></param>
        /// <param name="maxLines"></param>
        /// <returns></returns>
        ITransactReaderLines GetLinesAfter(Guid sourceId, int lineId, int maxLines);

        /// <summary>
        /// Read list of transact sources
        /// </summary>
        /// <returns>a collection of transact sourses</returns>
        ITransactSources ReadSources();

        /// <summary>
        /// Read the last maxLines of transaction lines.
        /// Only return transactions that are newer than the last received timestamp and the last received lineId
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="maxLines"></param>
        /// <param name="lastTimeStamp"></param>
        /// <param name="lastLineId"></param>
        /// <returns></returns>
        ITransactReaderLines GetLiveLines(Guid sourceId, int maxLines, DateTime lastTimeStamp, int lastLineId);

        /// <summary>
        /// Fetch a DataSet according to query for use in Linq related functionality.
        /// </summary>
        /// <param name="query"></param>
        /// <param name="maxLines"></param>
        /// <returns></returns>
        DataSet GetDataSet(string query, int maxLines);
    }
}
