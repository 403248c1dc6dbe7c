using System;
using System.Data.SqlClient;
using System.Xml;
using VideoOS.Transact.Data;

namespace VideoOS.Transact.Reader
{
    /// <summary>
    /// A transaction is recieved from a transaction source between the start time and the end time.
    /// The transaction consists of a list of TransactReaderLine objects.
    /// </summary>
    [Serializable]
    public class TransactReaderTransaction : ITransactReaderTransaction
    {
        private int _id;
        /// <summary>
        /// Id
        /// </summary>
        /// <returns>Returns the id of the transaction</returns>
        public int Id
        {
            get { return _id; }
        }

        private Guid _sourceId = Guid.Empty;
        /// <summary>
        /// SourceId
        /// </summary>
        /// <returns>Returns the id of the transaction source that this transaction is from</returns>
        public Guid SourceId
        {
            get { return _sourceId; }
        }

        private DateTime _startTime = DateTime.MinValue;
        /// <summary>
        /// StartTime
        /// </summary>
        /// <returns>Returns the timestamp of the first receipt line in the transaction</returns>
        public DateTime StartTime
        {
            get
            {
                if (_startTime == DateTime.MinValue)
                {
                    //calculate from timestamp
                    if (_lines.Count > 0)
                    {
                        ITransactReaderLine first = _lines[0];
                        _startTime = first.TimeStamp;
                    }
                }
                return _startTime;
            }
        }

        private DateTime _endTime = DateTime.MinValue;
        /// <summary>
        /// EndTime
        /// </summary>
        /// <returns>Returns the timestamp of the last receipt line in the transaction</returns>
        public DateTime EndTime
        {
            get
            {
                if (_endTime == DateTime.MinValue)
                {
                    //calculate from timestamp
                    if (_lines.Count > 0)
                    {
                        ITransactReaderLine last = _lines[_lines.Count - 1];
                        return last.TimeStamp;
                    }
                    
                }
                return _endTime;
            }
        }

        private TransactReaderLines _lines = new TransactReaderLines();
        /// <summary>
        /// Lines
        /// </summary>
        /// <returns>Returns the Lines objects which consists of localized list of receipt lines</returns>
        public ITransactReaderLines Lines
        {
            get { return _lines; }
        }

        /// <summary>
        /// LinesArray
        /// </summary>
        /// <returns>Returns the Lines objects from the array</returns>
        public ITransactReaderLine[] LinesArray
        {
            get
            {
                return _lines.LinesArray;
            }
        }
        
        /// <summary>
        /// Create a new TransactReaderTransaction
        /// </summary>
        public TransactReaderTransaction(int id, Guid sourceId, DateTime startTime, DateTime endTime)
        {
            _id = id;
            _sourceId = sourceId;
            _startTime = startTime;
            _endTime = endTime;
        }

        /// <summary>
        /// Create a new TransactReaderTransaction
        /// </summary>
        public TransactReaderTransaction(int id, Guid sourceId) : this(id, sourceId, DateTime.MinValue, DateTime.MinValue)
        {
        }

        /// <summary>
        /// Creates a new TransactReaderTransaction
        /// </summary>
        public TransactReaderTransaction() : this(0, Guid.Empty)
        {
        }

        /// <summary>
        /// ToXml
        /// </summary>
        /// <returns>Returns the transaction as formatted XML data string</returns>
        public string ToXml()
        {
            string xml = "";
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                
                XmlElement xmlTransactionElement = xmlDocument.CreateElement("transaction");

                XmlElement xmlRawElement = xmlDocument.CreateElement("raw");
                string allLinesXml = _lines.ToXml();
                XmlDocumentFragment xmlFrag = xmlDocument.CreateDocumentFragment();
                xmlFrag.InnerXml = allLinesXml;
                xmlRawElement.AppendChild(xmlFrag);
                xmlTransactionElement.AppendChild(xmlRawElement);
                xml = xmlTransactionElement.OuterXml;
            }
            catch (Exception ex)
            {
                TransactLogger.LogException("Failed to get XML for receipt line", ex);
                xml = "";
            }
            return xml;
        }
    }
}
