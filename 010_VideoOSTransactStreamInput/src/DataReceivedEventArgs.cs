using System;

namespace VideoOS.Transact.StreamInput
{
    /// <summary>
    /// Helper class to use to pass data back reading from the actual port/input
    /// This encapsulated the incoming data with an "EventArgs" structure
    /// </summary>
    public class DataReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// The array is returned as is, not copied, so consumers see any later change to it.
        /// </summary>
        private byte[] _data;

        public byte[] Data
        {
            get { return _data; }
        }

        public DataReceivedEventArgs(byte[] data)
        {
            _data = data;
        }
    }
}
