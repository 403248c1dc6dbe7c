using System;
using System.Runtime.Serialization;

namespace VideoOS.Transact.Webservice
{
    /// <summary>
    /// The detail of a fault that the web services send, as FaultException&lt;WSTransactFault&gt;,
    /// when a call is refused.
    /// </summary>
    [DataContract]
    public class WSTransactFault
    {
        private WSTransactFaultState _state;
        /// <summary>
        /// State
        /// </summary>
        /// <returns>Returns the reason of the fault</returns>
        [DataMember]
        public WSTransactFaultState State
        {
            set { _state = value; }
            get { return _state; }
        }

        private string _message;
        /// <summary>
        /// Message
        /// </summary>
        /// <returns>Returns the text that goes with the fault (e.g. the value that was refused)</returns>
        [DataMember]
        public string Message
        {
            set { _message = value; }
            get { return _message; }
        }

        /// <summary>
        /// WSTransactFault with params
        /// </summary>
        /// <param name="state">Reason of the fault</param>
        /// <param name="message">Text that goes with the fault</param>
        public WSTransactFault(WSTransactFaultState state, string message)
        {
            _state = state;
            _message = message;
        }
    }
}
