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
    public class TransactReaderTransactions : ArrayList, ITransactReaderTransactions
    {
        #region ITransactReaderTransactions Members

        /// <summary>
        ///     Provides access to each of the items in the collection.
        /// </summary>
        /// <param name="index">Index of item.</param>
        /// <value>
        ///     An object of type ITransactReaderTransaction
        /// </value>
        public new ITransactReaderTransaction this[int index]
        {
            get { return base[index] as ITransactReaderTransaction; }
            set { base[index] = value; }
        }

        /// <summary>
        ///     Retrieve an array of all the transactions in the collection
        /// </summary>
        public ITransactReaderTransaction[] TransactionsArray
        {
            get { return ToArray(typeof(ITransactReaderTransaction)) as ITransactReaderTransaction[]; }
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
