using System;
using System.Windows.Forms;
using VideoOS.Transact;
using VideoOS.Transact.Reader;
using VideoOS.Transact.Version;
using System.Diagnostics;
using System.IO;

namespace VideoOS.Transact.COMInterface
{
    // The Guid attribute sets the CLSID for this COM object.
    [System.Runtime.InteropServices.Guid("B6231CD2-8E7C-36FF-80F1-D14503D32219")]
    public class RetailCOMInterface : IRetailCOMInterface
    {
        #region IRetailCOMInterface Implementation 
        // Interface methods
        private string _serverUrl = string.Empty;

        /// <summary>
        /// An empty backing field means no URL has been set, so the first read builds a default
        /// through TransactRemoting.MakeServerUrl and caches it. Setting an empty string brings the
        /// default back on the next read.
        /// </summary>
        public string ServerUrl
        {
            get
            {
                if (_serverUrl == string.Empty)
                {
                    _serverUrl = TransactRemoting.MakeServerUrl();
                }
                return _serverUrl;
            }
            set { _serverUrl = value; }
        }
    
        /// <summary>
        /// Initializes a new instance of the <see cref="RetailCOMInterface"/> class.
        /// </summary>
        /// <param name="serverUrl">The server URL.</param>
        public RetailCOMInterface(string serverUrl)
        {
            ServerUrl = serverUrl;
        }

        /// <summary>
        /// Default constructor.
        /// We need it for COM but we don't try to automatically load from the config file. It just wouldn't work anyway in that scenario
        /// </summary>
        public RetailCOMInterface()
        {
        }

        /// <summary>
        /// Native overloads take tick counts since 1601 so COM callers need not marshal a DateTime.
        /// TimeConverter.FromLong turns them into DateTime values.
        /// </summary>
        public string ReadForSourceNative(int sourceId, long start, long end, int maxTransactions)
            {
            return ReadForSourcePrivate(sourceId, TimeConverter.FromLong(start), TimeConverter.FromLong(end), maxTransactions);
        }

        public string ReadOneDayForSourceNative(Int32 sourceId, long day, int maxTransactions)
        {
            WriteDbg("Enter ReadOneDayForSourceNative(" + day.ToString() + ")");
            return ReadOneDayForSourcePrivate(sourceId, TimeConverter.FromLong(day), maxTransactions);
        }

        /// <summary>
        /// Unlike the DateTime overload, this one catches every exception and returns its message
        /// in place of XML. Callers must tell an error text from an XML reply.
        /// </summary>
        public string ReadToEndOfDayNative(int sourceId, long lastTransactionTime)
        {
            WriteDbg("Enter ReadToEndOfDayNative(" + lastTransactionTime.ToString() + ")");
            string ret;
            try
            {
                DateTime next = TimeConverter.FromLong(lastTransactionTime);
                ret = ReadToEndOfDayPrivate(sourceId, next);
            }
            catch (Exception e)
            {
                WriteDbg(e.ToString());
                ret = e.Message;
            }
            return ret;
        }

        public string ReadForSource(int sourceId, DateTime start, DateTime end, int maxTransactions)
        {
            return ReadForSourcePrivate(sourceId, start, end, maxTransactions);
        }

        public string ReadOneDayForSource(int sourceId, DateTime day, int maxTransactions)
        {
            var msg = "ReadOneDayForSource(" + sourceId.ToString() + ", " + day.ToString() + ")";
            WriteDbg(msg);
            return ReadOneDayForSourcePrivate(sourceId, day, maxTransactions);
        }

        public string ReadToEndOfDay(int sourceId, DateTime lastTransactionTime)
        {
            return ReadToEndOfDayPrivate(sourceId, lastTransactionTime);
        }

        /// <summary>
        /// A null reader or a null source list is logged but not handled, so the next call then
        /// throws to the COM caller.
        /// </summary>
        public string GetSources()
        {
            WriteDbg("Enter GetSources");
            var reader = GetReader();
            var msg = reader == null ? "GetSources - GetReader() is NULL" : "GetSources - GetReader() OK";
            WriteDbg(msg);
            var xml = reader.ReadSources();
            msg = xml == null ? "GetSources - ReadSources() is NULL" : "GetSources - ReadSources() OK";
            WriteDbg(msg);
            var ret = xml.ToXml();
            WriteDbg(ret);
            return ret;
        }

        /// <summary>
        /// Get the full type name (Namespace.TypeName, AssemblyName) of the particular application that implements the interface
        /// </summary>
        /// <returns>The types Full Name (Namespace.TypeName, AssemblyName)</returns>
        public string GetFullName()
        {
            var ret = "";
            try
            {
                var type = this.GetType();
                ret = type.AssemblyQualifiedName;
            }
            catch (Exception e)
            {
                ret = e.Message;
            }
            return ret;
        }

        // Interface methods
        public string MakeServerUrl(string host, string portNumber)
        {
            var ret = TransactRemoting.MakeServerUrl(host, portNumber);
            return ret;
        }

        public bool WriteServerUrlProperties(string host, string port)
        {
            var ret = IniFileRemoting.WriteServerUrlProperties(host, port);
            return ret;
        }

        public bool StartRegisteredApplication(string applicationKey, bool waitForExit)
        {
            return TransactUtil.StartRegisteredApplication(applicationKey, waitForExit);
        }

        public bool StartTransactClientAdmin()
        {
            // The administration program is installed beside this library, not beside the COM host.
            var path = Path.Combine(Path.GetDirectoryName(typeof(RetailCOMInterface).Assembly.Location), VersionConstants.AdministratorAppName + ".exe");
            return TransactUtil.StartRegisteredApplication(path, true);
        }

        #endregion

        #region private functions
        /// <summary>
        /// Shifts start and end by start's local-to-UTC offset. Both take the same shift, so a
        /// range that crosses a daylight-saving change keeps the offset of its start. Example: at
        /// UTC+2, 10:00 to 12:00 becomes 08:00 to 10:00. The Kind of d1 and d2 stays that of the
        /// inputs.
        /// </summary>
        private string ReadForSourcePrivate(int sourceId, DateTime start, DateTime end, int maxTransactions)
        {
            WriteDbg("Before -1 hour : IRetailReader.ReadForSource(" + start.ToString() + ", " + end.ToString() + ")");
            var ret = "";
        
            // Convert start/end times to UTC Kind times. 
            var utc = start.ToUniversalTime();
            var tsHour = start - utc;
            var d1 = start - tsHour;
            var d2 = end - tsHour;

            WriteDbg("Before UTC hour : IRetailReader.ReadForSource(" + start.ToString() + ", " + end.ToString() + ")");
        
            WriteDbg("AFTER UTC hour  : IRetailReader.ReadForSource(" + d1.ToString() + ", " + d2.ToString() + ")");
            var msg = "Start.Ticks: {0}, End.Ticks: {1}, d1.ticks: {2}, d2.ticks: {3}, MinValue : {4}, MaxValue: {5}";
            var o = new object[6];
            o[0] = start.Ticks;
            o[1] = end.Ticks;
            o[2] = d1.Ticks;
            o[3] = d2.Ticks; 
            o[4] = DateTime.MinValue.Ticks;
            o[5] = DateTime.MaxValue.Ticks;
            WriteDbg(string.Format(msg, o));

            // Any failure, such as an unreachable server or a null reader, is returned as the
            // exception message rather than thrown. An unknown sourceId maps to Guid.Empty and is
            // still sent to the reader.
            try
            {
                var reader = GetReader();
                var xml = reader.ReadForSource(SourceIDConvert(sourceId), d1, d2, maxTransactions);
                // This logs ret before it is assigned, so the log line always shows an empty
                // string.
                WriteDbg("XML : " + ret);
                ret = xml.ToXml();
            }
            catch (Exception e)
            {
                WriteDbg(e.ToString());
                ret = e.Message;
            }
            return ret;
        }

        /// <summary>
        /// Covers midnight through 23:59:59.999 of the given date, and the time of day in the
        /// argument is ignored. The new DateTime has Kind Unspecified, which ToUniversalTime treats
        /// as local.
        /// </summary>
        private string ReadOneDayForSourcePrivate(int sourceId, DateTime day, int maxTransactions)
        {
            var start = new DateTime(day.Year, day.Month, day.Day);
            var aDay = new TimeSpan(0, 23, 59, 59, 999);
            var end = start + aDay;
            return ReadForSourcePrivate(sourceId, start, end, maxTransactions);
        }

        /// <summary>
        /// Starts 1 ms after the last transaction so that transaction is not returned again. The 0
        /// passes no limit on count. Calls the public ReadForSource, so exceptions are not caught
        /// here.
        /// </summary>
        private string ReadToEndOfDayPrivate(int sourceId, DateTime lastTransactionTime)
        {
            var msOne = new TimeSpan(0, 0, 0, 0, 1);
            // End time pus 1 ms
            var start = lastTransactionTime + msOne;
            // At the end of the day
            var end   = new DateTime(lastTransactionTime.Year, lastTransactionTime.Month, lastTransactionTime.Day, 23, 59, 59, 999);
            // Read to end of day
            var ret   = ReadForSource(sourceId, start, end, 0);
            return ret;
        }


        /// <summary>
        /// Gets the retail server.
        /// </summary>
        /// <returns></returns>
        private ITransactServer GetRetailServer()
        {
            var url = new Uri(ServerUrl);
            var ret = TransactRemoting.GetRemoteRetailServer(url.Host, url.Port.ToString(), url.Scheme);
            return ret;
        }


        /// <summary>
        /// Gets the transact reader instance.
        /// </summary>
        /// <returns></returns>
        private ITransactReader GetReader()
        {
            // Every call opens a new remote server connection and a new reader. Nothing is cached
            // or disposed.
            var server = GetRetailServer();
            var reader = server.CreateReader();
            return reader;
        }
        #endregion

        /// <summary>
        /// Sources the ID convert.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        private Guid SourceIDConvert(Int32 id)
        {
            // Maps the COM-side integer id to the server's Guid by reading the full source list,
            // which costs a second remote round trip on each read. Returns Guid.Empty when no
            // source has that ComId.
            var reader = GetReader();
            var sources = reader.ReadSources();

            foreach (ITransactSource source in sources)
            {
                if (source.ComId == id)
                {
                    return source.Id;
                }
            }

            return Guid.Empty;
        }



        #region LOG FUNCTIONS
        /// <summary>
        /// Gets the working directory.
        /// </summary>
        /// <returns></returns>
        private string GetWorkingDirectory()
        {
            // Logging goes next to the host process's executable, not next to this assembly,
            // because COM hosts load it in-process.
            var proc = Process.GetCurrentProcess();
            var module = proc.MainModule;
            var ret = module.FileName;
            ret = Path.GetDirectoryName(ret);
            return ret;
        }

        /// <summary>
        /// Gets the log file path.
        /// </summary>
        /// <returns></returns>
        private string GetLogFilePath()
        {
            var ret = GetWorkingDirectory();
            ret = Path.Combine(ret, "RetailCOMLog.txt");
            return ret;
        }

        /// <summary>
        /// Determines whether [is logging].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [is logging]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsLogging()
        {
            // Logging is on only while the marker file RetailCOMLog.DoLog exists. It is checked on
            // every call, so creating or deleting the file takes effect without a restart.
            var ret = false;
            var dbg = GetWorkingDirectory();
            dbg = Path.Combine(dbg, "RetailCOMLog.DoLog");
            ret = File.Exists(dbg);
            return ret;
        }

        /// <summary>
        /// writes diagnostics messages. Looks for a file "RetailCOMLog.DoLog" in the current directory
        /// <para>If the file "RetailCOMLog.DoLog" is found, this function writes to the log file "RetailCOMLog.txt" in the current directory</para>
        /// </summary>
        /// <param name="msg">The MSG.</param>
        private void WriteDbg(string msg)
        {
            // Log failures are swallowed on purpose so diagnostics can never break a COM call.
            try
            {
                if(IsLogging() == true)
                {
                    var path = GetLogFilePath();
                    var now = System.DateTime.Now.ToString();
                    var hw = new StreamWriter(path, true);
                    hw.WriteLine("[" + now + "] - " +msg);
                    hw.Close();
                }
            }
            catch (Exception )
            {
            }
        }
        #endregion LOG FUNCTIONS
    }
}
