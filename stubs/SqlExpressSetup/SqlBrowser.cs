/*
 * Stand-in for the SQL Browser that the SQL Server Express setup installs (a host program): it
 * answers a client's request for the port of a named instance (SQL Server Resolution Protocol,
 * UDP port 1434 of this machine) with the TCP port of the SQL Server stand-in.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SqlExpressSetup
{
    public static class SqlBrowser
    {
        /// <summary>The UDP port of the SQL Browser.</summary>
        private const int BrowserPort = 1434;
        /// <summary>A client's request for one instance: this byte, the instance name, a zero byte.</summary>
        private const byte ClientUnicastInstance = 0x04;
        /// <summary>The first byte of the answer, followed by the length of the text (2 bytes, little endian).</summary>
        private const byte ServerResponse = 0x05;

        /// <summary>
        /// Whether the browser's port is free, i.e. no browser runs.
        /// </summary>
        public static bool PortFree()
        {
            try
            {
                using (new UdpClient(new IPEndPoint(IPAddress.Loopback, BrowserPort)))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// Answers requests for the instance (its name compared without case) with its TCP port,
        /// until the process ends; requests for other instances go unanswered.
        /// </summary>
        public static void Run(string instance, int tcpPort)
        {
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, BrowserPort)))
            {
                while (true)
                {
                    IPEndPoint client = new IPEndPoint(IPAddress.Any, 0);
                    byte[] request = udp.Receive(ref client);
                    if (request.Length < 2 || request[0] != ClientUnicastInstance)
                        continue;
                    string name = Encoding.ASCII.GetString(request, 1, request.Length - 1).TrimEnd('\0');
                    if (!name.Equals(instance, StringComparison.OrdinalIgnoreCase))
                        continue;
                    byte[] text = Encoding.ASCII.GetBytes("ServerName;" + Environment.MachineName + ";InstanceName;" + instance.ToUpperInvariant()
                        + ";IsClustered;No;Version;9.00.1399.06;tcp;" + tcpPort + ";;");
                    byte[] answer = new byte[text.Length + 3];
                    answer[0] = ServerResponse;
                    answer[1] = (byte)(text.Length & 0xFF);
                    answer[2] = (byte)(text.Length >> 8);
                    text.CopyTo(answer, 3);
                    udp.Send(answer, answer.Length, client);
                }
            }
        }
    }
}
