/*
 * Stand-in for IPHelper, MIB_EXTCPTABLE and MIB_EXTCPROW of the IpHlpApidotnet library, the
 * wrapper of the Windows IP helper's extended TCP table. Here the table is read from this
 * machine's kernel (/proc/net/tcp and /proc/net/tcp6), and each row's owning process is found by
 * the socket it holds among the open files of the processes (/proc/<pid>/fd).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;

namespace IpHlpApidotnet
{
    /// <summary>
    /// One TCP connection or listener of this machine and the process that owns it.
    /// </summary>
    public class MIB_EXTCPROW
    {
        /// <summary>The local end point.</summary>
        public IPEndPoint Local;
        /// <summary>The remote end point.</summary>
        public IPEndPoint Remote;
        /// <summary>The id of the owning process; 0 when it is not known.</summary>
        public int dwProcessId;
    }

    /// <summary>
    /// The TCP table of this machine.
    /// </summary>
    public class MIB_EXTCPTABLE
    {
        /// <summary>The rows of the table.</summary>
        public MIB_EXTCPROW[] table = new MIB_EXTCPROW[0];
    }

    /// <summary>
    /// Reads the TCP table of this machine.
    /// </summary>
    public class IPHelper
    {
        /// <summary>
        /// The table that the last GetExTcpConnections read.
        /// </summary>
        public MIB_EXTCPTABLE TcpExConnections = new MIB_EXTCPTABLE();

        /// <summary>
        /// Reads the TCP connections and listeners of this machine, with their owning processes,
        /// into TcpExConnections.
        /// </summary>
        public void GetExTcpConnections()
        {
            Dictionary<string, int> owners = GetSocketOwners();
            List<MIB_EXTCPROW> rows = new List<MIB_EXTCPROW>();
            foreach (string file in new string[] { "/proc/net/tcp", "/proc/net/tcp6" })
            {
                if (!File.Exists(file))
                    continue;
                string[] lines = File.ReadAllLines(file);
                // The first line names the columns: sl local_address rem_address st ... inode
                for (int i = 1; i < lines.Length; i++)
                {
                    string[] fields = lines[i].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (fields.Length < 10)
                        continue;
                    MIB_EXTCPROW row = new MIB_EXTCPROW();
                    row.Local = ParseEndPoint(fields[1]);
                    row.Remote = ParseEndPoint(fields[2]);
                    owners.TryGetValue(fields[9], out row.dwProcessId);
                    rows.Add(row);
                }
            }
            TcpExConnections = new MIB_EXTCPTABLE();
            TcpExConnections.table = rows.ToArray();
        }

        /// <summary>
        /// Parses an address of the kernel's table: hex address bytes (in 32-bit words of the
        /// machine's byte order), a colon and the hex port.
        /// </summary>
        private static IPEndPoint ParseEndPoint(string text)
        {
            string[] parts = text.Split(':');
            byte[] address = new byte[parts[0].Length / 2];
            for (int word = 0; word < address.Length; word += 4)
            {
                uint value = uint.Parse(parts[0].Substring(word * 2, 8), NumberStyles.HexNumber);
                byte[] bytes = BitConverter.GetBytes(value);
                if (!BitConverter.IsLittleEndian)
                    Array.Reverse(bytes);
                Array.Copy(bytes, 0, address, word, 4);
            }
            return new IPEndPoint(new IPAddress(address), int.Parse(parts[1], NumberStyles.HexNumber));
        }

        /// <summary>
        /// Maps the inode of every socket that a process of this machine holds open to that
        /// process's id. Processes whose files cannot be read are left out.
        /// </summary>
        private static Dictionary<string, int> GetSocketOwners()
        {
            Dictionary<string, int> owners = new Dictionary<string, int>();
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                if (!int.TryParse(Path.GetFileName(dir), out pid))
                    continue;
                try
                {
                    foreach (string fd in Directory.GetFiles(Path.Combine(dir, "fd")))
                    {
                        string target = Utils.ReadLink(fd);
                        // A socket reads as "socket:[inode]".
                        if (target != null && target.StartsWith("socket:["))
                            owners[target.Substring(8, target.Length - 9)] = pid;
                    }
                }
                catch (Exception)
                {
                    // The process ended or its files are not ours to read.
                }
            }
            return owners;
        }
    }
}
