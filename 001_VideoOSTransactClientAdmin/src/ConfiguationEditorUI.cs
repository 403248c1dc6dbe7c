using System;
using System.Collections.Specialized;
using System.Windows.Forms;

using VideoOS.Transact.AdminClientsUtil;
using VideoOS.Transact.Webservice;

namespace VideoOS.Transact.ClientAdmin
{
    /// <summary>
    /// Base of the configuration editors that the providers' IConfigUIFactory create. 
    /// EditConfigurationForm hands it the data model, the id of the source being edited (if any),
    /// the provider and the stored properties, places it in its properties box, calls
    /// ShowProperties on load, ValidateData and RetrieveProperties on OK, and then saves Properties.
    /// </summary>
    public class ConfiguationEditorUI : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// The data model the editor reads through (events, captures, ...).
        /// </summary>
        protected DataModel _dataModel = null;

        private Guid _sourceId = Guid.Empty;
        private WSTransactProvider _provider = null;
        private NameValueCollection _properties = null;

        /// <summary>
        /// Gets/sets the DataModel the editor works through.
        /// </summary>
        public DataModel dataModel
        {
            get { return _dataModel; }
            set { _dataModel = value; }
        }

        /// <summary>
        /// The id of the source whose configuration is edited, or Guid.Empty when the editor is not
        /// opened from a source.
        /// </summary>
        public Guid SourceId
        {
            get { return _sourceId; }
            set { _sourceId = value; }
        }

        /// <summary>
        /// The provider the configuration belongs to.
        /// </summary>
        public WSTransactProvider Provider
        {
            get { return _provider; }
            set { _provider = value; }
        }

        /// <summary>
        /// The configuration's properties: shown by ShowProperties and filled by RetrieveProperties.
        /// May be null until set.
        /// </summary>
        public NameValueCollection Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }

        /// <summary>
        /// Updates the data shown in the UI with the data contained in the Properties.
        /// </summary>
        protected internal virtual void ShowProperties()
        {
            throw new NotImplementedException("ShowProperties");
        }

        /// <summary>
        /// Take all the current data from the editor and modify the Properties collection. Does NOT
        /// write back the data to web service calls.
        /// </summary>
        protected internal virtual void RetrieveProperties()
        {
            throw new NotImplementedException("RetrieveProperties");
        }

        /// <summary>
        /// Validate the data entered in the editor and return false if it cannot be saved.
        /// Override this method to perform data validation.
        /// </summary>
        protected internal virtual bool ValidateData()
        {
            throw new NotImplementedException("ValidateData method is not implemented");
        }
    }
}
