/*
 * Splits a raw byte stream into lines using a PreFilterList built from the escape filter text.
 * FilterData appends each chunk to a persistent buffer, and ScanList consumes that buffer. Bytes
 * of an unfinished filter match and the partly built line therefore carry over to the next call,
 * and a line is emitted only when a filter marked as new line matches. FilterByteList instead
 * works on the list it is given, through ScanAndReplace. Both pass every emitted line through
 * RemoveControlChars.
 */
using System.Collections;
using System.Collections.Generic;

namespace VideoOS.Transact.StreamInput
{
    /// <summary>
    /// Class responsivle for replaceing/cleaning incoming data
    /// </summary>
    public class TransactFilter
    {
        private List<byte> _dataBuffer = new List<byte>();
        /// <summary>
        /// Holds the line being assembled across FilterData calls until a new-line filter closes
        /// it.
        /// </summary>
        private List<byte> _currentLine = new List<byte>();

        private PreFilterList _filters;

        public TransactFilter(string input)
        {
            _filters = new PreFilterList(input);
        }

        public TransactFilter(PreFilterList filters)
        {
            _filters = filters;
        }

        private List<byte>[] ScanList(List<byte> list)
        {
            ArrayList arr = new ArrayList();

            if (list == null)
                return new List<byte>[0];

            
            FilterMatchType match = FilterMatchType.NoMatch;
            // The loop ends when the buffer is empty or a filter reports a possible prefix; in the
            // prefix case the remaining bytes stay in _dataBuffer for the next FilterData call.
            while (list.Count > 0)
            {
                foreach (PreFilter filter in _filters)
                {
                    // Use the smart scanner - tests if we have enough data - otherwise not..
                    match = filter.FindMatchType(list);
                    if (match == FilterMatchType.MatchPrefix)
                    {
                        // we did not have enough data to tell 
                        break;
                    }
                    // Filters are tried in list order, and the first one reporting an exact match
                    // or a prefix decides. On an exact match, the matched bytes are replaced by
                    // the filter's substitution in the current line, and a new-line filter also
                    // closes the line.
                    if (match == FilterMatchType.MatchExact)
                    {
                        // Remove the matching part
                        list.RemoveRange(0, filter.Length);

                        // Add the substitution to the reulting data
                        if (filter.Substitution != null)
                        {
                            _currentLine.AddRange(filter.Substitution);
                        }
                        if (filter.IsNewLine)
                        {
                            arr.Add(_currentLine);
                            _currentLine = new List<byte>();
                        }
                        break;
                    }
                }
                if (match == FilterMatchType.MatchPrefix)
                {
                    // waiting for more data
                    break;
                }
                // When no filter matched, the first byte is copied unchanged into the current
                // line, so plain text bytes pass straight through.
                if (match == FilterMatchType.NoMatch && list.Count > 0)
                {
                    // no match
                    _currentLine.Add(list[0]);
                    list.RemoveAt(0);
                }
            }

            // Removing all control characters
            foreach (List<byte> currentLine in arr)
            {
                RemoveControlChars(currentLine);
            }
            return arr.ToArray(typeof (List<byte>)) as List<byte>[];
        }

        private List<byte>[] ScanAndReplace(List<byte> list)
        {
            ArrayList list2 = new ArrayList();

            int matchStart = 0;
            int matchIndex; // Will be -1 if there is no match
            int filterIndex; // Will be -1 if there is no match
            while (true)
            {
                    // The loop repeats until FindFirstMatch finds nothing from matchStart onward;
                    // after each filter, scanning resumes from the index DoFilter returns.
                    bool foundMatch = _filters.FindFirstMatch(list, matchStart, out matchIndex, out filterIndex);
                    if (!foundMatch)
                        break;
                    PreFilter filter = _filters[filterIndex];
                    matchStart = filter.DoFilter(list, matchIndex);
                    if (filter.IsNewLine)
                    {
                        // For a new-line filter, everything before that index becomes a line and
                        // is removed from the caller's list, and scanning restarts at 0. Bytes
                        // after the last new-line match stay in the caller's list.
                        List<byte> newData = list.GetRange(0,
                                                           matchStart);
                        list.RemoveRange(0, matchStart);
                        list2.Add(newData);
                        matchStart = 0;
                    }
            }

            foreach (List<byte> currentLine in list2)
            {
                RemoveControlChars(currentLine);
            }
            return list2.ToArray(typeof(List<byte>)) as List<byte>[];
        }

        /// <summary>
        /// Keeps LF and bytes of 32 and above, deletes CR without advancing, and turns every other
        /// control byte into a space. For example, 41 0D 09 42 becomes 41 20 42.
        /// </summary>
        private void RemoveControlChars(List<byte> list)
        {
            int index = 0;
            while (true)
            {
                if (index >= list.Count)
                    return;
                byte c = list[index];
                if (c >= 32 || c == 0x0a)
                {
                    index++;
                    continue;
                }
                if (c == 0x0D) // This is <CR>
                {
                    list.RemoveRange(index, 1);
                    continue;
                }
                // All other control chars turns into blankspace
                list[index] = 32;
                index++;
            }
        }
        
        internal List<byte>[] FilterData(byte[] rawData)
        {
            // Add the data to the internal buffer
            _dataBuffer.AddRange(rawData);
            List<byte>[] lists = ScanList(_dataBuffer);
            return lists;
        }

        internal List<byte>[] FilterByteList(List<byte> rawData)
        {
            List<byte>[] lists = ScanAndReplace(rawData);
            return lists;
        }

    }
}
