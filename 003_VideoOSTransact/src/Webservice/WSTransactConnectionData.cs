using System;
using System.Runtime.Serialization;

namespace VideoOS.Transact.Webservice
{
    /// <summary>
    /// The address at which a server's administration web service is reached: its own, or that
    /// of a master server.
    /// </summary>
    [DataContract]
    public class WSTransactConnectionData
    {
        private string _serviceName;
        /// <summary>
        /// ServiceName
        /// </summary>
        /// <returns>Returns the name of the web service (the last part of its address)</returns>
        [DataMember]
        public string ServiceName
        {
            set { _serviceName = value; }
            get { return _serviceName; }
        }

        private Guid _id;
        /// <summary>
        /// Id
        /// </summary>
        /// <returns>Returns the id of the server (Guid.Empty when not known)</returns>
        [DataMember]
        public Guid Id
        {
            set { _id = value; }
            get { return _id; }
        }

        private string _host;
        /// <summary>
        /// Host
        /// </summary>
        /// <returns>Returns the host name or address of the server</returns>
        [DataMember]
        public string Host
        {
            set { _host = value; }
            get { return _host; }
        }

        private string _port;
        /// <summary>
        /// Port
        /// </summary>
        /// <returns>Returns the port of the web service</returns>
        [DataMember]
        public string Port
        {
            set { _port = value; }
            get { return _port; }
        }

        private string _protocol;
        /// <summary>
        /// Protocol
        /// </summary>
        /// <returns>Returns the protocol of the web service (e.g. http or Net.Tcp)</returns>
        [DataMember]
        public string Protocol
        {
            set { _protocol = value; }
            get { return _protocol; }
        }

        private string _outsideHost;
        /// <summary>
        /// OutsideHost
        /// </summary>
        /// <returns>Returns the host name or address of the server as seen from outside</returns>
        [DataMember]
        public string OutsideHost
        {
            set { _outsideHost = value; }
            get { return _outsideHost; }
        }

        private string _outsidePort;
        /// <summary>
        /// OutsidePort
        /// </summary>
        /// <returns>Returns the port of the web service as seen from outside</returns>
        [DataMember]
        public string OutsidePort
        {
            set { _outsidePort = value; }
            get { return _outsidePort; }
        }

        /// <summary>
        /// WSTransactConnectionData
        /// </summary>
        public WSTransactConnectionData()
        {
            _serviceName = "";
            _id = Guid.Empty;
            _host = "";
            _port = "";
            _protocol = "";
            _outsideHost = "";
            _outsidePort = "";
        }

        /// <summary>
        /// WSTransactConnectionData with params
        /// </summary>
        /// <param name="serviceName">Name of the web service</param>
        /// <param name="id">Id of the server</param>
        /// <param name="host">Host of the server</param>
        /// <param name="port">Port of the web service</param>
        /// <param name="protocol">Protocol of the web service</param>
        /// <param name="outsideHost">Host of the server as seen from outside</param>
        /// <param name="outsidePort">Port of the web service as seen from outside</param>
        public WSTransactConnectionData(string serviceName, Guid id, string host, string port, string protocol, string outsideHost, string outsidePort)
        {
            _serviceName = serviceName;
            _id = id;
            _host = host;
            _port = port;
            _protocol = protocol;
            _outsideHost = outsideHost;
            _outsidePort = outsidePort;
        }
    }
}
