/*
 * Reads a TCP byte stream from a configured host and port on a background thread and raises
 * DataReceived with a copy of each chunk read. Init parses the properties, Start launches
 * ReadAndHandle, and Stop sets a flag and joins that thread. The read thread does not connect by
 * itself: a one-shot timer calls OnReconnectTimer, which calls Connect and re-arms itself until it
 * succeeds, while the read loop waits for _connected. When the host closes the connection or an
 * error occurs, the loop closes the connection and re-arms the timer. An idle timeout and one
 * specific IOException reconnect inline instead. _connected, _tcpClient and _readStream are used
 * by both the read thread and the timer callback thread.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using VideoOS.Transact.StreamInput;

namespace VideoOS.Transact.Providers.TroyBox
{
    ///<summary>
    /// A IDataReveiver implementation for Troy Box
    /// </summary>
    public class TroyBoxDataReceiver : DataReceiverBase
    {
        /// <summary>
        /// Applied to NetworkStream.ReadTimeout in milliseconds.
        /// </summary>
        private int _readTimeout = TroyBoxConstants.DEFAULT_READTIMEOUT_INTERVAL;
        /// <summary>
        /// In minutes. 0 disables the idle reconnect check in the read loop.
        /// </summary>
        private int _idleTimeout = TroyBoxConstants.DEFAULT_IDLETIMEOUT_INTERVAL;
        private string _host = string.Empty;

        /// <summary>
        /// Backing delegate for DataReceived. It is null when nobody subscribes, and OnData checks
        /// for that.
        /// </summary>
        private event DataReceivedCallBack _dataReceived;
        /// <summary>
        /// Set by Stop and polled by the read loop and the timer callback.
        /// </summary>
        private bool _stopFlag = false;
        private Thread _thread;
        private TcpClient _tcpClient;
        private NetworkStream  _readStream;
        /// <summary>
        /// Time of the last data or connect, compared against _idleTimeout.
        /// </summary>
        private DateTime       _idleSince = DateTime.Now;

        /// <summary>
        /// Reused for every read, so OnData copies the bytes out before raising the event.
        /// </summary>
        private byte[] _buffer;
        private int _readBytesCount;
        private int _port;
        /// <summary>
        /// True only after Connect succeeds. The read loop idles while it is false.
        /// </summary>
        private bool _connected = false;

        /// <summary>
        /// One-shot timer: the period is always -1, so each firing must be re-armed with Change.
        /// </summary>
        private Timer _reconnectTimer;

        /// <summary>
        /// Event if data is received
        /// </summary>
        public override event DataReceivedCallBack DataReceived
        {
            add { _dataReceived += value; }
            remove { _dataReceived -= value; }
        }
        
        /// <summary>
        /// Initialize the data receiver
        /// </summary>
        /// <param name="props">Properties</param>
        /// <returns>True if success</returns>
        public override bool Init(IProperties props)
        {
            // An empty or whitespace host returns false without logging. A missing or non-numeric
            // port throws into the outer catch, which logs the error and returns false.
            bool result= true;

            try
            {
                _host = props[TroyBoxConstants.HOST_KEY];
                if (_host == null || _host.Trim() == string.Empty)
                    return false;                

                _port = int.Parse(props[TroyBoxConstants.PORTNUMBER_KEY]);

                _buffer = new Byte[TroyBoxConstants.RECEIVE_BUFFERSIZE];
                try
                {
                    // A missing or unparsable value, such as "abc", falls back to the 3600000 ms
                    // default instead of failing Init.
                    _readTimeout = int.Parse(props[TroyBoxConstants.READTIMEOUT_KEY]);
                }
                catch
                {
                    _readTimeout = TroyBoxConstants.DEFAULT_READTIMEOUT_INTERVAL;
                }
                try
                {
                    _idleTimeout = int.Parse(props[TroyBoxConstants.IDLETIMEOUT_KEY]);
                }
                catch
                {
                    _idleTimeout = TroyBoxConstants.DEFAULT_IDLETIMEOUT_INTERVAL;
                } 

            }
            catch (Exception e)
            {
                TransactLogger.LogException("Invalid TroyBox properties", e);
                _buffer = null;
                result = false;
            }

            return result;
        }

        
        /// <summary>
        /// Start the data receiver. Starts a thread reading from the network connection
        /// </summary>
        /// <returns>True if success</returns>
        public override bool Start()
        {
            // Returns true even when thread creation fails; the failure is only logged. A new
            // thread is created only when none is alive, so calling Start twice does not start two
            // readers.
            _stopFlag = false;
            try
            {
                if (_thread == null || ! _thread.IsAlive)
                {
                    // create a thread for async reading
                    _thread = new Thread(new ThreadStart(ReadAndHandle));
                    _thread.Name = "TroyBoxDataReceiverReadThread";
                    _thread.Start();
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("TroyBoxDataReceiver.Start() failed", e);
            }

            return true;
        }
        
        /// <summary>
        /// Stop the data receiver
        /// </summary>
        public override void Stop()
        {
            _stopFlag= true;
            if (_thread != null && _thread.IsAlive)
            {
                // Waits up to 10 seconds for the loop to notice the flag, then aborts the thread.
                bool ok = _thread.Join(10000);
                if (!ok)
                {
                    // force the thread to terminate - it apparently didnt stop itself when asked
                    _thread.Abort();
                }
            }
        }

        /// <summary>
        /// Read incomming data. This function is called by a thread which makes this method ok to be blocking
        /// </summary>
        private void ReadAndHandle()
        {
            // Created disabled, then armed to fire once after 10 seconds. The first connect
            // attempt therefore happens 10 seconds after Start.
            _reconnectTimer = new Timer(OnReconnectTimer, null, -1, -1);
            _reconnectTimer.Change(TroyBoxConstants.CONNECT_CHECK_INTERVAL * 1000, -1);

            const int waitInterval = 10; //ms

            while (!_stopFlag)
            {
                if (!_connected)
                {
                    // Waits in 1 ms steps while the timer callback establishes the connection.
                    Thread.Sleep(1);
                    continue;
                }

                try
                {
                    // Reset so the inner loop keeps polling until a read yields bytes.
                    _readBytesCount = 0;                    
                    
                    // Read is called only when DataAvailable is true, so it should not block.
                    // Otherwise the loop sleeps 10 ms and rechecks the stop flag and the idle
                    // time.
                    while (!_stopFlag && _readStream.CanRead && _readBytesCount == 0)
                    {                        
                        try
                        {
                            if (_readStream.DataAvailable)
                            {
                                _idleSince = DateTime.Now;
                                _readBytesCount = _readStream.Read(_buffer, 0, TroyBoxConstants.RECEIVE_BUFFERSIZE);                                
                            }                                
                            else
                                Thread.Sleep(waitInterval);


                        } //try/catch to catch non valid connections (no ack to connect)
                        catch (System.IO.IOException ioe)
                        {
                            // Only an exception with exactly this message reconnects inline. Any
                            // other IOException is rethrown to the outer catch, which closes the
                            // connection and leaves reconnecting to the timer.
                            if (ioe.Message == @"Unable to read data from the transport connection: A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond.")
                            {
                                TransactLogger.LogException("TroyBoxDataReceiver: Error in read loop", ioe);
                                CloseConnection();
                                Connect();                               
                            }
                            else
                                throw ioe;
                            //this has shown possible when we have network issues/restarts. As Read blocks we think we have success but never gets any data.
                            //We now handle ourselves, and dont get blocked                            
                        }

                        // TimeSpan(days, hours, minutes, seconds, ms) makes _idleTimeout minutes.
                        // For example, a value of 5 reconnects once no data has arrived for 5
                        // minutes since _idleSince.
                        if (_idleTimeout > 0 && _idleSince + new TimeSpan(0,0,_idleTimeout,0,0) < DateTime.Now)
                        {                            
                            TransactLogger.LogDebug("TroyBoxDataReceiver: No data received for "+Convert.ToString(_idleTimeout)+" minutes. Reconnecting...");
                            CloseConnection();
                            Connect();
                        }
                    }

                    // Reached with zero bytes when the stop flag is set or the stream can no
                    // longer read. Either case is treated as closed: the connection is closed and
                    // the timer is re-armed for 10 seconds. When stopping, the timer callback then
                    // returns at once.
                    if (_readBytesCount < 1)
                    {
                        // connection closed by host
                        TransactLogger.LogDebug("TroyBoxDataReceiver: Connection closed by host");
                        CloseConnection();
                        _reconnectTimer.Change(TroyBoxConstants.CONNECT_CHECK_INTERVAL * 1000, -1);
                    }
                    else
                    {
                        OnData();
                    }
                }
                catch(ThreadAbortException)
                {
                    return;
                }
                catch (Exception e)
                {
                    TransactLogger.LogException("TroyBoxDataReceiver: Error in read loop", e);
                    CloseConnection();
                    _reconnectTimer.Change(TroyBoxConstants.CONNECT_CHECK_INTERVAL * 1000, -1);
                }

                
            }

            // Clean up and dispose timer
            _reconnectTimer.Change(-1, -1);
            using (ManualResetEvent timerDone = new ManualResetEvent(false))
            {
                // Dispose(WaitHandle) signals once any running callback has finished, so
                // OnReconnectTimer cannot touch the connection after this wait.
                if (_reconnectTimer.Dispose(timerDone))
                    timerDone.WaitOne();
            }
            CloseConnection();
            // A callback that still reads the field sees null and returns.
            _reconnectTimer = null;
        }

        /// <summary>
        /// Creates a client only when _tcpClient is null; otherwise it just marks the connection as
        /// connected. If the connect attempt throws, the unconnected client stays in _tcpClient
        /// until CloseConnection discards it.
        /// </summary>
        private bool Connect()
        {
            try
            {
                if (_tcpClient == null)
                {                    
                    _tcpClient = new TcpClient();
                    _tcpClient.Connect(_host, _port);                    
                    _readStream = _tcpClient.GetStream();                    
                    _readStream.ReadTimeout = _readTimeout;
                    _idleSince = DateTime.Now;
                }
            }
            catch
            {
                _connected = false;
                return false;
            }
            _connected = true;

            return true;
        }

        private void CloseConnection()
        {
            // Cleared first so the read loop stops using the stream. _tcpClient is nulled only if
            // both Close calls succeed.
            _connected = false;

            if (_tcpClient != null)
            {
                try
                {
                    if (_readStream != null)
                        _readStream.Close();
                   
                    _tcpClient.Close();
                    _tcpClient = null;
                }
                catch (Exception ex)
                {
                    TransactLogger.LogException("Error during TcpClient.Close()", ex);                    
                }
            }
        }

        private void OnReconnectTimer(object state)
        {
            // Copied locally because the read thread may set the field to null concurrently.
            Timer timer = _reconnectTimer;
            if (_stopFlag || timer == null)
                return;

            if (!_connected)
            {
                // Discards the client left by a failed attempt so that Connect builds a fresh one.
                CloseConnection();
                Connect();
            }

            // Re-arms for another 10 seconds only while still disconnected. Once connected, the
            // timer stays idle until the read loop re-arms it.
            if (!_connected && !_stopFlag)
            {
                try
                {
                    timer.Change(TroyBoxConstants.CONNECT_CHECK_INTERVAL * 1000, -1);
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        private void OnData()
        {
            if (_dataReceived != null)
            {
                // Copies only the bytes read, so a 300-byte read gives subscribers a 300-byte
                // array that the next read into _buffer cannot overwrite.
                byte[] data = new byte[_readBytesCount];
                Array.Copy(_buffer, data, _readBytesCount);
                DataReceivedEventArgs args = new DataReceivedEventArgs(data);
                _dataReceived(args);
            }
        }
    }
}
