using System;
using System.Collections.Generic;
using System.Text;


namespace VideoOS.Transact.StreamInput
{
    /// <summary>
    /// PreFilter replacement pair
    /// </summary>
    public class PreFilter
    {
        #region Constants

        /// <summary>
        /// Text form of a filter is hex bytes joined by "," with the parts joined by ";", for
        /// example "0D,0A;0A;1".
        /// </summary>
        private static readonly string BYTESEPERATOR = ",";

        internal static readonly string PARTSEPERATOR = ";";

        internal static readonly string SEQUENCESEPERATOR = "!";

        /// <summary>
        /// Return values of MatchFilter: no filter has the same bytes, same bytes with identical
        /// settings, or same bytes with a different substitution or newline flag.
        /// </summary>
        internal const int FilterNotExist = 0;

        internal const int FilterMatchExact = 1;

        internal const int FilterMatchUpdate = 2;

        #endregion

        #region Private fields

        private byte[] _filter;
        private byte[] _substritution;
        private bool _isNewLine;

        #endregion

        #region Public Properties

        /// <summary>
        /// Filter
        /// </summary>
        public byte[] Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                _filter = value;
            }
        }

        /// <summary>
        /// Substitution
        /// </summary>
        public byte[] Substitution
        {
            get
            {
                return _substritution;
            }
            set
            {
                _substritution = value;
            }
        }

        /// <summary>
        /// Prefilter is used when found at beginning of a line
        /// </summary>
        public bool IsNewLine
        {
            get
            {
                return _isNewLine;
            }
            set
            {
                _isNewLine = value;
            }
        }

        /// <summary>
        /// Length of filter
        /// </summary>
        public int Length
        {
            get
            {
                int len = 0;
                if (this._filter != null)
                {
                    len = _filter.Length;
                }
                return len;
            }
        }

        /// <summary>
        /// Determine if substitue field is used
        /// </summary>
        public bool HasSubstitution
        {
            get
            {
                // An empty array is treated the same as null, so the matched bytes are removed and
                // nothing is inserted.
                return ((_substritution != null) && (_substritution.Length > 0));
            }
        }

        /// <summary>
        /// String representation of filter
        /// </summary>
        public string FilterAsString
        {
            get
            {
                return ElementsToString(Filter);
            }
        }

        /// <summary>
        /// String representation of substitution field
        /// </summary>
        public string SubstitutionAsString
        {
            get
            {
                return ElementsToString(Substitution);
            }
        }

        /// <summary>
        /// Readable string representation of filter
        /// </summary>
        public string DisplayFilter
        {
            get
            {
                return ByteArrayToString(Filter);
            }
        }

        /// <summary>
        /// Readable string representation of substitution field
        /// </summary>
        public string DisplaySubstritution
        {
            get
            {
                return ByteArrayToString(Substitution);
            }
        }

        #endregion

        #region Private methods

        private string ByteArrayToString(byte[] bytes)
        {
            string tmp = "";
            if (bytes != null)
            {
                StringBuilder sb = new StringBuilder();
                bool first = true;
                foreach (byte b in bytes)
                {
                    if (!first)
                    {
                        sb.Append(", ");
                    }
                    else
                    {
                        first = false;
                    }
                    // Each byte is decoded on its own with the system default code page. Control
                    // characters are shown as two-digit hex, for example 9 shows as "0x09".
                    char c = System.Text.Encoding.Default.GetChars(new byte[] { b })[0];
                    if (char.IsControl(c))
                    {
                        if (b < 0x10)
                        {
                            sb.AppendFormat("0x0{0:x}", b);
                        }
                        else
                        {
                            sb.AppendFormat("0x{0:x}", b);
                        }
                    }
                    else
                    {
                        sb.Append(c);
                    }
                }
                tmp = sb.ToString();
            }
            return tmp;
        }

        private byte[] ElemetsFromStringArray(string[] elms)
        {
            int dim = elms.Length;

            byte[] res = new byte[dim];
            for (int i = 0; i < dim; i++)
            {
                // Every element must be hex text in the range 00-FF. Anything else throws,
                // including an empty element from input such as "" or "0A,,0B".
                byte bval = byte.Parse(elms[i], System.Globalization.NumberStyles.HexNumber);
                res[i] = bval;
            }
            return res;
        }

        private byte[] ElemetsFromString(string input)
        {
            string[] elms = input.Split(BYTESEPERATOR.ToCharArray());
            byte[] r = this.ElemetsFromStringArray(elms);
            return r;
        }

        private bool EqualToSegment(List<byte> list, int index)
        {
            //Check remaining space
            if ((list.Count - index) < this.Length)
            {
                return false;
            }

            bool same = true;
            for (int i = 0; i < this.Length; i++)
            {
                if (_filter[i] != list[i + index])
                {
                    same = false;
                    break;
                }
            }
            return same;
        }

        private string ElementsToString(byte[] elms)
        {
            StringBuilder sb = new StringBuilder();
            if (elms != null)
            {
                for (int i = 0; i < elms.Length; i++)
                {
                    byte element = elms[i];
                    string tmp = element.ToString("X");
                    if (element < 16)
                    {
                        tmp = "0" + tmp;
                    }
                    if (i > 0)
                    {
                        tmp = BYTESEPERATOR + tmp;
                    }
                    sb.Append(tmp);
                }
            }
            return sb.ToString();
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Load the prefilter from string
        /// </summary>
        /// <param name="input"></param>
        internal void FromString(string input)
        {
            string[] parts = input.Split(PARTSEPERATOR.ToCharArray());

            //Filter is mandatory so extract it always
            this._filter = ElemetsFromString(parts[0]);

            //Check size in case substitution is excluded
            if (parts.Length > 1)
            {
                string p = parts[1].Trim();
                if (p.Length > 0) //Check if any substitution
                {
                    this._substritution = ElemetsFromString(p);
                }
            }

            //Check size in case the new line indicator is excluded
            if (parts.Length > 2)
            {
                string value = parts[2].Trim();
                if (value.Length > 0)
                {
                    bool newLine = false;
                    try
                    {
                        // Any nonzero integer sets the flag. Text that cannot be parsed leaves it
                        // false instead of throwing.
                        int val = Int32.Parse(value);
                        newLine = !(val == 0);
                    }
                    catch (Exception)
                    { }
                    _isNewLine = newLine;
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Create string representation of prefilter
        /// </summary>
        /// <returns>PArt1;Part2;Part3</returns>
        public override string ToString()
        {
            string res = ElementsToString(_filter);
            res += PARTSEPERATOR;
            if (HasSubstitution)
            {
                res += ElementsToString(_substritution);
            }
            res += PARTSEPERATOR;
            // Always writes both separators and the flag, so a filter with no substitution
            // serialises as "0D;;0".
            res += (IsNewLine) ? "1" : "0";

            return res;
        }

        /// <summary>
        /// Find filter in list
        /// </summary>
        /// <param name="list"></param>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        internal int Find(List<byte> list, int startIndex)
        {
            //Find the index where search should end
            int end = list.Count - this.Length;

            //Test position input
            if (end < startIndex)
            {
                return -1;
            }

            int res = -1;
            for (int i = startIndex; i <= end; i++)
            {
                if (EqualToSegment(list, i))
                {
                    res = i;
                    break;
                }
            }
            return res;

        }

        /// <summary>
        /// Find first occurence of the Prefilters's bytes in segment 
        /// </summary>
        /// <param name="list">Port data segment</param>
        /// <returns>Position for first byte in port data</returns>
        internal int Find(List<byte> list)
        {
            return Find(list, 0);
        }

        /// <summary>
        /// Substitute the filter with substitution at index
        /// </summary>
        /// <param name="list">Port data segment</param>
        /// <param name="matchIndex">The index of match</param>
        /// <returns>New index just beyond substitution</returns>
        public int DoFilter(List<byte> list, int matchIndex)
        {
            // The filter must already be known to be at matchIndex. The range is removed before
            // the substitution is inserted.
            list.RemoveRange(matchIndex, this.Length);
            if (this.HasSubstitution)
            {
                list.InsertRange(matchIndex, this.Substitution);
                // The returned index points past the inserted bytes, so scanning further on does
                // not run over the substitution.
                matchIndex += this.Substitution.Length;
            }
            return matchIndex;
        }

        /// <summary>
        /// Determine if the prefilter can match the buffer and with what result
        /// </summary>
        /// <param name="list">Port data</param>
        /// <returns>NoMatch, MatchExact, MatchPrefix</returns>
        public FilterMatchType FindMatchType(List<byte> list)
        {
            FilterMatchType res = FilterMatchType.NoMatch;

            if (list == null)
            {
                return res;
            }

            // True when the buffer is shorter than the filter, which means the data so far can
            // only be a prefix of it.
            bool longBuffer = (this.Length > list.Count);

            byte[] array = list.ToArray();

            //Determine if compare array is same as prefilter
            bool sameBeginning = ArraysMatch(this.Filter, array);
            if (sameBeginning)
            {
                res = longBuffer ? FilterMatchType.MatchPrefix : FilterMatchType.MatchExact; ;
            }
            return res;
        }

        internal static bool ArraysMatch(byte[] a, byte[] b)
        {
            bool res = true;
            // Compares just the common length, so a shorter array that agrees with the start of
            // the other one counts as a match.
            int len = (a.Length < b.Length) ? a.Length : b.Length;
            for (int i = 0; i < len; i++)
            {
                if (a[i] != b[i])
                {
                    res = false;
                    break;
                }
            }
            return res;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Create a new PreFilter from string
        /// </summary>
        /// <param name="input">String representation of prefilter</param>
        public PreFilter(string input)
        {
            FromString(input);

        }
        /// <summary>
        /// Create an empty prefilter
        /// </summary>
        public PreFilter()
        { }

        /// <summary>
        /// Create an new PreFilter
        /// </summary>
        /// <param name="filter">The filter value</param>
        /// <param name="substitution">The substitution value</param>
        /// <param name="isNewLine">Is new line value</param>
        public PreFilter(string filter, string substitution, bool isNewLine)
        {
            this._filter = ElemetsFromString(filter);
            // Blank substitution text leaves the substitution null. A null argument here throws.
            if (substitution.Trim() != "")
            {
                this._substritution = ElemetsFromString(substitution);
            }
            IsNewLine = isNewLine;
        }

        /// <summary>
        /// Create an new PreFilter
        /// </summary>
        /// <param name="filter">The filter value</param>
        /// <param name="substitution">The substitution value</param>
        /// <param name="isNewLine">Is new line value</param>
        public PreFilter(byte[] filter, byte[] substitution, bool isNewLine)
        {
            this._filter = filter;
            this._substritution = substitution;
            IsNewLine = isNewLine;
        }
        #endregion

        #region Internal methods

        internal static bool IsEqualBytes(byte[] a, byte[] b)
        {
            if ((a == null) && (b == null))
                return true;
            if ((a == null) || (b == null))
                return false;
            if (a.Length != b.Length)
                return false;
            bool same = true;
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                {
                    same = false;
                    break;
                }
            }
            return same;
        }
        internal static bool ValidateInput(string input)
        {
            bool res = true;
            try
            {
                PreFilter pf = new PreFilter(input);
                // The constructor never returns null, so this check never triggers. The result is
                // decided only by whether parsing throws.
                if (pf == null)
                {
                    res = false;
                }
            }
            catch
            {
                res = false;
            }
            return res;
        }
        /// <summary>
        /// Find the pre-filter sequence starting with 'filter'
        /// </summary>
        /// <param name="filter">The start filter</param>
        /// <param name="list">The list to search</param>
        /// <returns>PreFilter if found otherwise null</returns>
        internal static PreFilter FindPreFilter(byte[] filter, PreFilterList list)
        {
            PreFilter pf = null;
            foreach (PreFilter cur in list)
            {
                // Matches by the filter bytes alone, so the first filter with the same bytes is
                // returned whatever its substitution.
                if (IsEqualBytes(filter, cur.Filter))
                {
                    pf = cur;
                    break;
                }
            }
            return pf;
        }

        internal static int MatchFilter(byte[] filter, byte[] subst, bool newLine, PreFilterList list)
        {
            int match = FilterNotExist;
            PreFilter pf = FindPreFilter(filter, list);
            if (pf != null)
            {
                if (IsEqualBytes(subst, pf.Substitution) && (newLine == pf.IsNewLine))
                {
                    match = FilterMatchExact;
                }
                else
                {
                    match = FilterMatchUpdate;
                }
            }
            return match;
        }

        internal static int MatchFilter(PreFilter pf, PreFilterList list)
        {
            return MatchFilter(pf.Filter, pf.Substitution, pf.IsNewLine, list);
        }
        #endregion
    }
}
