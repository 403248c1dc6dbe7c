using System;
using System.Collections;

namespace VideoOS.Transact
{
    /// <summary>
    /// The list of source configurations of a provider.
    /// </summary>
    public class TransactSourceConfigurations : MarshalByRefObject, ITransactSourceConfigurations
    {
        private ArrayList _list = new ArrayList();

        /// <summary>The configuration at a position</summary>
        public ITransactSourceConfiguration this[int index]
        {
            get { return _list[index] as ITransactSourceConfiguration; }
        }

        /// <summary>The first configuration with this name (not case sensitive), or null</summary>
        public ITransactSourceConfiguration this[string name]
        {
            get
            {
                int index = IndexOf(name);
                return index >= 0 ? this[index] : null;
            }
        }

        /// <summary>True if the list holds the configuration</summary>
        public bool Contains(ITransactSourceConfiguration configuration)
        {
            return _list.Contains(configuration);
        }

        /// <summary>Position of the configuration, or -1</summary>
        public int IndexOf(ITransactSourceConfiguration configuration)
        {
            return _list.IndexOf(configuration);
        }

        /// <summary>Position of the first configuration with this name, or -1</summary>
        public int IndexOf(string name)
        {
            for (int i = 0; i < _list.Count; i++)
            {
                if (String.Compare(this[i].Name, name, true) == 0)
                    return i;
            }
            return -1;
        }

        /// <summary>Position of the configuration with this id, or -1</summary>
        public int IndexOf(Guid id)
        {
            for (int i = 0; i < _list.Count; i++)
            {
                if (this[i].Id == id)
                    return i;
            }
            return -1;
        }

        /// <summary>The configuration with this id, or null</summary>
        public ITransactSourceConfiguration FindById(Guid id)
        {
            int index = IndexOf(id);
            return index >= 0 ? this[index] : null;
        }

        /// <summary>Add a configuration</summary>
        /// <returns>Its position</returns>
        public int Add(object value)
        {
            return _list.Add(value as ITransactSourceConfiguration);
        }

        /// <summary>Remove all configurations</summary>
        public void Clear() { _list.Clear(); }

        bool IList.Contains(object value) { return _list.Contains(value); }

        int IList.IndexOf(object value) { return _list.IndexOf(value); }

        /// <summary>Insert a configuration</summary>
        public void Insert(int index, object value) { _list.Insert(index, value as ITransactSourceConfiguration); }

        bool IList.IsFixedSize { get { return false; } }

        bool IList.IsReadOnly { get { return false; } }

        /// <summary>Remove a configuration</summary>
        public void Remove(object value) { _list.Remove(value); }

        /// <summary>Remove the configuration at a position</summary>
        public void RemoveAt(int index) { _list.RemoveAt(index); }

        object IList.this[int index]
        {
            get { return _list[index]; }
            set { _list[index] = value as ITransactSourceConfiguration; }
        }

        /// <summary>Copy to an array</summary>
        public void CopyTo(Array array, int index) { _list.CopyTo(array, index); }

        /// <summary>Number of configurations</summary>
        public int Count { get { return _list.Count; } }

        bool ICollection.IsSynchronized { get { return _list.IsSynchronized; } }

        object ICollection.SyncRoot { get { return _list.SyncRoot; } }

        /// <summary>Enumerates the configurations</summary>
        public IEnumerator GetEnumerator() { return _list.GetEnumerator(); }
    }
}
