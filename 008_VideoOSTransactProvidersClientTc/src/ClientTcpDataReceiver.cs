using System;
using System.Net.Sockets;
using System.Threading;
using VideoOS.Transact;
using VideoOS.Transact.StreamInput;

namespace VideoOS.Transact.Providers.ClientTcp
{
    /// <summary>
    /// Summary description for TcpDataReceiver.
    /// </summary>
    public class ClientTcpDataReceiver : DataReceiverBase
    {
        /// <summary>
        /// Maximum time to wait for host to respond in milliseconds
        /// </summary>
        private int _readTimeout = ClientTcpConstants.DEFAULT_READTIMEOUT_INTERVAL;
        /// <summary>
        /// Maximum time without any data transmitted before connection is reset
        /// </summary>
        private int _idleTimeout = ClientTcpConstants.DEFAULT_IDLETIMEOUT_INTERVAL;

        private bool _stopFlag;
        private Thread _thread;

        private TcpClient _tcpClient;	// Please note: TcpClient is a wrapper for Socket

        private NetworkStream _readStream;	// The stream used to read from the host
        private byte[] _buffer; // The buffer to receive into
        private int _readBytesCount;   // The number of bytes read in the last attempt.
        private string _host = string.Empty;  // The host name or address

        private int _port;
        private bool _connected;
        Timer _reconnectTimer;
        private DateTime _idleSince = DateTime.Now;

        /// <summary/>
        public ClientTcpDataReceiver()
        {
        }

        private event DataReceivedCallBack _dataReceived;
        /// <summary>
        /// The DataReceived event occurs whenever the Receiver receives new data on the host.
        /// </summary>
        public override event DataReceivedCallBack DataReceived
        {
            add
            {
                _dataReceived += value;
            }
            remove
            {
                _dataReceived -= value;
            }
        }

        /// <summary>
        /// Initialize the data receiver with a set of properties that should be client tcp specific.
        /// </summary>
        /// <param name="props"></param>
        /// <returns></returns>
        public override bool Init(IProperties props)
        {
            bool initStatus = true;

            try
            {
                _host = props[ClientTcpConstants.HOST_KEY];
                if (_host == null || _host.Trim() == string.Empty)
                {
                    return false; // must have host name or ip address
                }

                _port = int.Parse(props[ClientTcpConstants.PORTNUMBER_KEY]); // if these don't parse then there is an invalid config
                _buffer = new byte[ClientTcpConstants.RECEIVE_BUFFERSIZE];

                // read timeout is optional and if not entered default will be used.
                try
                {
                    _readTimeout = int.Parse(props[ClientTcpConstants.READTIMEOUT_KEY]);
                }
                catch
                {
                    _readTimeout = ClientTcpConstants.DEFAULT_READTIMEOUT_INTERVAL;
                }

                try
                {
                    _idleTimeout = int.Parse(props[ClientTcpConstants.IDLETIMEOUT_KEY]);
                }
                catch
                {
                    _idleTimeout = ClientTcpConstants.DEFAULT_IDLETIMEOUT_INTERVAL;
                }

            }
            catch (Exception ex)
            {
                TransactLogger.LogException("Invalid ClientTcp properties", ex);
                _buffer = null;
                initStatus = false;
            }

            return initStatus;
        }


        /// <summary>
        /// Starts the data receiver.
        /// </summary>
        /// <remarks>
        /// After Start is called the receiver should make sure that any necessary resources
        /// are properly allocated and all required threads should be running. 
        /// </remarks>
        public override bool Start()
        {
            TransactLogger.LogDebug("ClientTcpDataReceiver.Starting: " + _host + ":" + _port);
            _stopFlag = false;

            try
            {
                //Start listening.
                if ((_thread == null) || !_thread.IsAlive)
                {
                    _thread = new Thread(new ThreadStart(ReadAndHandle));
                    _thread.Name = "ClientTcpDataReceiverReadThread";
                    _thread.Start();
                }
            }
            catch (Exception ex)
            {
                TransactLogger.LogException("ClientTcpDataReceiver.Start() failed", ex);
            }

            TransactLogger.LogDebug("ClientTcpDataReceiver.Started: " + _host + ":" + _port);
            return true;
        }

        /// <summary>
        /// Stops a data reciver.
        /// </summary>
        /// <remarks>
        /// After Stop is called the receiver should shutdown and clean up all resources used
        /// by the receiver, all threads should have ended as well.  No calls should be allowed
        /// to the receiver's events after Stop has been called.
        /// </remarks>
        public override void Stop()
        {
            TransactLogger.LogDebug("ClientTcpDataReceiver.Stopping: " + _host + ":" + _port);
            _stopFlag = true;

            if (_thread != null && _thread.IsAlive)
            {
                // give it 30 seconds to shut down
                bool ok = _thread.Join(30000);
                if (ok == false)
                {
                    TransactLogger.LogDebug("ClientTcpDataReceiver.Stop() failed to stop listener in 30 seconds - abort: " + _host + ":" + _port);
                    CloseConnection();
                    _thread.Join(); // wait for it to exit...
                    TransactLogger.LogDebug("ClientTcpDataReceiver.Stop() - abort completed: " + _host + ":" + _port);
                }
            }

            TransactLogger.LogDebug("ClientTcpDataReceiver.Stopped: " + _host + ":" + _port);
        }

        private void ReadAndHandle()
        {
            _reconnectTimer = new Timer(this.OnReconnectTimer, null, -1, -1);
            _reconnectTimer.Change(ClientTcpConstants.CONNECT_CHECK_INTERVAL * 1000, -1);
            while (!_stopFlag)
            {
                if (_connected)
                {
                    try
                    {
                        _readBytesCount = 0;
                        while (_readStream.CanRead && _readBytesCount == 0)
                        {
                            try
                            {
                                if (_readStream.DataAvailable)
                                    _idleSince = DateTime.Now;
                                else
                                    Thread.Sleep(10);
                                _readBytesCount = _readStream.Read(_buffer, 0, ClientTcpConstants.RECEIVE_BUFFERSIZE);
                                if (_readBytesCount > 0)
                                    _idleSince = DateTime.Now;
                                if (_readBytesCount == 0)
                                {
                                    break;
                                } 
                            }
                            catch (System.IO.IOException ioex)
                            {
                                TransactLogger.LogDebug("ClientTcpDataReceiver (IOException): Error in read loop: " + _host + ":" + _port + " Message: " + ioex);
                                if (!_stopFlag)
                                {
                                    CloseConnection();
                                    Connect();
                                }
                                else
                                {
                                    _reconnectTimer.Change(-1, -1);
                                    _reconnectTimer.Dispose();
                                    _reconnectTimer = null;
                                    TransactLogger.LogDebug("TCPClient ReadAndHandle ended from IOEX: " + _host + ":" + _port);
                                    return;
                                }
                            
                            }
                            if (_idleTimeout > 0 && (_idleSince + new TimeSpan(0, 0, _idleTimeout, 0, 0) < DateTime.Now))
                            {
                                TransactLogger.LogDebug("ClientTcpDataReceiver: No data received for " + Convert.ToString(_idleTimeout) + " minutes. Reconnecting...");
                                CloseConnection();
                                Connect();
                            }
                        }
                        if (_readBytesCount <= 0)
                        {
                            // Error 
                            TransactLogger.LogDebug("ClientTcpDataReceiver: Connection closed by host: " + _host + ":" + _port);
                            CloseConnection();
                            _reconnectTimer.Change(ClientTcpConstants.CONNECT_CHECK_INTERVAL * 1000, -1);
                        }
                        else
                            OnData();
                    }
                    catch (System.Threading.ThreadAbortException abortEx)
                    {
                        TransactLogger.LogDebug("ClientTcpDataReceiver: Receive thread aborted: " + _host + ":" + _port + " Message: " + abortEx);
                        CloseConnection();
                        return;
                    }
                    catch (System.Exception ex)
                    {
                        TransactLogger.LogDebug("ClientTcpDataReceiver: Error in read loop: " + _host + ":" + _port + " Message: " + ex);
                        CloseConnection();
                        _reconnectTimer.Change(ClientTcpConstants.CONNECT_CHECK_INTERVAL * 1000, -1);
                    }
                }
                else
                    Thread.Sleep(1);
            }
            _reconnectTimer.Change(-1,-1);
            _reconnectTimer.Dispose();
            _reconnectTimer = null;
            CloseConnection();
            TransactLogger.LogDebug("TCPClient ReadAndHandle ended: " + _host + ":" + _port);
        }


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
                TransactLogger.LogDebug("TCPClient connection failed to open: " + _host + ":" + _port);
                return false;
            }
            _connected = true;
            return true;
        }

        private void CloseConnection()
        {
            _connected = false;
            if (_tcpClient != null)
            {
                try
                {
                    if (_readStream != null) { _readStream.Close(); }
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
            try
            {
                if (!_connected)
                {
                    CloseConnection();
                    Connect();
                }
                if(!_connected)
                  _reconnectTimer.Change(ClientTcpConstants.CONNECT_CHECK_INTERVAL * 1000, Timeout.Infinite);
            }
            catch (Exception ex)
            {
                TransactLogger.LogDebug("TCPClient OnReconnectTimer failed: " + _host + ":" + _port + " Message: " + ex.Message);
            }
        }

        private void OnData()
        {
            if (_dataReceived != null)
            {
                // Copy the data to a smaller buffer
                byte[] readBuffer = new byte[_readBytesCount];
                Array.Copy(_buffer, readBuffer, _readBytesCount);

                // Notify of the new data and let the receivers do the 
                // data processing, they might prolong the data's life.
                DataReceivedEventArgs e = new DataReceivedEventArgs(readBuffer);
                _dataReceived(e);
            }
        }
    }
}
