using System;
using System.Collections.Generic;

namespace VideoOS.Transact.Reader
{
    /// <summary>
    /// The latest receipt lines of one source, kept in memory for live display.
    /// Holds at most Capacity lines, in the order of their line ids (oldest first); when full,
    /// the oldest line is dropped for each new one. A line whose id is already held is not added
    /// again. Safe for use from several threads.
    /// </summary>
    internal class ReaderLinesCache
    {
        private const int DefaultCapacity = 1000;

        private readonly List<ITransactReaderLine> _lines = new List<ITransactReaderLine>();
        private readonly object _lock = new object();

        /// <summary>
        /// The largest number of lines the cache holds
        /// </summary>
        internal int Capacity
        {
            get { return DefaultCapacity; }
        }

        /// <summary>
        /// Add a line, in the place its line id gives it
        /// </summary>
        /// <param name="line">The line to add</param>
        internal void Add(ITransactReaderLine line)
        {
            if (line == null)
                return;

            lock (_lock)
            {
                // New lines mostly come last, so look for the place from the end
                int index = _lines.Count;
                while (index > 0 && _lines[index - 1].LineId > line.LineId)
                    index--;

                if (index > 0 && _lines[index - 1].LineId == line.LineId)
                    return;

                _lines.Insert(index, line);

                if (_lines.Count > Capacity)
                    _lines.RemoveRange(0, _lines.Count - Capacity);
            }
        }

        /// <summary>
        /// Add a collection of lines, in any order
        /// </summary>
        /// <param name="lines">The lines to add; null adds nothing</param>
        internal void AddRange(ITransactReaderLines lines)
        {
            if (lines == null)
                return;

            foreach (object item in lines)
                Add(item as ITransactReaderLine);
        }

        /// <summary>
        /// Get the latest lines
        /// </summary>
        /// <param name="maxLines">The largest number of lines to return</param>
        /// <returns>Up to maxLines of the newest lines, oldest first</returns>
        internal ITransactReaderLines GetLatestLines(int maxLines)
        {
            TransactReaderLines result = new TransactReaderLines();

            lock (_lock)
            {
                int count = Math.Max(0, Math.Min(maxLines, _lines.Count));
                if (count > 0)
                    result.AddRange(_lines.GetRange(_lines.Count - count, count).ToArray());
            }

            return result;
        }
    }
}
