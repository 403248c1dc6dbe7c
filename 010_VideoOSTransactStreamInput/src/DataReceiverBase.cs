using System;

namespace VideoOS.Transact.StreamInput
{
    /// <summary>
    /// Basecass for stream receivers
    /// The propose of a data receiver is to make it possible to reuse code base for both Lister and Capture
    /// The listener will use this helper object to get data
    /// </summary>
    public abstract class DataReceiverBase : MarshalByRefObject, IDataReceiver
    {
        /// <summary>
        /// Props is null until set or until SetProperty creates it.
        /// </summary>
        protected IProperties _props = null;
        public IProperties Props
        {
            get
            {
                return _props;
            }

            set
            {
                _props = value;
            }
        }

        public abstract event DataReceivedCallBack DataReceived;

        public abstract bool Init(IProperties props);

        public abstract bool Start();

        public abstract void Stop();

        public void SetProperty(string propertyName, string propertyValue)
        {
            if (_props == null)
                _props = new Properties();
            _props[propertyName] = propertyValue;
        }

        /// <summary>
        /// Returns 0 when the property is missing or not an integer, so 0 cannot be told apart from
        /// an error.
        /// </summary>
        public int GetIntProperty(string propertyName)
        {
            int intValue = 0;
            try
            {
                // A null Props throws here and is logged as a failed property read, returning 0.
                string prop = this.Props[propertyName];
                if (prop != null)
                {
                    intValue = Int32.Parse(prop);
                }
                else
                {
                    TransactLogger.LogDebug("Property '"+propertyName+"' is not defined. Using 0 as value");
                    intValue = 0;
                }
            }
            catch (Exception ex)
            {
                TransactLogger.LogException("Failed to retrieve property: "+propertyName, ex);
                intValue = 0;
            }
            return intValue;
        }

        public void SetProperty(string propertyName, int propertyValue)
        {
            SetProperty(propertyName, propertyValue.ToString());
        }
    }
}
