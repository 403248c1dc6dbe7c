using System;
using System.Collections.Generic;

namespace VideoOS.Transact.StreamInput
{
    /// <summary>
    /// A line of data encapsuled in an EventArgs
    /// </summary>
    public class LineReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// The list is held by reference, not copied.
        /// </summary>
        private List<byte> _data;

        public List<byte> Data
        {
            get { return _data; }
        }

        public LineReceivedEventArgs(List<byte> data)
        {
            _data = data;
        }
    }

}
