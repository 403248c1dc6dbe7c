using System;
using System.Runtime.Serialization;

namespace VideoOS.Transact.Webservice
{
    /// <summary>
    /// A receipt line as the web service hands it to its clients.
    /// </summary>
    [DataContract]
    public class WSTransactLine
    {
        private int _lineId;
        /// <summary>
        /// LineId
        /// </summary>
        /// <returns>Returns the unique id of the line</returns>
        [DataMember]
        public int LineId
        {
            set { _lineId = value; }
            get { return _lineId; }
        }

        private string _text;
        /// <summary>
        /// Text
        /// </summary>
        /// <returns>Returns the text of the line</returns>
        [DataMember]
        public string Text
        {
            set { _text = value; }
            get { return _text; }
        }

        private DateTime _timeStamp;
        /// <summary>
        /// TimeStamp
        /// </summary>
        /// <returns>Returns the time stamp of the line</returns>
        [DataMember]
        public DateTime TimeStamp
        {
            set { _timeStamp = value; }
            get { return _timeStamp; }
        }

        private int _transactionId;
        /// <summary>
        /// TransactionId
        /// </summary>
        /// <returns>Returns the id of the transaction the line belongs to</returns>
        [DataMember]
        public int TransactionId
        {
            set { _transactionId = value; }
            get { return _transactionId; }
        }

        private int _lineNumber;
        /// <summary>
        /// LineNumber
        /// </summary>
        /// <returns>Returns the number of the line within its transaction</returns>
        [DataMember]
        public int LineNumber
        {
            set { _lineNumber = value; }
            get { return _lineNumber; }
        }

        /// <summary>
        /// WSTransactLine with params
        /// </summary>
        /// <param name="lineId">Unique id of the line</param>
        /// <param name="text">Text of the line</param>
        /// <param name="timeStamp">Time stamp of the line</param>
        /// <param name="transactionId">Id of the transaction the line belongs to</param>
        /// <param name="lineNumber">Number of the line within its transaction</param>
        public WSTransactLine(int lineId, string text, DateTime timeStamp, int transactionId, int lineNumber)
        {
            _lineId = lineId;
            _text = text;
            _timeStamp = timeStamp;
            _transactionId = transactionId;
            _lineNumber = lineNumber;
        }
    }
}
