/*
 * Stand-in for SerCommAsync and its types of the maker's serial library VideoOS.IO.SerialPort:
 * reads a serial port byte by byte and hands every byte to OnByteRead. Built on System.IO.Ports;
 * since Mono raises no DataReceived, a thread of its own reads the port. Port number N is the
 * device named by the environment setting SERIALPORT_COM<N> (e.g. a pseudo-terminal), else COM<N>
 * on Windows and /dev/ttyS<N-1> elsewhere. A device without modem lines (a pseudo-terminal), which
 * refuses the DTR line that Mono's System.IO.Ports sets on opening, is read directly (Mono.Posix).
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Threading;
using Mono.Unix.Native;

namespace VideoOS.IO.SerialPort
{
    /// <summary>
    /// Handshake (flow control) of the port.
    /// </summary>
    public enum HandshakeType { none, rtschallengr, xonxoff, xtschallengr }

    /// <summary>
    /// Parity of the port.
    /// </summary>
    public enum ParityType { none, even, mark, odd, space }

    /// <summary>
    /// Stop bits of the port; None is the line's default of one stop bit.
    /// </summary>
    public enum StopBitsType { None, One, Two }

    /// <summary>
    /// The byte read from the port.
    /// </summary>
    public class SerCommEvArgByte : EventArgs
    {
        /// <summary>
        /// The byte read.
        /// </summary>
        public byte byRet;

        public SerCommEvArgByte(byte by)
        {
            byRet = by;
        }
    }

    /// <summary>
    /// Called for every byte read from the port.
    /// </summary>
    public delegate void ByteReadEvHandler(object sender, SerCommEvArgByte arg);

    /// <summary>
    /// Reads a serial port on a thread of its own and reports each byte through OnByteRead.
    /// </summary>
    public class SerCommAsync : IDisposable
    {
        private const int ReadTimeout = 500;
        private System.IO.Ports.SerialPort _port;
        // The device read directly, when it has no modem lines.
        private Stream _device;
        private Thread _reader;
        private volatile bool _online;

        /// <summary>
        /// Called for every byte read.
        /// </summary>
        public ByteReadEvHandler OnByteRead;

        /// <summary>
        /// Port number: N is COMN.
        /// </summary>
        public int PortNumber { get; set; }

        public int Baud { get; set; }

        public HandshakeType Handshake { get; set; }

        public ParityType Parity { get; set; }

        public int DataBits { get; set; }

        public StopBitsType StopBits { get; set; }

        /// <summary>
        /// True while the port is open and being read.
        /// </summary>
        public bool Online
        {
            get { return _online; }
        }

        /// <summary>
        /// Opens the port and starts reading it; throws if it cannot be opened.
        /// </summary>
        public void Start()
        {
            Stop();
            System.IO.Ports.SerialPort port = new System.IO.Ports.SerialPort(DeviceName(PortNumber));
            if (Baud > 0)
                port.BaudRate = Baud;
            if (DataBits > 0)
                port.DataBits = DataBits;
            port.Parity = (System.IO.Ports.Parity)Enum.Parse(typeof(System.IO.Ports.Parity), Parity.ToString(), true);
            port.StopBits = StopBits == StopBitsType.Two ? System.IO.Ports.StopBits.Two : System.IO.Ports.StopBits.One;
            switch (Handshake)
            {
                case HandshakeType.rtschallengr: port.Handshake = System.IO.Ports.Handshake.RequestToSend; break;
                case HandshakeType.xonxoff: port.Handshake = System.IO.Ports.Handshake.XOnXOff; break;
                case HandshakeType.xtschallengr: port.Handshake = System.IO.Ports.Handshake.RequestToSendXOnXOff; break;
                default: port.Handshake = System.IO.Ports.Handshake.None; break;
            }
            port.ReadTimeout = ReadTimeout;
            try
            {
                port.Open();
                _port = port;
            }
            catch (IOException)
            {
                // Mono sets the DTR line on opening, which a pseudo-terminal refuses: read it directly.
                if (Path.DirectorySeparatorChar == '\\')
                    throw;
                OpenDevice(port.PortName);
            }
            _online = true;
            _reader = new Thread(Read);
            _reader.IsBackground = true;
            _reader.Name = "SerCommAsync " + port.PortName;
            _reader.Start();
        }

        /// <summary>
        /// Stops reading and closes the port.
        /// </summary>
        public void Stop()
        {
            _online = false;
            Thread reader = _reader;
            _reader = null;
            if (reader != null && reader != Thread.CurrentThread)
                reader.Join();
            if (_port != null)
            {
                _port.Close();
                _port = null;
            }
            if (_device != null)
            {
                _device.Close();
                _device = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Read()
        {
            System.IO.Ports.SerialPort port = _port;
            while (_online)
            {
                int by;
                try
                {
                    by = port != null ? port.ReadByte() : ReadDevice();
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception)
                {
                    // The port is gone (closed or failed): report it offline.
                    _online = false;
                    break;
                }
                if (by < 0)
                {
                    _online = false;
                    break;
                }
                ByteReadEvHandler handler = OnByteRead;
                if (handler != null)
                    handler(this, new SerCommEvArgByte((byte)by));
            }
        }

        // Kept apart, so Mono.Posix is only loaded where a device is read directly.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenDevice(string device)
        {
            int fd = Syscall.open(device, OpenFlags.O_RDONLY | OpenFlags.O_NOCTTY | OpenFlags.O_NONBLOCK);
            if (fd == -1)
                throw new IOException("Cannot open " + device + ": " + Stdlib.GetLastError());
            _device = new Mono.Unix.UnixStream(fd, true);
        }

        // Reads one byte of the device, waiting at most ReadTimeout; -1 when the device is gone.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int ReadDevice()
        {
            Mono.Unix.UnixStream device = (Mono.Unix.UnixStream)_device;
            Pollfd[] poll = { new Pollfd { fd = device.Handle, events = PollEvents.POLLIN } };
            if (Syscall.poll(poll, 1, ReadTimeout) == 0)
                throw new TimeoutException();
            byte[] buffer = new byte[1];
            try
            {
                return device.Read(buffer, 0, 1) == 1 ? buffer[0] : -1;
            }
            catch (Mono.Unix.UnixIOException e) when (e.ErrorCode == Errno.EAGAIN)
            {
                throw new TimeoutException();
            }
        }

        private static string DeviceName(int portNumber)
        {
            string device = Environment.GetEnvironmentVariable("SERIALPORT_COM" + portNumber);
            if (!string.IsNullOrEmpty(device))
                return device;
            if (Path.DirectorySeparatorChar == '\\')
                return "COM" + portNumber;
            return "/dev/ttyS" + (portNumber - 1);
        }
    }
}
