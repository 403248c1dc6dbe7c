using System;
using System.Collections;
using System.Xml;
using VideoOS.Transact;

namespace VideoOS.Transact.Reader
{
    /// <summary>
    ///     Represents a collection of ITransactReaderLine
    /// </summary>
    [Serializable()]
    public class TransactReaderLines : ITransactReaderLines, IList, ICollection, IEnumerable
    {
        /// <summary>
        /// Untyped storage: the IList members accept any object, and the typed indexer then returns
        /// null for items that are not ITransactReaderLine.
        /// </summary>
        private ArrayList _list = new ArrayList();

        /// <summary>
        ///     Creates a new collection of ITransactReaderLines
        /// </summary>
        public TransactReaderLines()
        {
        }

        /// <summary>
        ///     Gets a flag indicating, whether the collection is readonly
        /// </summary>
        public bool IsReadOnly
        {
            get { return _list.IsReadOnly; }
        }

        /// <summary>
        ///     Provides access to each of the items in the collection.
        /// </summary>
        /// <param name="index">Index of item.</param>
        /// <value>
        ///     An object of type ITransactReaderLine
        /// </value>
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

        #region ITransactReaderLines Members

        /// <summary>
        ///     Provides access to each of the items in the collection.
        /// </summary>
        /// <param name="index">Index of item.</param>
        /// <value>
        ///     An object of type ITransactReaderLine
        /// </value>
        public ITransactReaderLine this[int index]
        {
            get { return _list[index] as ITransactReaderLine; }
            set { _list[index] = value; }
        }

        /// <summary>
        ///     Retrieve an array of all the lines in the collection
        /// </summary>
        public ITransactReaderLine[] LinesArray
        {
            // Throws InvalidCastException if the list holds an item that is not an
            // ITransactReaderLine.
            get { return _list.ToArray(typeof (ITransactReaderLine)) as ITransactReaderLine[]; }
        }

        /// <summary>
        ///     Returns a XML string representation of the content of the collection
        /// </summary>
        /// <returns>
        ///     A suitable string.
        /// </returns>
        public string ToXml()
        {
            string result = "";

            try
            {
                XmlDocument xDoc = new XmlDocument();
                // A throwaway wrapper element: each line's XML is parsed as a fragment under it
                // and only the inner XML is returned, so the result is a sequence of sibling
                // elements with no root.
                XmlElement xEl = xDoc.CreateElement("dum");

                for (int i = 0; i < Count; i++)
                {
                    // The cast requires the concrete TransactReaderLine type; any other
                    // implementation throws, and the whole result falls back to an empty string.
                    TransactReaderLine lineData = (TransactReaderLine) this[i];
                    string lineXml = lineData.ToXml();

                    XmlDocumentFragment xmlDocFrag = xDoc.CreateDocumentFragment();
                    xmlDocFrag.InnerXml = lineXml;
                    xEl.AppendChild(xmlDocFrag);
                }

                result = xEl.InnerXml;
            }
            catch (Exception ex)
            {
                TransactLogger.LogException("Failed to get XML for receipt line", ex);
                result = "";
            }

            return result;
        }
        #endregion

        /// <summary>
        ///     Adds the elements of the specified collection to the end of the
        ///     ITransactReaderLines.
        /// </summary>
        /// <param name="c">
        ///     The collection whose elements should be added to the end of the
        ///     ArrayList.
        /// </param>
        public void AddRange(ICollection c)
        {
            // Only a line collection or a line array is accepted; other collections are rejected
            // even when all their items are lines.
            if (!(c is ITransactReaderLines || c is ITransactReaderLine[]))
                throw new ArgumentException("Argument to AddRange must be a list/array of ITransactReaderLine");

            _list.AddRange(c);
        }

        /// <summary>
        ///     Inserts the elements of a collection into the ITransactReaderLines
        ///     at the specified index.
        /// </summary>
        /// <param name="index">
        ///     The zero-based index at which the new elements should be
        ///     inserted.
        /// </param>
        /// <param name="c">
        ///     The collection whose elements should be inserted into the ArrayList.
        /// </param>
        public void InsertRange(int index, ICollection c)
        {
            if (!(c is ITransactReaderLines || c is ITransactReaderLine[]))
                throw new ArgumentException("Argument to AddRange must be a list/array of ITransactReaderLine");

            _list.InsertRange(index, c);
        }

        /// <summary>
        ///     Removes a range of elements from the ITransactReaderLines.
        /// </summary>
        /// <param name="index">The zero-based index at which the range starts.</param>
        /// <param name="count">The number of elements to remove.</param>
        public void RemoveRange(int index, int count)
        {
            _list.RemoveRange(index, count);
        }
    }
}
