using System;
using System.Collections.Generic;

namespace VideoOS.Transact.StreamInput
{
    /// <summary>
    /// A class that represents a Data Hanbdler object - that object is responsible for incoming data
    /// from a stream input object
    /// 
    /// The class itself is merely a container for the incoming data - and an object that initialized the
    /// sub objects Filter and DBStore
    /// </summary>
    public class StreamInputDataHandler
    {
        protected StreamInputListener _listener;

        protected TransactFilter _filter;
        protected StreamInputDBStore _dbStore;

        /// <summary>
        /// The filter and store are built from the listener's current configuration; settings
        /// changed later take effect only when a new handler is created.
        /// </summary>
        public StreamInputDataHandler(StreamInputListener listener)
        {
            _listener = listener;
            Init();
        }

        public virtual void Init()
        {
            _filter = new TransactFilter(_listener.EscapeFilter);
            _dbStore = new StreamInputDBStore(_listener);
        }

        public virtual void HandleInput(byte[] inputData)
        {
            try
            {
                // Lines are stored in the order they are completed; the incomplete tail stays
                // buffered in the filter.
                List<byte>[] list = _filter.FilterData(inputData);
                _dbStore.StoreData(list);
            }
            catch (Exception ex)
            {
                TransactLogger.LogException(ex);
            }
        }

        public void OnEventUpdated(Guid eventId)
        {
            if (_dbStore != null)
                _dbStore.OnEventUpdated(eventId);
        }
    }
}
