using System;
using System.Xml.Serialization;
using VideoOS.Transact;
using System.Runtime.Serialization;

namespace VideoOS.Transact.Webservice
{
    /// <summary>
    /// base class used to get all the configurations made in VideoOS Transact Configuration.
    /// </summary>
    [DataContract]
    public class WSTransactConfiguration
    {
        private Guid _id = Guid.Empty;
        /// <summary>
        /// Id
        /// </summary>
        /// <returns>Return the ID of this configuration</returns>
        [DataMember]
        public Guid Id
        {
            set { _id = value; }
            get { return _id;}
        }

        private string _name;

        /// <summary>
        /// Name
        /// </summary>
        /// <returns>Return the Name of this configuration (UTF-8)</returns>
        [DataMember]
        public string Name
        {
            set { _name = value; }
            get { return _name; }
        }

        /// <summary>
        /// WSTransactConfiguration
        /// </summary>
        public WSTransactConfiguration()
        {
            _id = Guid.Empty;
            _name = "";
        }

        /// <summary>
        /// WSTransactConfiguration with params
        /// </summary>
        public WSTransactConfiguration(Guid id, string name)
        {
            _id = id;
            _name = name;
        }
    }   
}
