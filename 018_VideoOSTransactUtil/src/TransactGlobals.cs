/*
 * The settings that the parts share, kept in the registry below HKEY_LOCAL_MACHINE\SOFTWARE\Transact
 * (under Mono the registry lives in files; MONO_REGISTRY_PATH moves it). Every read goes to the
 * registry, so a value another program wrote is seen at once; a value not set gives its default,
 * which points at this machine.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using VideoOS.CommonUtility;
using VideoOS.Transact.Version;

namespace VideoOS.Transact.Util
{
    /// <summary>
    /// The shared settings of the product.
    /// </summary>
    public static class TransactGlobals
    {
        /// <summary>The registry key of the settings, below HKEY_LOCAL_MACHINE.</summary>
        public static readonly string _RegistryKey = @"SOFTWARE\Transact";
        /// <summary>The value holding the id of this server.</summary>
        public static readonly string _RegistryIdProperty = "TransactId";
        /// <summary>The value holding the name of the web service.</summary>
        public static readonly string _RegistrySOAPServiceNameProperty = "SOAPServiceName";
        /// <summary>The value holding the name of the admin web service.</summary>
        public static readonly string _RegistrySOAPAdminServiceNameProperty = "SOAPAdminServiceName";
        /// <summary>The value holding the host of the web services.</summary>
        public static readonly string _RegistrySOAPServiceHostProperty = "SOAPServiceHost";
        /// <summary>The value holding the port of the web services.</summary>
        public static readonly string _RegistrySOAPServicePortProperty = "SOAPServicePort";
        /// <summary>The value holding the host under which clients outside reach the web services.</summary>
        public static readonly string _RegistrySOAPServiceOutsideHostProperty = "SOAPServiceOutsideHost";
        /// <summary>The value holding the port under which clients outside reach the web services.</summary>
        public static readonly string _RegistrySOAPServiceOutsidePortProperty = "SOAPServiceOutsidePort";
        /// <summary>
        /// The password the installer offers for the database login "sa": the one its SQL server
        /// page offers for the server it installs.
        /// </summary>
        public static readonly string _DefaultDatabasePassword = "tempPWD1234";

        /// <summary>
        /// The 8-character key (and initialisation vector) that encrypts the connection string.
        /// </summary>
        public static readonly string ConnectionEncryptionKey = "Tr4n5Act";

        // The prefix of the stored trial id, which carries the expiry date's ticks after it.
        private const string TrialIdPrefix = "ffcd256d-a3d4-ff";
        private static readonly object _idLock = new object();
        private static Guid _transactId = Guid.Empty;

        private static string Read(string name, string defaultValue)
        {
            return RegistryTools.ReadRegistryValue(_RegistryKey, name, defaultValue);
        }

        private static void Write(string name, string value)
        {
            RegistryTools.WriteRegistryValue(_RegistryKey, name, value);
        }

        /// <summary>
        /// The name of the Windows service of the server.
        /// </summary>
        public static string TransactServiceName
        {
            get { return "VideoOSTransactService"; }
        }

        /// <summary>
        /// The id of this server; made and stored on first use when none is stored.
        /// </summary>
        public static Guid TransactId
        {
            get
            {
                Guid id;
                if (Guid.TryParse(Read(_RegistryIdProperty, string.Empty), out id))
                    return id;
                lock (_idLock)
                {
                    if (_transactId == Guid.Empty)
                        _transactId = Guid.NewGuid();
                    try
                    {
                        Write(_RegistryIdProperty, _transactId.ToString());
                    }
                    catch
                    {
                        // Not stored: this process keeps using the id it made.
                    }
                    return _transactId;
                }
            }
            set { Write(_RegistryIdProperty, value.ToString()); }
        }

        /// <summary>
        /// The name of the web service (the last part of its address).
        /// </summary>
        public static string TransactSOAPServiceName
        {
            get { return Read(_RegistrySOAPServiceNameProperty, "TransactWebService"); }
            set { Write(_RegistrySOAPServiceNameProperty, value); }
        }

        /// <summary>
        /// The name of the admin web service (the last part of its address).
        /// </summary>
        public static string TransactSOAPAdminServiceName
        {
            get { return Read(_RegistrySOAPAdminServiceNameProperty, "TransactAdminWebService"); }
            set { Write(_RegistrySOAPAdminServiceNameProperty, value); }
        }

        /// <summary>
        /// The host the web services listen on; default this machine.
        /// </summary>
        public static string TransactSOAPServiceHost
        {
            get { return Read(_RegistrySOAPServiceHostProperty, "127.0.0.1"); }
            set { Write(_RegistrySOAPServiceHostProperty, value); }
        }

        /// <summary>
        /// The port the web services listen on; default 9001.
        /// </summary>
        public static string TransactSOAPServicePort
        {
            get { return Read(_RegistrySOAPServicePortProperty, "9001"); }
            set { Write(_RegistrySOAPServicePortProperty, value); }
        }

        /// <summary>
        /// The host under which clients outside reach the web services; default the service host.
        /// </summary>
        public static string TransactSOAPServiceOutsideHost
        {
            get { return Read(_RegistrySOAPServiceOutsideHostProperty, TransactSOAPServiceHost); }
            set { Write(_RegistrySOAPServiceOutsideHostProperty, value); }
        }

        /// <summary>
        /// The port under which clients outside reach the web services; default the service port.
        /// </summary>
        public static string TransactSOAPServiceOutsidePort
        {
            get { return Read(_RegistrySOAPServiceOutsidePortProperty, TransactSOAPServicePort); }
            set { Write(_RegistrySOAPServiceOutsidePortProperty, value); }
        }

        /// <summary>
        /// The protocol of the web services: "http" (default) or "Net.Tcp".
        /// </summary>
        public static string WebserviceProtocol
        {
            get { return Read("WebserviceProtocol", "http"); }
            set { Write("WebserviceProtocol", value); }
        }

        /// <summary>
        /// The host of the Remoting server; default this machine.
        /// </summary>
        public static string TransactHost
        {
            get { return Read("Transact.Remoting.Host", "localhost"); }
            set { Write("Transact.Remoting.Host", value); }
        }

        /// <summary>
        /// The port of the Remoting server; default 9000.
        /// </summary>
        public static string TransactPort
        {
            get { return Read("Transact.Remoting.PortNumber", "9000"); }
            set { Write("Transact.Remoting.PortNumber", value); }
        }

        /// <summary>
        /// The channel type of the Remoting server: "tcp" (default) or "http".
        /// </summary>
        public static string TransactChannelType
        {
            get { return Read("Transact.Remoting.ChannelType", "tcp"); }
            set { Write("Transact.Remoting.ChannelType", value); }
        }

        /// <summary>
        /// The database connection string as stored (encrypted and Base64-encoded, or plain).
        /// </summary>
        public static string ConnectionString
        {
            get { return Read("ConnectionString", string.Empty); }
            set { Write("ConnectionString", value); }
        }

        /// <summary>
        /// The software licence code (SLC).
        /// </summary>
        public static string TransactLicense
        {
            get { return Read("TransactLicense", string.Empty); }
            set { Write("TransactLicense", value); }
        }

        /// <summary>
        /// The connection licence key (CLK).
        /// </summary>
        public static string TransactCLCLicense
        {
            get { return Read("TransactCLCLicense", string.Empty); }
            set { Write("TransactCLCLicense", value); }
        }

        /// <summary>
        /// The install folder of the programs; default the folder of this assembly.
        /// </summary>
        public static string AdminPathFull
        {
            get { return Read("AdminPath", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)); }
            set { Write("AdminPath", value); }
        }

        /// <summary>
        /// The folder of the INI files the server shares with its host program (TRANSACT.INI,
        /// SurvPro2.ini), ending with a separator; default the install folder.
        /// </summary>
        public static string XProtectPath
        {
            get
            {
                string path = Read("IniFolder", AdminPathFull);
                if (path.Length > 0 && !path.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    path += Path.DirectorySeparatorChar;
                return path;
            }
        }

        /// <summary>
        /// Returns the mode that a licence code gives. Only a code that the licence validator
        /// accepts gives a mode, from its fifth character ("A": Active, else Full); any other code
        /// gives None.
        /// </summary>
        public static InstallationMode GetInstallationMode(string licenseCode)
        {
            string message = string.Empty;
            try
            {
                if (licenseCode != null && SLCValidator.CheckSLC(licenseCode, VersionConstants.ProductCode, ref message) == LicenseCheckResult.Valid)
                    return licenseCode.Length > 4 && licenseCode[4] == 'A' ? InstallationMode.Active : InstallationMode.Full;
            }
            catch
            {
            }
            return InstallationMode.None;
        }

        /// <summary>
        /// Stores the trial id, which carries the trial expiry date.
        /// </summary>
        public static void WriteTrialExpiryDate(string trialId)
        {
            Write("TrialId", trialId);
        }

        /// <summary>
        /// Returns the trial expiry date carried by the stored trial id (the ticks of the date,
        /// after a fixed prefix, in groups joined by '-'); DateTime.MinValue when none is stored
        /// or it cannot be read.
        /// </summary>
        public static DateTime GetTrialExpiryDate()
        {
            string trialId = Read("TrialId", string.Empty);
            long ticks;
            if (trialId.StartsWith(TrialIdPrefix)
                && long.TryParse(trialId.Substring(TrialIdPrefix.Length).Replace("-", ""), NumberStyles.None, CultureInfo.InvariantCulture, out ticks)
                && ticks <= DateTime.MaxValue.Ticks)
            {
                return new DateTime(ticks);
            }
            return DateTime.MinValue;
        }
    }
}
