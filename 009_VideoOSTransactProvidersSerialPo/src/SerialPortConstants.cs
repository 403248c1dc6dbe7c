/*
 * Property keys under which a serial-port source's port, baud rate, handshake, data bits, stop
 * bits and parity are written by the settings UI and read by the receiver and provider.
 */
namespace VideoOS.Transact.Providers.SerialPort
{
    public class SerialPortConstants
    {
        private SerialPortConstants() { }
        public static readonly string SERIALPORT_KEY = "SerialPort";
        public static readonly string BAUDRATE_KEY = "Baudrate";
        public static readonly string HANDSHAKE_KEY = "Handshake";
        public static readonly string DATABITS_KEY = "DataBits";
        public static readonly string STOPBITS_KEY = "StopBits";
        public static readonly string PARITY_KEY = "Parity"; 
    }
}
