namespace VideoOS.Transact.Webservice
{
    using System;
    using System.Data.SqlClient;

    using VideoOS.Transact;
    using VideoOS.Transact.Reader;

    using VideoOS.Transact.Util;
    using VideoOS.Transact.Data;
    using System.Runtime.Serialization;

    /// <summary>
    /// Encapsulates the Transact Event Group global settings.
    /// </summary>
    [DataContract]
    public class WSTransactEventGroup
    {
        Guid _id;
        string _name;
        string _host;
        int _port;
        string _protocol;
        string _eventGroupCombinationMatchDefinition;
        string _eventGroupCombinationMatchEventString;

        /// <summary>
        /// Id of group
        /// </summary>
        [DataMember]
        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Name of group
        /// </summary>
        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Ip-address where ExceptionEvent are sent
        /// </summary>
        [DataMember]
        public string Host
        {
            get { return _host; }
            set { _host = value; }
        }

        /// <summary>
        /// Port at which the listener accepts events
        /// </summary>
        [DataMember]
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        /// <summary>
        /// Protocol UDP or TCP
        /// </summary>
        [DataMember]
        public string Protocol
        {
            get { return _protocol; }
            set { _protocol = value; }
        }

        /// <summary>
        /// Definition string for an optional combination match
        /// </summary>
        [DataMember]
        public string EventGroupCombinationMatchDefinition
        {
            get { return _eventGroupCombinationMatchDefinition; }
            set { _eventGroupCombinationMatchDefinition = value; }
        }

        /// <summary>
        /// EventString to be triggered after a combonation match
        /// </summary>
        [DataMember]
        public string EventGroupCombinationMatchEventString
        {
            get { return _eventGroupCombinationMatchEventString; }
            set { _eventGroupCombinationMatchEventString = value; }
        }
        
        /// <summary>
        /// Empty constructor
        /// </summary>
        public WSTransactEventGroup()
        {
            _id = Guid.Empty;
            _name = "";
            _host = "";
            _port = 1234;
            _protocol = "UDP";
            _eventGroupCombinationMatchDefinition = "";
            _eventGroupCombinationMatchEventString = "";
        }

        /// <summary>
        /// Constructor for creating a initialized transact event group
        /// </summary>
        /// <param name="id">Id of group</param>
        /// <param name="name">Name of group</param>
        /// <param name="host">Ip-address where ExceptionEvent are sent</param>
        /// <param name="port">Port at which the listener accepts events</param>
        /// <param name="protocol">Protocol UDP or TCP</param>
        /// <param name="eventGroupCombinationMatchDefinition">Definition string for an optional combination match</param>
        /// <param name="eventGroupCombinationMatchEventString">EventString to be triggered after a combonation match</param>
        public WSTransactEventGroup(Guid id, string name, string host, int port, string protocol, string eventGroupCombinationMatchDefinition, string eventGroupCombinationMatchEventString)
        {
            _id = id;
            _name = name;
            _host = host;
            _port = port;
            _protocol = protocol;
            _eventGroupCombinationMatchDefinition = eventGroupCombinationMatchDefinition;
            _eventGroupCombinationMatchEventString = eventGroupCombinationMatchEventString;
        }
    }
}
