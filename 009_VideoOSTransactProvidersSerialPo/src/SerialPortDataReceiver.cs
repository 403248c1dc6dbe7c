using System;
using System.Threading;
using System.Collections.Generic;
using VideoOS.Transact.StreamInput;
using VideoOS.Transact;
using VideoOS.IO.SerialPort;

namespace VideoOS.Transact.Providers.SerialPort
{
    /// <summary>
    /// Summary description for SerialPortDataReceiver.
    /// </summary>
    public class SerialPortDataReceiver : DataReceiverBase
    {
        #region Variables
        /// <summary>
        /// Holds bytes between OnByteRead and HandleData. Every access goes through AddToQ or
        /// GetQueue, which lock on this receiver.
        /// </summary>
        List<byte> _inputQueue = new List<byte>();

        const int _liveCheckInterval = 1000; // Interval at which to check that serial input is connected. 
        /// <summary>
        /// Bytes that arrive within 300 ms after StartSerial sets _startReadTime are dropped. For
        /// example, a byte at 250 ms is ignored and a byte at 301 ms is delivered.
        /// </summary>
        const int _clearInputTime = 300; // Serial readout slower than 300 ms should clear input Q.
        /// <summary>
        /// Starts at MinValue, so before the first StartSerial every byte is far past the 300 ms
        /// window and is accepted.
        /// </summary>
        DateTime _startReadTime = DateTime.MinValue;

        DataReceivedCallBack _dataReceivedHandler;
        SerCommAsync _serComm;
        System.Threading.Timer _inputTimer; // Check input state
        readonly object _portLock = new object(); // Guards replacing and closing of _serComm
        readonly object _timerLock = new object(); // Guards _inputTimer and _stopped
        volatile bool _stopped; // Set by Stop so no timer is armed afterwards
        #endregion Variables

        #region Properties
        /// <summary>
        /// The add and remove accessors retry with CompareExchange until no other thread has
        /// changed the handler in between. Subscribers can therefore be added or removed from any
        /// thread without a lock.
        /// </summary>
        private event DataReceivedCallBack _dataReceived
        {
            add
            {
                DataReceivedCallBack dataReceived;
                DataReceivedCallBack comparing = this._dataReceivedHandler;
                do
                {
                    dataReceived = comparing;
                    DataReceivedCallBack callView = (DataReceivedCallBack)Delegate.Combine(dataReceived, value);
                    comparing = System.Threading.Interlocked.CompareExchange(ref this._dataReceivedHandler, callView, dataReceived);
                }
                while ((object)comparing != (object)dataReceived);
            }
            remove
            {
                DataReceivedCallBack dataReceived;
                DataReceivedCallBack comparing = this._dataReceivedHandler;
                do
                {
                    dataReceived = comparing;
                    DataReceivedCallBack callView = (DataReceivedCallBack)Delegate.Remove(dataReceived, value);
                    comparing = System.Threading.Interlocked.CompareExchange(ref this._dataReceivedHandler, callView, dataReceived);
                }
                while ((object)comparing != (object)dataReceived);
            }
        }

        /// <summary>
        /// False when no port object exists, for example between StopSerial and StartSerial, so the
        /// timer treats that state as offline.
        /// </summary>
        private bool IsRunning
        {
            get
            {
                bool isOn = false;
                if (_serComm != null)
                {
                    isOn = _serComm.Online;
                }
                return isOn;
            }
        }

        /// <summary>
        /// Port COMx 
        /// </summary>
        public int PortNumber
        {
            // Stored as text like every other property. The number N stands for port COMN.
            get { return GetIntProperty(SerialPortConstants.SERIALPORT_KEY); }
            set { SetProperty(SerialPortConstants.SERIALPORT_KEY, value); }
        }

        /// <summary>
        /// Bit rate
        /// </summary>
        public int Baud
        {
            get { return GetIntProperty(SerialPortConstants.BAUDRATE_KEY); }
            set { SetProperty(SerialPortConstants.BAUDRATE_KEY, value); }
        }

        /// <summary>
        /// Handshake
        /// </summary>
        public HandshakeType Handshake
        {
            get
            {
                HandshakeType hs = HandshakeType.none;
                try
                {
                    // A missing key keeps none. Text that does not match an enum name, ignoring
                    // case, is logged and also gives none.
                    string handshake = Props[SerialPortConstants.HANDSHAKE_KEY];
                    if (handshake != null)
                        hs = (HandshakeType)System.Enum.Parse(typeof(HandshakeType), handshake, true);
                }
                catch (System.Exception ex)
                {
                    TransactLogger.LogException("Failed to retrieve Handshake type", ex);
                    hs = HandshakeType.none;
                }
                return hs;
            }
            set { SetProperty(SerialPortConstants.HANDSHAKE_KEY, value.ToString()); }
        }

        public ParityType Parity
        {
            get
            {
                ParityType pt = ParityType.none;
                try
                {
                    // A missing key or text that does not parse gives none, the same rule as
                    // Handshake.
                    string parity = Props[SerialPortConstants.PARITY_KEY];
                    if (parity != null)
                        pt = (ParityType)System.Enum.Parse(typeof(ParityType), parity, true);
                }
                catch (System.Exception ex)
                {
                    TransactLogger.LogException("Failed to retrieve Parity type", ex);
                    pt = ParityType.none;
                }
                return pt;
            }
            set { SetProperty(SerialPortConstants.PARITY_KEY, value.ToString()); }
        }

        /// <summary>
        /// Data bits
        /// </summary>
        public int DataBits
        {
            get { return GetIntProperty(SerialPortConstants.DATABITS_KEY); }
            set { SetProperty(SerialPortConstants.DATABITS_KEY, value); }
        }

        public StopBitsType StopBits
        {
            get
            {
                StopBitsType sb = StopBitsType.None;
                try
                {
                    // A missing key or text that does not parse gives None, the same rule as
                    // Handshake.
                    string stopbits = Props[SerialPortConstants.STOPBITS_KEY];
                    if (stopbits != null)
                        sb = (StopBitsType)System.Enum.Parse(typeof(StopBitsType), stopbits, true);
                }
                catch (System.Exception ex)
                {
                    TransactLogger.LogException("Failed to retrieve stop bits type", ex);
                    sb = StopBitsType.None;
                }
                return sb;
            }
            set { SetProperty(SerialPortConstants.STOPBITS_KEY, value.ToString()); }
        }
        #endregion Properties

        #region Transact events
        /// <summary>
        /// Called when new data is available for a stream
        /// </summary>
        public override event DataReceivedCallBack DataReceived
        {
            add
            {
                // Handlers are kept in the private lock-free event, which HandleData reads
                // directly.
                this._dataReceived += value;
            }
            remove
            {
                this._dataReceived -= value;
            }
        }
        #endregion Transact events

        #region Transact methods
        /// <summary>
        /// Must be implemented by receiver. Configures the receiver. Connnects to servers
        /// Returns true if receiver can be started
        /// </summary>
        /// <param name="props"></param>
        /// <returns></returns>
        public override bool Init(IProperties props)
        {
            // Only stores the properties. The port is not opened until Start, so Init always
            // returns true.
            this.Props = props;
            return true;
        }


        /// <summary>
        /// Must be implemented by receiver. Start the receiving. Connect and receive
        /// </summary>
        /// <returns></returns>
        public override bool Start()
        {
            bool ok = true;
            try
            {
                TransactLogger.LogDebug("SerialPortDataReceiver.Start()");
                _stopped = false;
                // StartSerial catches errors from opening the port itself. An exception reaching
                // this catch comes from building or configuring the port object.
                lock (_portLock)
                {
                    StartSerial();
                }
            }
            catch (System.Exception ex)
            {
                TransactLogger.LogException("Failed to start reading serial port", ex);
                ok = false;
                // Even after a failed start the timer runs, so OnTimer keeps retrying until the
                // port comes up.
                StartTimer();
            }

            return ok;
        }

        /// <summary>
        /// Must be implemented by receiver. Stops the receiving. Disconnect.
        /// </summary>
        public override void Stop()
        {
            TransactLogger.LogDebug("SerialPortDataReceiver.Stop()");
            // The timer is deleted first so OnTimer cannot restart the port while it is being
            // closed.
            lock (_timerLock)
            {
                _stopped = true;
                DeleteTimer();
            }
            lock (_portLock)
            {
                StopSerial();
            }
        }
        #endregion Transact methods

        #region Private methods
        /// <summary>
        /// Start serial port input
        /// </summary>
        private void StartSerial()
        {
            // Start reading data

            _serComm = new SerCommAsync();
            // The handler is attached before Start so that no byte is read without a handler in
            // place.
            _serComm.OnByteRead = new ByteReadEvHandler(OnByteRead);
            _serComm.PortNumber = PortNumber;
            _serComm.Baud = Baud;
            _serComm.Handshake = Handshake;
            _serComm.Parity = Parity;
            _serComm.DataBits = DataBits;
            _serComm.StopBits = StopBits;
            try
            {
                // An open failure is only logged. The timer started below notices the port is
                // offline and restarts it.
                _serComm.Start();
            }
            catch (Exception err)
            {
                TransactLogger.LogDebug("StartSerial failed: " + err.Message);
            }

            StartTimer();
            // Marks the start of the 300 ms window in which incoming bytes are discarded.
            _startReadTime = DateTime.Now;
        }

        /// <summary>
        /// Stop serial port input
        /// </summary>
        private void StopSerial()
        {
            StopTimer();

            if (_serComm != null)
            {
                // Stop is called before Dispose, and the field is cleared so IsRunning reports
                // false afterwards.
                _serComm.Stop();
                _serComm.Dispose();
                _serComm = null;
            }
            // Force garbage collection to remove timer. Timer exists after dispose.
            GC.Collect();
        }

        /// <summary>
        /// Add new byte to QUEUE
        /// </summary>
        /// <param name="by"></param>
        private void AddToQ(byte by)
        {
            lock (this)
            {
                _inputQueue.Add(by);
            }
        }

        /// <summary>
        /// Return Queue and empty it.
        /// </summary>
        /// <returns></returns>
        private byte[] GetQueue()
        {
            lock (this)
            {
                // Copy and clear happen under one lock, so a byte added by another thread is
                // either in this batch or left for the next, never lost between the two steps.
                byte[] buffer = _inputQueue.ToArray();
                _inputQueue.Clear();
                return buffer;
            }
        }

        /// <summary>
        /// On byte read from serial port
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        private void OnByteRead(Object sender, SerCommEvArgByte arg)
        {
            // Pausing the live check while a byte is handled keeps OnTimer from restarting the
            // port during a delivery.
            StopTimer(); // Stop timer from firing                
            byte by = arg.byRet;
            DateTime now = DateTime.Now;
            TimeSpan span = (now - _startReadTime);
            int ms = (int)span.TotalMilliseconds;
            // Each accepted byte is queued and then sent at once, so a batch normally holds one
            // byte.
            if (ms > _clearInputTime)
            {
                AddToQ(by);

                HandleData();
            }
            // Re-arms the one-shot timer, so the live check comes 1000 ms after the last byte.
            StartTimer();
        }

        /// <summary>
        /// Creates the timer for receiver
        /// </summary>
        private void CreateTimer()
        {
            // Created idle. StartTimer arms it for a single firing each time it is called.
            _inputTimer = new Timer(this.OnTimer, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Deletes the timer for receiver
        /// </summary>
        private void DeleteTimer()
        {
            lock (_timerLock)
            {
                if (_inputTimer != null)
                {
                    _inputTimer.Dispose();
                    _inputTimer = null;
                }
            }
        }

        /// <summary>
        /// Starts receiver timer
        /// </summary>
        private void StartTimer()
        {
            lock (_timerLock)
            {
                if (_stopped)
                    return;
                if (_inputTimer == null)
                    CreateTimer();
                // Period Infinite makes it one-shot. OnTimer must call StartTimer again to keep
                // checking.
                _inputTimer.Change(_liveCheckInterval, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Stops receiver timer
        /// </summary>
        private void StopTimer()
        {
            lock (_timerLock)
            {
                if (_inputTimer != null)
                    _inputTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Checks if serial input is live. in case of problems, restart serial input
        /// </summary>
        /// <param name="state"></param>
        private void OnTimer(Object state)
        {
            lock (_portLock)
            {
                if (_stopped)
                    return;
                // Check serial input state
                if (IsRunning)
                {
                    // The port is online, so the timer is re-armed and nothing else is done.
                    StartTimer();
                    return;
                }

                // Serial input not running - restart serial input
                string warning = "Restarting serial comm. on timer";
                TransactLogger.LogDebug(warning);
                StopSerial();
                // StartSerial re-arms the timer, so checking continues even if this restart fails
                // again.
                StartSerial();
            }
        }

        /// <summary>
        /// Handles serial input
        /// </summary>
        private void HandleData()
        {
            byte[] buffer = GetQueue();
            // The handler is read once into a local copy, so a handler removed between the
            // check and the call cannot leave a null call.
            DataReceivedCallBack handler = _dataReceivedHandler;
            if (handler != null)
            {
                // The buffer is a new array and is never reused by the receiver.
                handler(new DataReceivedEventArgs(buffer));
            }
        }
        #endregion Private methods
    }
}
