using System;
using System.Runtime.InteropServices;

namespace VideoOS.Transact.COMInterface
{
    /// <summary>
    /// This IID, and the CLSID on the class, must stay fixed once registered. Existing COM clients
    /// bind to these GUIDs and to the method order.
    /// </summary>
    [Guid("7446D75D-7B25-422a-9271-740A7E3B8312")]
    public interface IRetailCOMInterface
    {
		string ServerUrl { get; set; }

        /// <summary>
        /// The Native variants take 100-ns ticks since 1601-01-01, with no zone applied. An error
        /// is returned as message text instead of XML.
        /// </summary>
        string ReadForSourceNative(int sourceId, long start, long end, int maxTransactions);
        string ReadOneDayForSourceNative(Int32 sourceId, long day, int maxTransactions);
        string ReadToEndOfDayNative(int sourceId, long lastTransactionTime);
        string ReadForSource(int sourceId, System.DateTime start, System.DateTime end, int maxTransactions);
        /// <summary>
        /// Reads one day of transactions from the source
        /// </summary>
		/// <param name="sourceId">The source ID</param>
        /// <param name="day">Day to read</param>
        /// <param name="maxTransactions">Maximum number of transactions to return</param>
        /// <returns>Transaction for the day in XML format</returns>
        string ReadOneDayForSource(int sourceId, System.DateTime day, int maxTransactions);
        /// <summary>
        /// Reads from the start time to the end of the day.
        /// </summary>
        /// <param name="sourceId">The source ID</param>
        /// <param name="lastTransactionTime">Start time to read transactions from. (Note: This transaction should not be included in return value).</param>
        /// <returns>Transaction from the start time to the end of the same day in XML format</returns>
        string ReadToEndOfDay(int sourceId, System.DateTime  lastTransactionTime);

        /// <summary>
        /// Gets the available SourceIDs.
        /// </summary>
        /// <returns>SourceIDs in XML format</returns>
        string GetSources();

        string GetFullName();

		/// <summary>
		/// Members are laid out in vtable order. Add new ones only at the end so older clients keep
		/// working.
		/// </summary>
		bool StartRegisteredApplication(String applicationKey, bool waitForExit);
		bool StartTransactClientAdmin();    
    }
}
