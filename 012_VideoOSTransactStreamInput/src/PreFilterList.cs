using System;
using System.Collections;
using System.Text;

namespace VideoOS.Transact.StreamInput
{
    /// <summary>
    /// IList (and IEnumerable) implementation of PreFilters
    /// </summary>
    public class PreFilterList : IList
    {
        #region Private fields

        /// <summary>
        /// Kept ordered by filter length, longest first, so that index 0 always holds the longest
        /// filter and a longer sequence is tried before any shorter one it contains.
        /// </summary>
        private ArrayList _list;

        #endregion

        #region Public Properties/indexers

        /// <summary>
        /// Indexer for the prefilters
        /// </summary>
        public PreFilter this[int index]
        {
            get
            {
                return _list[index] as PreFilter;
            }
            set
            {
                _list[index] = value;
            }
        }

        /// <summary>
        /// Maximum length of filter in filterlist
        /// </summary>
        public int MaxLength
        {
            get
            {
                // Relies on the longest-first order, so only the first entry is read. An empty
                // list gives 0.
                int maxLen = 0;
                if (Count > 0)
                {
                    maxLen = this[0].Length;
                }
                return maxLen;
            }
        }
        #endregion

        #region Private methods

        private void FromString(string input)
        {
            if (input == null) return;

            // Each sequence is separated by "!" and parsed on its own, for example
            // "1B,40;;0!0D;0A;1" gives two filters.
            string[] parts = input.Split(PreFilter.SEQUENCESEPERATOR.ToCharArray());

            for (int i = 0; i < parts.Length; i++)
            {
                PreFilter f = null;

                try
                {
                    f = new PreFilter(parts[i]);
                }
                catch
                {
                    // A part that fails to parse is skipped rather than failing the whole list, so
                    // one bad sequence in the settings drops only that filter.
                    f = null;
                }
                if (f != null)
                {
                    Add(f);
                }
            }
            // Sort by length
            SortByLength();
        }

        /// <summary>
        /// Add pre-filter to sorted array
        /// </summary>
        /// <param name="pf">PreFilter to assign</param>
        /// <returns>Index of added relation to filter list</returns>
        private int AddFilter(PreFilter pf)
        {
            //Find the proper position for the new filter
            int segment = -1;
            int lenf = pf.Length;
            int len = 0;
            for (int i = 0; i < this.Count; i++)
            {
                PreFilter f = this[i];
                len = f.Length;
                // Using >= puts a new filter ahead of existing ones of equal length, so among
                // equal lengths the newest comes first.
                if (lenf >= len)
                {
                    Insert(i, pf);
                    segment = i;
                    break;
                }
            }
            if (segment < 0)
            {
                // Reached when the list is empty or the new filter is the shortest, so it goes at
                // the end.
                segment = _list.Add(pf);
            }
            return segment;
        }

        /// <summary>
        /// Returns null when the list is empty.
        /// </summary>
        private PreFilter FindLongest()
        {
            int max = -1;
            PreFilter res = null;
            for (int i = 0; i < Count; i++)
            {
                // Strict > keeps the earliest of equal-length filters, which preserves their
                // relative order in the sort.
                if (this[i].Length > max)
                {
                    max = this[i].Length;
                    res = this[i];
                }
            }
            return res;
        }

        private void SortByLength()
        {
            ArrayList sorted = new ArrayList();

            // Each pass removes one filter and appends it to sorted, building the list in
            // descending length order. FindLongest also returns filters of length 0, so every
            // pass shrinks the list.
            while (Count > 0)
            {
                PreFilter max = FindLongest();
                this.Remove(max);
                sorted.Add(max);
            }
            _list = sorted;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Get the string representation of list
        /// </summary>
        /// <returns>Seperated by PreFilter.SEQUENCESEPERATOR</returns>
        public override string ToString()
        {
            StringBuilder t = new StringBuilder();
            for (int i = 0; i < Count; i++)
            {
                // Uses the same "!" separator that FromString splits on, so the output can be
                // parsed back into an equal list.
                string res = (i == 0) ? "" : PreFilter.SEQUENCESEPERATOR;
                res += this[i].ToString();
                t.Append(res);
            }
            return t.ToString();
        }

        /// <summary>
        /// Find the first of all match in list
        /// </summary>
        /// <param name="list">Port data</param>
        /// <param name="startIndex">Index to start match from</param>
        /// <param name="matchPosition">Position of match</param>
        /// <param name="matchFilter">Filter match</param>
        /// <returns></returns>
        public bool FindFirstMatch(System.Collections.Generic.List<byte> list, int startIndex, out int matchPosition, out int matchFilter)
        {
            bool found = false;
            matchPosition = matchFilter = -1;
            int res, i;
            PreFilter cur;
            //Iterate all filters
            for (i = 0; i < Count; i++)
            {
                cur = this[i];
                res = (cur as PreFilter).Find(list, startIndex);
                if (res > -1) //Found positive match 
                {
                    // Keeps the earliest position across all filters. On a tie the lower index
                    // wins, and because of the sort that is the longer filter.
                    if ((res < matchPosition) || (matchPosition == -1))
                    { //Found match on earlier position
                        matchPosition = res;
                        matchFilter = i;
                        found = true;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Add a pre-filter to the list
        /// </summary>
        /// <param name="pf">The pre-filter to add</param>
        /// <returns>Index into PreFilter list</returns>
        public int Add(PreFilter pf)
        {
            return AddFilter(pf);
        }

        /// <summary>
        /// Update values in a prefilter
        /// </summary>
        /// <param name="filter">New filter value</param>
        /// <param name="subst">New substitution value</param>
        /// <param name="newLine">New new line values</param>
        /// <returns></returns>
        internal PreFilter UpdateFilter(PreFilter pf, byte[] filter, byte[] subst, bool newLine)
        {
            // The length is compared before Filter is overwritten, because the sort position
            // depends on the old length.
            bool lenChanged = (pf.Length != filter.Length);
            pf.Filter = filter;
            pf.Substitution = subst;
            pf.IsNewLine = newLine;
            if (lenChanged)
            {
                // Re-adding after removal puts the filter back in its correct position for the new
                // length.
                this.Remove(pf);
                this.Add(pf);
            }
            return pf;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Create a filter list from string
        /// </summary>
        /// <param name="input">Representation of filter list</param>
        public PreFilterList(string input)
        {
            _list = new ArrayList();
            FromString(input);
        }

        /// <summary>
        /// Create empty filter list
        /// </summary>
        public PreFilterList()
        {
            _list = new ArrayList();
        }
        #endregion

        #region IList Members

        /// <summary>
        /// Indexer for the list
        /// </summary>
        object System.Collections.IList.this[int index]
        {
            get
            {
                return _list[index];
            }
            set
            {
                _list[index] = value;
            }
        }

        /// <summary>
        /// Add a Transact PreFilter to list
        /// </summary>
        /// <param name="value">The value to be added</param>
        /// <returns>Index of added value</returns>
        public int Add(object value)
        {
            // Inserts in sorted position to keep the longest-first order that MaxLength and
            // FindFirstMatch rely on.
            if (!(value is PreFilter)) throw new ArgumentException("Only objects of type 'PreFilter may be added to PreFilterList");
            return AddFilter((PreFilter)value);
        }

        /// <summary>
        /// Determine if value exists in list
        /// </summary>
        /// <param name="value">Value</param>
        /// <returns>True if exists</returns>
        public bool Contains(object value)
        {
            return _list.Contains(value);
        }

        /// <inheritdoc/>
        public void Clear()
        {
            _list.Clear();
        }

        /// <inheritdoc/>
        public int IndexOf(object value)
        {
            return _list.IndexOf(value);
        }

        /// <inheritdoc/>
        public void Insert(int index, object value)
        {
            _list.Insert(index, value);
        }

        /// <inheritdoc/>
        public void Remove(object value)
        {
            _list.Remove(value);
        }

        /// <inheritdoc/>
        public void RemoveAt(int index)
        {
            _list.RemoveAt(index);
        }

        /// <inheritdoc/>
        public bool IsReadOnly
        {
            get
            {
                return _list.IsReadOnly;
            }
        }

        /// <inheritdoc/>
        public bool IsFixedSize
        {
            get
            {
                return _list.IsFixedSize;
            }
        }
        #endregion

        #region ICollection Members

        /// <inheritdoc/>
        public void CopyTo(Array array, int index)
        {
            _list.CopyTo(array, index);
        }

        /// <inheritdoc/>
        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        /// <inheritdoc/>
        public object SyncRoot
        {
            get
            {
                return _list.SyncRoot;
            }
        }

        /// <inheritdoc />
        public bool IsSynchronized
        {
            get
            {
                return _list.IsSynchronized;
            }
        }

        #endregion

        #region IEnumerable Members

        /// <inheritdoc/>
        public IEnumerator GetEnumerator()
        {
            return this._list.GetEnumerator();
        }
        #endregion
    }
}
