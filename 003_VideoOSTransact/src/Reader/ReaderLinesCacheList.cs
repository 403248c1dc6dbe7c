/*
 * Keeps one ReaderLinesCache per source id in a hashtable. Each cache is created on first use and
 * seeded from a reader's lines before the current time. AddLine builds a TransactReaderLine from
 * raw fields and adds it to its source's cache, and GetLatestLines reads from that same cache.
 */
using System;
using System.Data.SqlClient;
using System.Collections;
using VideoOS.Transact.Data;

namespace VideoOS.Transact.Reader
{
    /// <summary>
    /// A list of caches for receipt lines per store user
    /// </summary>
    internal class ReaderLinesCacheList
    {
        private IDictionary _caches = new Hashtable();

        private ReaderLinesCache GetCache(Guid sourceId)
        {
            // A Hashtable indexer yields null for a missing key, so the first call for a source
            // creates its cache.
            if (_caches[sourceId] == null)
            {
                ReaderLinesCache cache = new ReaderLinesCache();
                // The cache is stored before filling, so if FillCache throws, the empty cache
                // stays and later calls return it without refilling.
                _caches[sourceId] = cache;
                // init cache from db
                try
                {
                    FillCache(sourceId, cache);
                }
                catch (Exception ex)
                {
                    TransactLogger.LogException("Failed to init lines cache", ex);
                }
            }
            return _caches[sourceId] as ReaderLinesCache;
        }

        private void AddLine(Guid sourceId, ITransactReaderLine line)
        {
            ReaderLinesCache cache = GetCache(sourceId);
            if (cache != null)
                cache.Add(line);
        }

        private void FillCache(Guid sourceId, ReaderLinesCache cache)
        {
            ITransactServer server = TransactServer.GetInstance();
            ITransactReader reader = server.CreateReader();
            // The cache's Capacity is passed as the third argument, with DateTime.Now as the
            // cutoff.
            ITransactReaderLines lines = reader.GetLinesBefore(sourceId, DateTime.Now, cache.Capacity);
            cache.AddRange(lines);
        }

        internal void AddLine(int lineId, Guid sourceId, int transactionId, int lineNumber, DateTime lineTime, TransactReaderLineType lineType, string receiptText)
        {
            ITransactReaderLine line = new TransactReaderLine(lineId, receiptText, lineTime, transactionId, lineNumber, lineType);
            AddLine(sourceId, line);
        }

        internal ITransactReaderLines GetLatestLines(Guid sourceId, int maxLines)
        {
            ITransactReaderLines lines = null;
            ReaderLinesCache cache = GetCache(sourceId);
            if (cache != null)
            {
                lines = cache.GetLatestLines(maxLines);
            }
            return lines;
        }
    }
}
