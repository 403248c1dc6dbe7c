/*
 * Collects every byte that a receiver raises into one growing buffer. The constructor subscribes
 * to the receiver's DataReceived event, StartCapture and StopCapture pass through to the receiver,
 * and Clear empties what has been gathered.
 */
using System;
using System.Collections.Generic;

namespace VideoOS.Transact.StreamInput
{
    public class StreamInputCapture : MarshalByRefObject
    {
        private List<byte> _buffer = new List<byte>();
        private IDataReceiver _receiver;

        public List<byte> Buffer
        {
            get { return _buffer; }
        }


        public void OnDataReceived(DataReceivedEventArgs args)
        {
            byte[] rawData = args.Data;
            // Chunks are appended in arrival order with no line splitting, so the buffer keeps
            // growing until Clear is called.
            _buffer.AddRange(rawData);
        }

        public StreamInputCapture(IDataReceiver receiver)
        {
            _receiver = receiver;
            Init();
        }

        private void Init()
        {
            // A null receiver is allowed: no event is hooked, and StartCapture then returns false.
            if (_receiver != null)
                _receiver.DataReceived += new DataReceivedCallBack(OnDataReceived);
        }

        public void Clear()
        {
            _buffer.Clear();
        }

        public bool StartCapture()
        {
            bool res = false;
            if (_receiver != null)
            {
                res = _receiver.Start();
            }
            return res;
        }

        public void StopCapture()
        {
            if (_receiver != null)
            {
                _receiver.Stop();
            }
        }
    }
}
