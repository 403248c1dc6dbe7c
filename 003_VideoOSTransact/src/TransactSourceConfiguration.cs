using System;
using System.Data.SqlClient;
using VideoOS.Transact.Data;

namespace VideoOS.Transact
{
    /// <summary>
    ///     This class represents one source configuration, holding its name and properties.
    /// </summary>
    /// <seealso cref="T:Video.Transact.ITransactEventConfiguration"> </seealso>
    /// <seealso cref="T:Video.Transact.ITransactProvider"> </seealso>
    /// <seealso cref="T:Video.Transact.ITransactSourceConfigurations"> </seealso>
    // IMPORTANT NOTE: This configuration class is quite dependent of knowing which TransactProvider generated the configuration - Any use of this class, must model this internal limitation externally
    [Serializable]
    public class TransactSourceConfiguration : ITransactSourceConfiguration
    {
        private string _name;
        private Guid _id = Guid.Empty;
        /// <summary>
        /// Starts as an empty set; SetProperties replaces the instance rather than copying into it.
        /// </summary>
        private IProperties _properties = new Properties();

        private TransactSourceConfiguration()
        {
        }

        /// <summary>
        /// The id is Guid.Empty until the database assigns one through SetId.
        /// </summary>
        internal TransactSourceConfiguration(Guid id, string name)
        {
            _id = id;
            _name = name;
        }

        #region ITransactSourceConfiguration Members

        /// <summary>
        ///     Gets Id attribute. Only really valid if the configuration is read from a
        ///     <see
        ///         cref="Video.Data.TransactDbReader" />
        ///     object.
        /// </summary>
        public Guid Id
        {
            get { return _id; }
        }

        /// <summary>
        ///     Gets and sets name attribute.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        ///     The properties of this configuration
        /// </summary>
        public IProperties Properties
        {
            get { return _properties; }
        }

        /// <summary>
        ///     Returns the human readable description of this configuration.
        /// </summary>
        /// <remarks>
        ///     This method simply returns <see cref="ITransactSourceConfiguration.Name" />.
        /// </remarks>
        public override string ToString()
        {
            return Name;
        }

        #endregion

        internal void SetId(Guid id)
        {
            _id = id;
        }

        internal void SetProperties(IProperties properties)
        {
            _properties = properties;
        }
    }
}
