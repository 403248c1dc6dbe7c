/*
 * Keeps the server host, port and the address built from them in static fields, and loads host and
 * port lazily from a fixed section of an INI file in the install folder held by TransactGlobals.
 * Reading Host or PortNumber while the field is empty re-reads both keys. ServerUrl builds the
 * address once and keeps it until it is set again. WriteServerUrlProperties writes both keys to
 * the file but leaves the cached fields as they are. Failures are logged and returned as false,
 * not thrown.
 */
using System;

using VideoOS.CommonUtility;
using VideoOS.Transact.Util;

namespace VideoOS.Transact
{       
    public class IniFileRemoting
    {
        /// <summary>
        /// Gets the fully qualified path to the transact.ini file.
        /// </summary>
        /// <value>The transact.ini path.</value>
        private static string TransactIniPath
        {
            get
            {
                string path = string.Empty;
                // An empty install folder gives an empty path. Otherwise the file name is appended
                // with no separator, so XProtectPath is expected to end with one.
                if (TransactGlobals.XProtectPath != string.Empty)
                {
                    path = TransactGlobals.XProtectPath + TransactRemoting.INI_FILENAME;
                }
                return path;
            }
        }

        private static string    _serverUrl = string.Empty;
        private static string    _host = string.Empty;
        private static string    _portNumber = string.Empty;

        /// <summary>
        /// The class has only static members, so no instances are created.
        /// </summary>
        private IniFileRemoting()
        {
        }

        /// <summary>
        /// Gets or sets the host.
        /// </summary>
        /// <value>The host.</value>
        public static String Host
        {
            get
            {
                // A key that is missing or blank reads back as string.Empty, so each later get
                // reads the file again.
                if (_host == string.Empty)
                {
                    // The result of the read is ignored; if it fails, the field keeps its old
                    // value.
                    ReadTransactIniVars();
                }
                return _host;
            }
            
            set
            {
                _host = value;
            }

        }

        /// <summary>
        /// Gets or sets the port number.
        /// </summary>
        /// <value>The port number.</value>
        public static String PortNumber 
        {
            get
            {
                if (_portNumber == string.Empty)
                {
                    ReadTransactIniVars();
                }
                return _portNumber;
            }

            set
            {
                _portNumber = value;
            }

        }

        /// <summary>
        /// Gets or sets the server URL.
        /// </summary>
        /// <value>The server URL.</value>
        public static String ServerUrl
        {
            get
            {
                return ReadServerUrl();
            }

            set
            {
                _serverUrl = value;
            }

        }

        // if the Host/Port values cannot be read, string.Empty is returned
        private static String ReadServerUrl()
        {
            // The setter can store null, so null is treated like empty here.
            if (_serverUrl != null && _serverUrl != string.Empty)
            {
                return _serverUrl;
            }
            // After a successful read, Host and PortNumber return the fields just loaded, unless a
            // field is still empty, which triggers another read.
            if (ReadTransactIniVars())
            {
                 _serverUrl = TransactRemoting.MakeServerUrl(Host, PortNumber);
            }
            else
            {
                // Caching empty on failure means the next call tries again.
                _serverUrl = string.Empty;
            }
            return _serverUrl; 
        }

        // read the Host/Port values from transact.ini
        private static bool ReadTransactIniVars() {
            bool rc = true;
            try
            {
                // this is really used as the .NET Remoting URL

                Host = ReadTransactIniVar(TransactRemoting.HOST_KEY);
                // Host is assigned first, so if reading the port throws, Host already has its new
                // value.
                PortNumber = ReadTransactIniVar(TransactRemoting.PORTNUMBER_KEY);
            }
            catch (Exception e)
            {
                TransactLogger.LogException(e);
                rc = false;
            }
            return rc;
        }

        // read values from transact.ini
        private static string ReadTransactIniVar(string varName) {
            // The path is worked out again on every call, so a changed install folder takes
            // effect.
            IniFileWrapper wrapper = new IniFileWrapper(TransactIniPath);
            // string sec, string key, string defval
            String retval = wrapper.ReadValue(TransactRemoting.INI_SECTION_NAME, varName, string.Empty);
            return retval;
        }


        // write values to transact.ini
        private static void WriteTransactIniVar(string propertName, string propertValue)
        {
            IniFileWrapper wrapper = new IniFileWrapper(TransactIniPath);
            wrapper.WriteValue(TransactRemoting.INI_SECTION_NAME, propertName, propertValue);
        }

        // write to transact.ini the URL properties
        public static bool WriteServerUrlProperties(string host, string port)
        {
            bool rc = true;
            try
            {
                WriteTransactIniVar(TransactRemoting.HOST_KEY, host);
                // If this write throws, the host has already been written, yet false is returned.
                WriteTransactIniVar(TransactRemoting.PORTNUMBER_KEY, port);
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to update TRANSACT.INI with Host/Port", e);
                rc = false;
            }
            return rc;
        }

    }

}
