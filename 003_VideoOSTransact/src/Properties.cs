using System;
using System.Collections;
using System.Collections.Specialized;

namespace VideoOS.Transact
{
    /// <summary>
    /// A list of named string values (source, configuration and system properties); names are not case sensitive.
    /// </summary>
    [Serializable]
    public class Properties : IProperties
    {
        private NameValueCollection _values = new NameValueCollection();

        /// <summary>The value stored under a name (null when missing); set adds or replaces it</summary>
        public string this[string name]
        {
            get { return _values[name]; }
            set { _values[name] = value; }
        }

        /// <summary>The value at a position</summary>
        public string this[int index]
        {
            get { return _values[index]; }
        }

        /// <summary>Add a value under a name</summary>
        public void Add(string name, string value) { _values.Add(name, value); }

        /// <summary>The names, in the order they were added</summary>
        public string[] AllKeys { get { return _values.AllKeys; } }

        /// <summary>Remove all values</summary>
        public void Clear() { _values.Clear(); }

        /// <summary>A copy of the list</summary>
        public IProperties Clone()
        {
            Properties clone = new Properties();
            clone._values.Add(_values);
            return clone;
        }

        /// <summary>Equal when both hold the same names with the same values</summary>
        public override bool Equals(object obj)
        {
            Properties other = obj as Properties;
            if (other == null || other.Count != Count)
                return false;
            foreach (string key in AllKeys)
            {
                if (other[key] != this[key])
                    return false;
            }
            return true;
        }

        /// <summary>Hash code of the names and values</summary>
        public override int GetHashCode()
        {
            int hash = 0;
            foreach (string key in AllKeys)
                hash ^= (key ?? "").ToLowerInvariant().GetHashCode() ^ (this[key] ?? "").GetHashCode();
            return hash;
        }

        #region ICollection Members

        /// <summary>Copy the names to an array</summary>
        public void CopyTo(Array array, int index) { ((ICollection)_values).CopyTo(array, index); }

        /// <summary>Number of values</summary>
        public int Count { get { return _values.Count; } }

        /// <summary>Not synchronized</summary>
        public bool IsSynchronized { get { return false; } }

        /// <summary>Sync root</summary>
        public object SyncRoot { get { return this; } }

        /// <summary>Enumerates the names</summary>
        public IEnumerator GetEnumerator() { return _values.GetEnumerator(); }

        #endregion
    }
}
