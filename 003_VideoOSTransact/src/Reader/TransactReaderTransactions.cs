using System;
using System.Collections;
using System.Xml;
using VideoOS.Transact;

namespace VideoOS.Transact.Reader
{
    /// <summary>
    ///     Represents a collection of ITransactReaderTransaction
    /// </summary>
    [Serializable()]
    public class TransactReaderTransactions : ITransactReaderTransactions, IList, ICollection, IEnumerable
    {
        private ArrayList _list = new ArrayList();

        /// <summary>
        ///     Creates a new collection of ITransactReaderTransactions
        /// </summary>
        public TransactReaderTransactions()
        {
        }

        /// <summary>
        ///     Gets a flag indicating, whether the collection is readonly
        /// </summary>
        public bool IsReadOnly
        {
            get { return _list.IsReadOnly; }
        }

        object IList.this[int index]
        {
            get { return _list[index]; }
            set { _list[index] = value; }
        }

        void IList.RemoveAt(int index)
        {
            _list.RemoveAt(index);
        }

        void IList.Insert(int index, object value)
        {
            _list.Insert(index, value);
        }

        void IList.Remove(object value)
        {
            _list.Remove(value);
        }

        bool IList.Contains(object value)
        {
            return _list.Contains(value);
        }

        void IList.Clear()
        {
            _list.Clear();
        }

        int IList.IndexOf(object value)
        {
            return _list.IndexOf(value);
        }

        int IList.Add(object value)
        {
            return _list.Add(value);
        }

        /// <summary>
        ///     Gets a flag indicating, whether the collection is of fixed size
        /// </summary>
        bool IList.IsFixedSize
        {
            get { return false; }
        }

        /// <summary>
        ///     Gets a flag indicating, whether the collection is synchronized
        /// </summary>
        bool ICollection.IsSynchronized
        {
            get { return _list.IsSynchronized; }
        }

        /// <summary>
        ///     Gets the number of transactions in the collection
        /// </summary>
        public int Count
        {
            get { return _list.Count; }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            _list.CopyTo(array, index);
        }

        object ICollection.SyncRoot
        {
            get { return _list.SyncRoot; }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #region ITransactReaderTransactions Members

        /// <summary>
        ///     Provides access to each of the items in the collection.
        /// </summary>
        /// <param name="index">Index of item.</param>
        /// <value>
        ///     An object of type ITransactReaderTransaction
        /// </value>
        public ITransactReaderTransaction this[int index]
        {
            get { return _list[index] as ITransactReaderTransaction; }
            set { _list[index] = value; }
        }

        /// <summary>
        ///     Retrieve an array of all the transactions in the collection
        /// </summary>
        public ITransactReaderTransaction[] TransactionsArray
        {
            get { return _list.ToArray(typeof(ITransactReaderTransaction)) as ITransactReaderTransaction[]; }
        }

        /// <summary>
        ///     Returns a XML string representation of the content of the collection
        /// </summary>
        /// <returns>
        ///     A "transactions" element holding the XML of each transaction, or an empty
        ///     string if it cannot be made.
        /// </returns>
        public string ToXml()
        {
            string result = "";

            try
            {
                XmlDocument xDoc = new XmlDocument();
                XmlElement xEl = xDoc.CreateElement("transactions");

                for (int i = 0; i < Count; i++)
                {
                    string transactionXml = this[i].ToXml();

                    XmlDocumentFragment xmlDocFrag = xDoc.CreateDocumentFragment();
                    xmlDocFrag.InnerXml = transactionXml;
                    xEl.AppendChild(xmlDocFrag);
                }

                result = xEl.OuterXml;
            }
            catch (Exception ex)
            {
                TransactLogger.LogException("Failed to get XML for transactions", ex);
                result = "";
            }

            return result;
        }
        #endregion
    }
}
