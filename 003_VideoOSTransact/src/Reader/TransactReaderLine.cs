using System;
using System.Xml;

namespace VideoOS.Transact.Reader
{
    /// <summary>
    /// A receipt line received from a transaction source. It belongs to a transaction and is
    /// handed to clients by value.
    /// </summary>
    [Serializable]
    public class TransactReaderLine : ITransactReaderLine
    {
        private int _lineId;
        /// <summary>
        /// LineId
        /// </summary>
        /// <returns>Returns the unique id of the line</returns>
        public int LineId
        {
            get { return _lineId; }
        }

        private string _text;
        /// <summary>
        /// Text
        /// </summary>
        /// <returns>Returns the text of the receipt line</returns>
        public string Text
        {
            get { return _text; }
        }

        private DateTime _timeStamp;
        /// <summary>
        /// TimeStamp
        /// </summary>
        /// <returns>Returns the time the line was received</returns>
        public DateTime TimeStamp
        {
            get { return _timeStamp; }
        }

        private int _transactionId;
        /// <summary>
        /// TransactionId
        /// </summary>
        /// <returns>Returns the id of the transaction the line belongs to</returns>
        public int TransactionId
        {
            get { return _transactionId; }
        }

        private int _lineNumber;
        /// <summary>
        /// LineNumber
        /// </summary>
        /// <returns>Returns the number of the line within its transaction</returns>
        public int LineNumber
        {
            get { return _lineNumber; }
        }

        private TransactReaderLineType _lineType;
        /// <summary>
        /// LineType
        /// </summary>
        /// <returns>Returns the type of the line</returns>
        public TransactReaderLineType LineType
        {
            get { return _lineType; }
        }

        /// <summary>
        /// Create a new TransactReaderLine
        /// </summary>
        /// <param name="lineId">Unique id of the line</param>
        /// <param name="text">Text of the line</param>
        /// <param name="timeStamp">Time the line was received</param>
        /// <param name="transactionId">Id of the transaction the line belongs to</param>
        /// <param name="lineNumber">Number of the line within its transaction</param>
        /// <param name="lineType">Type of the line</param>
        public TransactReaderLine(int lineId, string text, DateTime timeStamp, int transactionId, int lineNumber, TransactReaderLineType lineType)
        {
            _lineId = lineId;
            _text = text;
            _timeStamp = timeStamp;
            _transactionId = transactionId;
            _lineNumber = lineNumber;
            _lineType = lineType;
        }

        /// <summary>
        /// ToXml
        /// </summary>
        /// <returns>Returns the line as a "line" element: its id, transaction id, line number,
        /// time and type as attributes and its text as content</returns>
        public string ToXml()
        {
            XmlDocument xmlDocument = new XmlDocument();
            XmlElement xmlLineElement = xmlDocument.CreateElement("line");
            xmlLineElement.SetAttribute("id", XmlConvert.ToString(_lineId));
            xmlLineElement.SetAttribute("transactionid", XmlConvert.ToString(_transactionId));
            xmlLineElement.SetAttribute("number", XmlConvert.ToString(_lineNumber));
            xmlLineElement.SetAttribute("time", XmlConvert.ToString(_timeStamp, XmlDateTimeSerializationMode.Unspecified));
            xmlLineElement.SetAttribute("type", _lineType.ToString());
            xmlLineElement.InnerText = _text == null ? "" : _text;
            return xmlLineElement.OuterXml;
        }
    }
}
