/*
 * Stand-in for Check of the maker's library VideoOS.dotNet, the checker of connection licence
 * keys (CLK). The real key scheme is the maker's and cannot be had, so this checker accepts no
 * key. getMac answers this machine's MAC address.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace VideoOS.dotNet
{
    /// <summary>
    /// Checks connection licence keys and tells the MAC address they are bound to.
    /// </summary>
    public class Check
    {
        /// <summary>
        /// The result of a key that is not valid.
        /// </summary>
        public const int InvalidKey = -1;

        /// <summary>
        /// Returns the MAC address of this machine's first working network adapter (not the
        /// loopback one), as six hex pairs joined by '-', or an empty string when there is none.
        /// </summary>
        public string getMac()
        {
            NetworkInterface adapter = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetPhysicalAddress().GetAddressBytes().Length == 6)
                .OrderBy(n => n.OperationalStatus == OperationalStatus.Up ? 0 : 1)
                .FirstOrDefault();
            if (adapter == null)
                return string.Empty;
            return string.Join("-", adapter.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")).ToArray());
        }

        /// <summary>
        /// Checks a key bound to a MAC address; returns the number of sources it allows, or a
        /// negative number when it is not valid. No key is accepted.
        /// </summary>
        public int CLCLicenseCheck(string mac, string key, string serialCode)
        {
            return InvalidKey;
        }

        /// <summary>
        /// Checks a key; returns the number of sources it allows, or a negative number when it is
        /// not valid. No key is accepted.
        /// </summary>
        public int LicensCheck(string key, string serialCode)
        {
            return InvalidKey;
        }
    }
}
