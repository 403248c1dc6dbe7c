using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using VideoOS.Transact;
using VideoOS.Transact.StreamInput;

namespace VideoOS.Transact.Providers.TcpXml
{
	/// <summary>
	/// TcpXmlDataReceiver - encapsulates a connection to TCP XML host.
	/// </summary>
	public class TcpXmlDataReceiver : DataReceiverBase
	{
        private event DataReceivedCallBack _dataReceived;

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

		private bool _stopFlag = false;

		private Thread _thread;
		private TcpClient _tcpClient;
		private NetworkStream _readStream;
		private byte[] _buffer;

		private int _readBytesCount;

		private int _port;
		private int _readTimeout = TcpXmlConstants.DEFAULT_READTIMEOUT_INTERVAL;
		private int _idleTimeout = TcpXmlConstants.DEFAULT_IDLETIMEOUT_INTERVAL;
		private string _host = string.Empty;

		private DateTime _idleSince = DateTime.Now;
		private System.Threading.Timer _reconnectTimer;

		bool _connected = false;

		/// <summary>
		/// Constructor
		/// </summary>
		public TcpXmlDataReceiver()
		{
		}

		/// <summary>
		/// Initialize the receiver
		/// </summary>
		/// <param name="props">Properties within the TCP XML configuration</param>
		/// <returns>true = success; false = failed</returns>
		public override bool Init(IProperties props)
		{
			bool success = true;
			try
			{
				// The Host must be specified and not an empty string
				_host = props[TcpXmlConstants.HOST_KEY];
				if (_host == null || _host.Trim() == string.Empty)
				{
					return false;
				}

				// Port must be specified
				_port = int.Parse(props[TcpXmlConstants.PORTNUMBER_KEY]);

				// Create the buffer
				_buffer = new byte[TcpXmlConstants.RECEIVE_BUFFERSIZE];

				// ReadTimeout is a new option so be a little tolerant if missing
				try
				{
					_readTimeout = int.Parse(props[TcpXmlConstants.READTIMEOUT_KEY]);
				}
				catch
				{
					_readTimeout = TcpXmlConstants.DEFAULT_READTIMEOUT_INTERVAL;
				}
				// Idletimeout is a new option so be a little tolerant if missing
				try
				{
					_idleTimeout = int.Parse(props[TcpXmlConstants.IDLETIMEOUT_KEY]);
				}
				catch
				{
					_idleTimeout = TcpXmlConstants.DEFAULT_IDLETIMEOUT_INTERVAL;
				}
			}
			catch(Exception ex)
			{
				TransactLogger.LogException("Invalid TcpXml properties", ex);
				_buffer = null;
				success = false;
			}

			return success;
		}

		/// <summary>
		/// Start listening on port specified in Init.
		/// </summary>
		/// <returns>true = success; false = failed</returns>
		public override bool Start()
		{
			_stopFlag = false;

			try
			{
                // Create the thread that connects and waits for incomming data.
                if (_thread == null || !_thread.IsAlive)
                {
                    _thread = new Thread(ReadAndHandle);
                    _thread.Name = "TCPXmlDataReceiverReadThread";
                    _thread.Start();
                }
			}
			catch (Exception e) 
			{
				TransactLogger.LogException("TcpXmlDataReceiver.Start() failed", e);
			}

			return true;
		}

		/// <summary>
		/// Stop listening and terminate thread
		/// </summary>
        public override void Stop()
		{
			_stopFlag = true;
			if (_thread != null && _thread.IsAlive)
			{
				bool terminated = _thread.Join(10000); // 10 sec
				if (!terminated)
				{
					_thread.Abort();
				}
			}
		}

		/// <summary>
		/// Run-loop that connects and reads from TCP XML stream.
		/// </summary>
		private void ReadAndHandle()
		{
			// Create the timer
			_reconnectTimer = new System.Threading.Timer(OnReconnectTimer, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
			// Schedule reconnect timer to check connection
			_reconnectTimer.Change(TcpXmlConstants.CONNECT_CHECK_INTERVAL * 1000, System.Threading.Timeout.Infinite);


			while (!_stopFlag)
 			{
				if (_connected)
				{
					try
					{
						// Read next packet
						_readBytesCount = 0;
						while (_readStream.CanRead && _readBytesCount == 0)
						{
							try
							{
								if (_readStream.DataAvailable)
								{
									_idleSince = DateTime.Now;
								}
								else
								{
									Thread.Sleep(10);
								}

								_readBytesCount = _readStream.Read(_buffer, 0, TcpXmlConstants.RECEIVE_BUFFERSIZE);
								if (_readBytesCount > 0)
									_idleSince = DateTime.Now;
								if (_readBytesCount == 0)
								{
									break;
								}
							}
							// Catch timeout
							catch (System.IO.IOException exc)
							{
								if (exc.Message=="Unable to read data from the transport connection: A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond.")
								{
									TransactLogger.LogException("TcpXmlDataReceiver: Error in read loop", exc);
									CloseConnection();
									Connect();
								}
								else
								{
									throw exc;
								}
							}

							// Check if we should assume the socket is dead and reconnect
							if (_idleTimeout > 0 && _idleSince + new TimeSpan(0, 0, _idleTimeout, 0, 0) < DateTime.Now)
							{
								TransactLogger.LogDebug("TcpXmlDataReceiver: No data received for " + Convert.ToString(_idleTimeout) + " minutes. Reconnecting...");
								CloseConnection();
								Connect();
							}
						}

						if (_readBytesCount <= 0)
						{
							// Connection closed
							TransactLogger.LogDebug("TcpXmlDataReceiver: Connection closed by host");
							CloseConnection();

							// Schedule reconnect timer to check connection
							_reconnectTimer.Change(TcpXmlConstants.CONNECT_CHECK_INTERVAL * 1000, System.Threading.Timeout.Infinite);
						}
						else
						{
							// Deliver data
							OnData();
						}
					}
					catch (ThreadAbortException)
					{
						_reconnectTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
						_reconnectTimer.Dispose();
						_reconnectTimer = null;
						CloseConnection();
						return;
					}
					catch (Exception ex)
					{
						TransactLogger.LogException("TcpXmlDataReceiver: Error in read loop", ex);
						CloseConnection();

						// Schedule reconnect timer to check connection
						_reconnectTimer.Change(TcpXmlConstants.CONNECT_CHECK_INTERVAL * 1000, System.Threading.Timeout.Infinite);
					}
				}
				else
				{
					Thread.Sleep(1);
				}
			}

			// Stop reconnect timer
			_reconnectTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
			_reconnectTimer.Dispose();
			_reconnectTimer = null;
			CloseConnection();
		}

		/// <summary>
		/// Connects to the host.
		/// </summary>
		/// <returns>true = success; false = failure</returns>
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

		/// <summary>
		/// Closes the connection to the host.
		/// </summary>
		private void CloseConnection()
		{
			_connected = false;
			if (_tcpClient != null)
			{
				try
				{
					if (_readStream != null)
					{
						_readStream.Close();
					}
					_tcpClient.Close();
					_tcpClient = null;
				}
				catch (Exception ex)
				{
					TransactLogger.LogException("Error during TcpClient.Close()", ex);
				}
			}
		}

		/// <summary>
		/// Reconnect timer function. Checks connection and reconnects if not connected and reschedules itself.
		/// </summary>
		/// <param name="state"></param>
		private void OnReconnectTimer(object state)
		{
			if (!_connected)
			{
				CloseConnection();
				Connect();
			}

			if (!_connected)
			{
				_reconnectTimer.Change(TcpXmlConstants.CONNECT_CHECK_INTERVAL * 1000, System.Threading.Timeout.Infinite);
			}
		}

		/// <summary>
		/// Invoker for DataReceived events.
		/// </summary>
		private void OnData()
		{
			if (_dataReceived != null)
			{
				byte[] readBytes = new byte[_readBytesCount];
				Array.Copy(_buffer, readBytes, _readBytesCount);
                DataReceivedEventArgs args = new DataReceivedEventArgs(readBytes);
                _dataReceived(args);
			}
		}
	}
}
