/*
 * Runs a single process-wide transaction server that waits for the SQL database, builds its
 * providers from database rows, starts sources under those providers, and serves reads and writes
 * on sources, source configurations, system properties, events, event configurations and masters
 * through stored procedures. In-memory state (Sources, each provider's configurations, Events,
 * EventConfigurations and a recent-lines cache) is kept alongside the database, and most write
 * methods change the in-memory object only after the database call succeeded. Start must run
 * before anything touches Providers, because that getter throws until LoadProviders has filled the
 * list. Each inserted transaction line is written through TransactDbUtil and then updates the
 * source's cached min/max line values and the line cache. A one-shot timer deletes old
 * transactions in batches and re-arms itself after each run.
 */
namespace VideoOS.Transact
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.IO;
    using System.Threading;
    using VideoOS.Transact.Data;
    using VideoOS.Transact.Reader;
    using VideoOS.Transact.Util;
    using VideoOS.Transact.Version;
    using VideoOS.Transact.Webservice;
    using VideoOS.dotNet;

    /// <summary>
    /// Implements the public and the internal server interface on one object. Deriving from
    /// MarshalByRefObject lets remoting clients call this instance by reference instead of
    /// receiving a serialized copy.
    /// </summary>
    public class TransactServer : MarshalByRefObject, IInternalTransactServer, ITransactServer
    {
        /// <summary>
        /// Filled by GetInstance on its first call. It is set back to null when construction fails,
        /// so the next GetInstance call tries to build the server again.
        /// </summary>
        private static TransactServer _instance = null;
        /// <summary>
        /// Shared handler returned by DbHandler. Many methods assign a fresh TransactDbHandler to
        /// this field just before using DbHandler, so the property always yields the handler set
        /// most recently. FetchSource and ReadConfigurationDetails use whatever handler is current
        /// without replacing it.
        /// </summary>
        private TransactDbHandler _dbHandler = new TransactDbHandler();
        /// <summary>
        /// Stays null until LoadProviders runs from Start; while it is null the Providers getter
        /// throws instead of returning null.
        /// </summary>
        private ITransactProviders _providers = null;
        /// <summary>
        /// In-memory list of loaded sources. FetchSources clears and refills it, and the source
        /// insert, update, delete and refresh paths add or remove entries.
        /// </summary>
        private ITransactSources _sources = new TransactSources();
        private IProperties _systemProperties = null;
        /// <summary>
        /// Set true at the end of Start when no exception was thrown, even if a provider reported a
        /// failed start; Stop clears it first.
        /// </summary>
        private bool _running = false;
        /// <summary>
        /// Set by Stop so that WaitFoeDatabase leaves its retry loop when a start is still blocked
        /// waiting for the database.
        /// </summary>
        private bool _stopDbCheck = false;
        /// <summary>
        /// One-shot timer. It is never given a period; OnOldTransactionsTimer re-arms it after each
        /// cleanup run.
        /// </summary>
        private System.Threading.Timer _OldTransactionsTimer = null;
        /// <summary>
        /// Seconds between cleanup runs. Start overwrites it from the DBCleanupInterval registry
        /// value; the first run is always scheduled after 60 seconds.
        /// </summary>
        private int _CheckOldTransactionInterval = 600; // 10 * 60
        /// <summary>
        /// Loaded on first access of EventConfigurations, and reloaded by FetchEventsConfigurations
        /// from Start and UpdateEvent.
        /// </summary>
        private ITransactEventConfigurations _eventConfigurations = null;
        /// <summary>
        /// Loaded on first access of Events. Event configurations hold references to these same
        /// objects, so edits made here are seen through them.
        /// </summary>
        private ITransactEvents _events = null;
        private Thread _eventHandlerThread = null;
        private EventHandler _eventHandler = null;
        /// <summary>
        /// Key under which the retention period is stored among the system properties.
        /// </summary>
        private readonly string _daysToKeepTransactionsPropertyName = "DaysToKeepTransactions";
        /// <summary>
        /// Recently inserted lines per source: InsertTransactionLinePrivate adds to it and
        /// GetCachedTransactionLines reads from it.
        /// </summary>
        private ReaderLinesCacheList _cacheList = new ReaderLinesCacheList();
        private TokenCache _tokenCache = new TokenCache();

        /// <summary>
        /// Returns this instance typed as the internal interface, which is how the explicitly
        /// implemented IInternalTransactServer members are called from inside the class.
        /// </summary>
        internal IInternalTransactServer InternalServer
        {
            get { return this; }
        }

        /// <summary>
        /// Lazily creates the single instance. When the constructor throws, the failure is logged
        /// and null is returned, so callers must check the result.
        /// </summary>
        public static TransactServer GetInstance()
        {
            if (_instance == null)
            {
                try
                {
                    _instance = new TransactServer();
                }
                catch (Exception e)
                {
                    TransactLogger.LogException("Failed to create Retailserver", e);
                    TransactLogger.LogAudit("Failed to create Retailserver:\n" + e.Message);
                    _instance = null;
                }
            }
            return (_instance);
        }

        /// <summary>
        /// Cache object owned by the server and handed out as is; nothing else in this class reads
        /// or changes it.
        /// </summary>
        public TokenCache TokenCache
        {
            get { return (_tokenCache);  }
        }

        #region ITransactServer

        public TransactDbHandler DbHandler
        {
            get { return (_dbHandler); }
        }

        /// <summary>
        /// Throws ApplicationException while _providers is null. Code that runs before Start has
        /// loaded the providers therefore fails loudly instead of seeing an empty list.
        /// </summary>
        public ITransactProviders Providers
        {
            get
            {
                if (_providers == null)
                {
                    throw new ApplicationException("Server's providers list is tried acces before it is initialized");
                }

                return (_providers);
            }
        }

        public ITransactSources Sources
        {
            get
            {
                return (_sources);
            }
        }

        /// <summary>
        /// Fetches system properties once and keeps them. A failed fetch leaves the field null, so
        /// the next access tries the database again and the caller gets null in the meantime.
        /// </summary>
        public IProperties SystemProperties
        {
            get
            {
                try
                {
                    if (_systemProperties == null)
                    {
                        _systemProperties = InternalServer.FetchSystemProperties();
                    }
                }
                catch (Exception e)
                {
                    TransactLogger.LogException("Failed to Fetch system properties", e);
                    _systemProperties = null;
                }
                return (_systemProperties);
            }
        }

        /// <summary>
        /// Loads events on first use. FetchEvents always assigns a collection, even after a
        /// failure, so this getter does not return null.
        /// </summary>
        public ITransactEvents Events
        {
            get
            {
                if (_events == null)
                {
                    FetchEvents();
                }
                return (_events);
            }
        }

        /// <summary>
        /// Loads event configurations on first use. FetchEventsConfigurations assigns a new
        /// collection before doing anything else and again on failure, so the result is never null.
        /// </summary>
        public ITransactEventConfigurations EventConfigurations
        {
            get
            {
                if (_eventConfigurations == null)
                {
                    FetchEventsConfigurations();
                }

                return (_eventConfigurations);
            }
        }

        public bool Running
        {
            get { return (_running); }
        }

        /// <summary>
        /// Start-up order: wait for the database, register providers found on disk, build providers
        /// from database rows, start the event handler thread, arm the cleanup timer, read the
        /// cleanup interval, load event configurations and sources, start every provider, then
        /// configure remoting. Returns false when the database is never reached, when any
        /// provider's Start fails, or on any exception; failures are logged and audited.
        /// </summary>
        public bool Start()
        {
            bool result = false;

            try
            {
                // block until database is found
                result = WaitFoeDatabase();
                // WaitFoeDatabase returns false only when Stop asked it to give up or it threw, so
                // throwing here sends start-up straight to the catch block.
                if (!result)
                {
                    throw new ApplicationException("Failed to connect to database");
                }

                // Registration of providers found on disk runs before LoadProviders builds the
                // provider list from the rows in the database.
                RegisterProviders();
                LoadProviders();

                // The event handler runs Run on its own named thread. Stop raises
                // StopEventHandlerEvent and then joins this thread, so Stop blocks until Run
                // returns.
                _eventHandler = new EventHandler();
                _eventHandlerThread = new Thread(new ThreadStart(_eventHandler.Run));
                _eventHandlerThread.Name = "TransactEventHandler";
                _eventHandlerThread.Start();

                // The first cleanup is due 60 seconds after start. The interval read below only
                // applies from the second run onward, because OnOldTransactionsTimer re-arms the
                // timer with _CheckOldTransactionInterval.
                StartOldTransactionsTimer(60);

                // Registry value in seconds, read as text with "600" used when the value is
                // absent.
                string DBCleanupInterval = RegistryTools.ReadRegistryValue(TransactGlobals._RegistryKey, "DBCleanupInterval", "600"); // (10 * 60).ToString()
                try
                {
                    // Convert.ToInt32 throws on text that is not a number or is out of range; the
                    // catch logs it and the field keeps 600.
                    _CheckOldTransactionInterval = Convert.ToInt32(DBCleanupInterval);
                }
                catch
                {
                    TransactLogger.LogDebug("DBCleanupInterval invalid value (" + DBCleanupInterval + ") - 600 is used instead");
                }

                // Event configurations are loaded before the sources, and FetchSources hands each
                // source to its provider as it goes.
                FetchEventsConfigurations();
                FetchSources();

                // The getter throws rather than returning null, so a provider list that was never
                // loaded ends Start through the catch below instead of skipping this block.
                if (Providers != null)
                {
                    foreach (ITransactProvider provider in Providers)
                    {
                        // A failed provider start only clears result; the remaining providers are
                        // still started, and remoting is still configured.
                        bool success = provider.Start();
                        if (!success)
                        {
                            result = false;
                        }
                    }
                }

                // Remoting configuration failing is treated as fatal, so start fails and _running
                // stays false.
                bool remoteOk = TransactRemoting.ConfigureRemotingServer();
                if (!remoteOk)
                {
                    throw new ApplicationException("Failed to initialize Remoting server - Exit");
                }

                _running = true;
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to start RetailServer", e);
                TransactLogger.LogAudit("Failed to start Retailserver:\n" + e.Message);
                result = false;
            }
            return (result);
        }

        /// <summary>
        /// Shutdown order: clear the flags, stop each provider, ask the event handler to stop, wait
        /// for its thread to end, then cancel the cleanup timer. An exception at any step is logged
        /// and the later steps are skipped.
        /// </summary>
        public void Stop()
        {
            try
            {
                _running = false;
                // Lets a Start that is still polling for the database leave its loop.
                _stopDbCheck = true;
                if (_providers != null)
                {
                    foreach (ITransactProvider provider in _providers)
                    {
                        provider.Stop();
                    }
                }

                // Raised before the Join below; if the event handler thread never reacts to it,
                // the Join waits indefinitely.
                OnStopEventHandlerEvent();
                if (_eventHandlerThread != null && _eventHandlerThread.IsAlive)
                {
                    _eventHandlerThread.Join();
                }
                StopOldTransactionsTimer();
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to stop RetailServer", e);
                TransactLogger.LogAudit("Failed to stop Retailserver:\n" + e.Message);
            }
        }

        /// <summary>
        /// Asks the factory for the providers in the given folder; any exception is swallowed and
        /// null is returned.
        /// </summary>
        public ITransactProviders GetInstalledProviders(string providersPath)
        {
            try
            {
                return TransactProviderFactory.GetProviders(this, providersPath);
            }
            catch
            {
                return null;
            }
        }

        public ITransactReader CreateReader()
        {
            return new TransactReader(this);
        }

        /// <summary>
        /// Suspends a source by removing it from its provider, which also stores StartOnStartup
        /// false. Returns false for a null source or when the removal fails.
        /// </summary>
        public bool SuspendSource(ITransactSource source)
        {
            bool result = false;
            if (source != null)
            {
                result = RemoveSourceFromProvider(source);
            }
            return result;
        }

        /// <summary>
        /// Resumes a source only while the number of running sources is below the limit from
        /// GetMaxRunnningSources. For example, with a limit of 3 and 3 sources Running, the count
        /// drops to 0 and false is returned without touching the source. Resuming adds the source
        /// back to its provider and stores StartOnStartup true.
        /// </summary>
        public bool ResumeSource(ITransactSource source)
        {
            // Check for disabled/enabled state
            int maxRunningSources = GetMaxRunnningSources();
            // Each source in Sources whose state is Running uses up one slot of the limit.
            foreach (ITransactSource thisSource in Sources)
            {
                if (GetSourceState(thisSource).Equals(SourceState.Running))
                {
                    maxRunningSources--;
                }
            }
            
            if (maxRunningSources > 0) 
            {
                bool result = true;
                try
                {
                    if (source != null)
                    {
                        result = AddSourceToProvider(source);
                    }
                }
                catch (Exception e)
                {
                    TransactLogger.LogException("Failed to resume source", e);
                    result = false;
                }
                return (result);
            }
            return false;
        }

        /// <summary>
        /// Maps a source to its state by checks made in a fixed order. No provider, or a provider
        /// owned by another server, gives Undefined; a source the provider does not enable gives
        /// Disabled; an enabled source without a listener gives Suspended; otherwise it is Running.
        /// </summary>
        public SourceState GetSourceState(ITransactSource source)
        {
            if (source == null)
                return SourceState.Undefined;

            ITransactProvider provider = source.Provider;
            if (provider == null)
                return SourceState.Undefined;

            if (provider.Server == null || !provider.Server.Equals(this))
                return SourceState.Undefined;

            if (!provider.IsEnabledSource(source))
                return SourceState.Disabled;

            // The provider must also implement IInternalTransactProvider, otherwise this cast
            // throws InvalidCastException.
            ITransactListener listener = ((IInternalTransactProvider)provider).FindSourceListener(source);
            if (listener == null)
                return SourceState.Suspended;

            return SourceState.Running;
        }

        /// <summary>
        /// Delegates directly to TransactDbUtil and returns its transaction id without touching any
        /// in-memory state.
        /// </summary>
        public int InsertTransaction(Guid sourceId)
        {
            return TransactDbUtil.InsertTransaction(sourceId);
        }

        /// <summary>
        /// Entry point for lines stamped in local time. The generic event for the source's event
        /// configurations is raised before the insert, so it fires even when the insert then fails.
        /// The time is converted to UTC before storage.
        /// </summary>
        public int InsertTransactionLine(Guid sourceId, int transactionId, int lineNumber, DateTime lineTime, string lineTypeAsString, string receiptText)
        {
            HandleGenericEventOnTransactLine(sourceId, receiptText);

            // ToUniversalTime leaves a value whose Kind is Utc unchanged and treats an Unspecified
            // value as local time.
            lineTime = lineTime.ToUniversalTime();

            return InsertTransactionLinePrivate(sourceId, transactionId, lineNumber, lineTime, lineTypeAsString, receiptText);
        }

        public int InsertTransactionLine(Guid sourceId, int transactionId, int lineNumber, DateTime lineTime, TransactReaderLineType lineType, string receiptText)
        {
            return InsertTransactionLine(sourceId, transactionId, lineNumber, lineTime, lineType.ToString(), receiptText);
        }

        /// <summary>
        /// Stores the time as given and raises no generic event, unlike InsertTransactionLine.
        /// </summary>
        public int InsertTransactionLineUTC(Guid sourceId, int transactionId, int lineNumber, DateTime lineTime, string lineTypeAsString, string receiptText)
        {
            return InsertTransactionLinePrivate(sourceId, transactionId, lineNumber, lineTime, lineTypeAsString, receiptText);
        }

        public int InsertTransactionLineUTC(Guid sourceId, int transactionId, int lineNumber, DateTime lineTime, TransactReaderLineType lineType, string receiptText)
        {
            return InsertTransactionLineUTC(sourceId, transactionId, lineNumber, lineTime, lineType.ToString(), receiptText);
        }

        /// <summary>
        /// Reads the cached smallest line id of the source; no database query is made. Returns 0
        /// for a source that is not in Sources and -1 when reading it throws.
        /// </summary>
        public int GetMinLineIdForSource(Guid sourceid)
        {
            // Cache methods
            int result = 0;
            try
            {
                ITransactSource source = FindSourceById(sourceid);
                if (source != null)
                {
                    result = source.FirstTransactionLineId;
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException(e);
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Reads the cached id of the line with the earliest line time, which is not necessarily
        /// the smallest id. Returns 0 for an unknown source and -1 on exception.
        /// </summary>
        public int GetEarliestLineIdForSource(Guid sourceid)
        {
            // Cache methods
            int result = 0;
            try
            {
                ITransactSource source = FindSourceById(sourceid);
                if (source != null)
                {
                    result = source.EarliestTransactionLineId;
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException(e);
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Cached earliest line time of the source; DateTime.MinValue for an unknown source or on
        /// exception.
        /// </summary>
        public DateTime GetMinLineTimeForSource(Guid sourceid)
        {
            DateTime result = DateTime.MinValue;
            try
            {
                ITransactSource source = FindSourceById(sourceid);
                if (source != null)
                {
                    result = source.FirstTransactionLineTime;
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException(e);
            }
            return result;
        }

        /// <summary>
        /// Cached LastTransactionLineId: after the bulk load it is the largest id, and after each
        /// insert it is the id of the newest inserted line. Returns 0 for an unknown source and -1
        /// on exception.
        /// </summary>
        public int GetMaxLineIdForSource(Guid sourceid)
        {
            // Cache methods
            int result = 0;
            try
            {
                ITransactSource source = FindSourceById(sourceid);
                if (source != null)
                {
                    result = source.LastTransactionLineId;
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException(e);
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Cached id of the line with the latest line time. Returns 0 for an unknown source and -1
        /// on exception.
        /// </summary>
        public int GetLatestLineIdForSource(Guid sourceid)
        {
            // Cache methods
            int result = 0;
            try
            {
                ITransactSource source = FindSourceById(sourceid);
                if (source != null)
                {
                    result = source.LatestTransactionLineId;
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException(e);
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Cached latest line time of the source; DateTime.MinValue for an unknown source or on
        /// exception.
        /// </summary>
        public DateTime GetMaxLineTimeForSource(Guid sourceid)
        {
            // Cache methods
            DateTime result = DateTime.MinValue;
            try
            {
                ITransactSource source = FindSourceById(sourceid);
                if (source != null)
                {
                    result = source.LastTransactionLineTime;
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException(e);
            }
            return result;
        }

        /// <summary>
        /// Returns the last line id and its time together from the same cached source. lastLineTime
        /// is set to DateTime.MinValue before anything else, so it has a value even on the 0 and -1
        /// results.
        /// </summary>
        public int GetLastValuesForSource(Guid sourceid, out DateTime lastLineTime)
        {
            // Cache methods
            int result = 0;
            lastLineTime = DateTime.MinValue;
            try
            {
                ITransactSource source = FindSourceById(sourceid);
                if (source != null)
                {
                    result = source.LastTransactionLineId;
                    lastLineTime = source.LastTransactionLineTime;
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException(e);
                result = -1;
            }
            return result;
        }

        #endregion

        #region IInternalTransactServer

        /// <summary>
        /// Inserts the source row with an id generated here. An empty configuration or
        /// event-configuration id is stored as database NULL. The new id is returned only when the
        /// procedure reports exactly one affected row; otherwise, or on exception, Guid.Empty is
        /// returned.
        /// </summary>
        Guid IInternalTransactServer.InsertSourceHead(Guid providerId, string name, Guid configurationId, int daysToKeepTransactions, Guid eventConfigurationId)
        {
            Guid newSourceId = Guid.NewGuid();
            try
            {
                TransactDbParameter inParm1 = new TransactDbParameter("@sourceid", newSourceId);
                TransactDbParameter inParm2 = new TransactDbParameter("@providerid", providerId);
                TransactDbParameter inParm3 = new TransactDbParameter("@name", name);
                TransactDbParameter inParm4;
                if (configurationId != Guid.Empty)
                    inParm4 = new TransactDbParameter("@configurationid", configurationId);
                else
                    inParm4 = new TransactDbParameter("@configurationid", DBNull.Value);
                
                TransactDbParameter inParm5;
                if (eventConfigurationId != Guid.Empty)
                    inParm5 = new TransactDbParameter("@EventConfigurationId", eventConfigurationId);
                else
                    inParm5 = new TransactDbParameter("@EventConfigurationId", DBNull.Value);
                TransactDbParameter inParm6 = new TransactDbParameter("@DaysToKeepTransactions", daysToKeepTransactions);

                TransactDbParameter[] parms = { inParm1, inParm2, inParm3, inParm4, inParm5, inParm6 };

                // Replaces the shared handler so that the DbHandler getter below hands back this
                // new instance.
                _dbHandler = new TransactDbHandler();

                TransactLogger.LogDebug("InsertSourceHead() " + newSourceId.ToString() + " " + providerId.ToString() + " " + name + " " + daysToKeepTransactions + " " + configurationId.ToString() + " " + eventConfigurationId.ToString());

                SqlCommand cmd = DbHandler.CreateProcedureCommand("mst_sp_InsertSource", parms);

                int res = DbHandler.ExecuteNonQuery(cmd);
                if (res != 1)
                {
                    newSourceId = Guid.Empty;
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("InsertSourceHead() failed", e);
                newSourceId = Guid.Empty;
            }
            return newSourceId;
        }

        /// <summary>
        /// Updates the source row, writing NULL for empty configuration ids. Only a negative
        /// affected-row count or an exception counts as failure, so an update that matched no row
        /// still returns true.
        /// </summary>
        bool IInternalTransactServer.UpdateSourceHead(Guid sourceId, string name, Guid configurationId, int daysToKeepTransactions, Guid eventConfigurationId)
        {
            bool result = true;
            try
            {
                TransactDbParameter inParm2;
                if (configurationId != Guid.Empty)
                    inParm2 = new TransactDbParameter("@configurationid", configurationId);
                else
                    inParm2 = new TransactDbParameter("@configurationid", DBNull.Value);

                TransactDbParameter inParm3;
                if (eventConfigurationId != Guid.Empty)
                    inParm3 = new TransactDbParameter("@EventConfigurationId", eventConfigurationId);
                else
                    inParm3 = new TransactDbParameter("@EventConfigurationId", DBNull.Value);

                TransactDbParameter[] parms = 
				{ 
                    new TransactDbParameter("@id", sourceId), 
                    new TransactDbParameter("@name", name), 
                    inParm2,
                    inParm3,
                    new TransactDbParameter("@DaysToKeepTransactions", daysToKeepTransactions)
				};

                _dbHandler = new TransactDbHandler();
                SqlCommand cmd = DbHandler.CreateProcedureCommand("mst_sp_UpdateSource", parms);

                int res = DbHandler.ExecuteNonQuery(cmd);
                if (res < 0)
                {
                    result = false;
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("UpdateSourceHead() failed", e);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Replaces the source's event groups: all existing links are deleted first, then one row
        /// is inserted per id. The method stops at the first failed insert, leaving only the links
        /// inserted before it. An empty list leaves the source with no event groups.
        /// </summary>
        private bool InsertSourceEventGroups(Guid sourceId, List<Guid> eventGroupIds)
        {
            try
            {
                TransactDbParameter inParmS = new TransactDbParameter("@sourceid", sourceId);
                TransactDbParameter[] parmS = { inParmS };
                _dbHandler = new TransactDbHandler();
                SqlCommand cmdS = DbHandler.CreateProcedureCommand("mst_sp_DeleteSourceEventGroups", parmS);
                int resS = DbHandler.ExecuteNonQuery(cmdS);
                if (resS < 0)
                {
                    return false;
                }

                foreach (Guid eventGroupId in eventGroupIds)
                {
                    TransactDbParameter inParm1 = new TransactDbParameter("@sourceid", sourceId);
                    TransactDbParameter inParm2 = new TransactDbParameter("@eventgroupid", eventGroupId);
                    TransactDbParameter[] parms = { inParm1, inParm2 };
                    _dbHandler = new TransactDbHandler();
                    SqlCommand cmd = DbHandler.CreateProcedureCommand("mst_sp_InsertSourceEventGroup", parms);
                    int res = DbHandler.ExecuteNonQuery(cmd);
                    if (res < 0)
                    {
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("InsertSourceEventGroups() failed", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stores whether the source should start at the next start-up. The add helpers call it
        /// with true and the remove helpers with false, so the stored flag follows the source's
        /// current running state.
        /// </summary>
        bool IInternalTransactServer.UpdateSourceStartup(Guid sourceId, bool startOnStartup)
        {
            bool result = true;
            try
            {
                TransactDbParameter[] parms = 
				{ 
                    new TransactDbParameter("@id", sourceId), 
                    new TransactDbParameter("@startOnStartup", startOnStartup)
				};

                _dbHandler = new TransactDbHandler();
                SqlCommand cmd = DbHandler.CreateProcedureCommand("mst_sp_UpdateSourceStartup", parms);

                int res = DbHandler.ExecuteNonQuery(cmd);
                if (res < 0)
                {
                    result = false;
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("UpdateSourceStartup() failed", e);
                result = false;
            }
            return result;
        }


        /// <summary>
        /// Creates a source in this order: head row (with no event configuration), properties,
        /// event groups, handing it to its provider, adding it to Sources, then loading its min/max
        /// line values. A failure at any step returns Guid.Empty; steps already written to the
        /// database are not undone.
        /// </summary>
        Guid IInternalTransactServer.InsertSource(Guid providerId, string name, Guid configurationId, int daysToKeepTransactions, List<Guid> eventGroupIds, IProperties properties)
        {
            TransactLogger.LogDebug("Insert Source start");

            // Guid.Empty for the event configuration is stored as NULL by InsertSourceHead.
            Guid sourceId = InternalServer.InsertSourceHead(providerId, name, configurationId, daysToKeepTransactions, Guid.Empty);
            if (sourceId != Guid.Empty)
            {
                TransactLogger.LogDebug("Insert Source InsertSourceProperties");
                if (!InternalServer.InsertSourceProperties(sourceId, properties))
                {
                    return Guid.Empty;
                }

                TransactLogger.LogDebug("Insert Event Groups on source");
                if (!InsertSourceEventGroups(sourceId, eventGroupIds))
                {
                    return Guid.Empty;
                }

                TransactLogger.LogDebug("Insert Source AddSourceToProvider");
                // Also stores StartOnStartup true for the new source.
                ITransactSource source = AddSourceToProvider(providerId, sourceId);
                if (source == null)
                {
                    return Guid.Empty;
                }

                Sources.Add(source);

                SetMinMaxValuesOnSource(source);
            }
            TransactLogger.LogDebug("Insert Source end");
            return sourceId;
        }

        /// <summary>
        /// Updates a source in four steps and stops with false at the first failing one. The source
        /// is then rebuilt: it is removed from Sources and from its provider (storing
        /// StartOnStartup false), and added back through the provider id read from the database
        /// (storing true again), so the listener picks up the new settings.
        /// </summary>
        bool IInternalTransactServer.UpdateSource(Guid sourceId, string name, Guid configurationId, int daysToKeepTransactions, List<Guid> eventGroupIds, IProperties properties)
        {
            // 1. Update source
            if (!InternalServer.UpdateSourceHead(sourceId, name, configurationId, daysToKeepTransactions, Guid.Empty))
            {
                return false;
            }

            // 2. Update event group list
            TransactLogger.LogDebug("Insert Event Groups on source");
            if (!InsertSourceEventGroups(sourceId, eventGroupIds))
            {
                return false;
            }
            
            // 3. Update source properties
            if (!InternalServer.UpdateSourceProperties(sourceId, properties))
            {
                return false;
            }

            // 4. Restart source
            RemoveSource(sourceId);
            // Finds the owning provider through its listeners and falls back to the provider id in
            // the database row when no listener holds the source.
            RemoveSourceFromProvider(sourceId);

            ITransactSource source = AddSourceToProvider(sourceId);
            if (source == null)
            {
                return false;
            }
            Sources.Add(source);
            SetMinMaxValuesOnSource(source);

            return true;
        }

        /// <summary>
        /// Takes the source out of its provider and out of Sources before deleting its database
        /// row. A negative result or an exception returns false, but by then the in-memory removal
        /// has already happened.
        /// </summary>
        bool IInternalTransactServer.DeleteSource(Guid sourceId)
        {
            bool result = true;
            try
            {
                RemoveSourceFromProvider(sourceId);
                RemoveSource(sourceId);

                TransactDbParameter[] parms = { new TransactDbParameter("@id", sourceId) };
                _dbHandler = new TransactDbHandler();
                SqlCommand cmd = DbHandler.CreateProcedureCommand("mst_sp_DeleteSource", parms);

                int res = DbHandler.ExecuteNonQuery(cmd);
                if (res < 0)
                {
                    result = false;
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("DeleteSource() failed", e);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Returns the first table of the source fetch, or null when the fetch returns no data set
        /// or throws.
        /// </summary>
        DataTable IInternalTransactServer.FetchSourcesTable()
        {
            DataTable result = null;
            try
            {
                TransactDbHandler dbHandler = new TransactDbHandler();
                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_FetchSources");

                DataSet ds = dbHandler.ExecuteFetch(cmd);
                if (ds != null)
                {
                    result = ds.Tables[0];
                }
            }
			catch (Exception e)
			{
                result = null;
                TransactLogger.LogException("Failed to fetch sources", e);
			}
            return result;

        }

        /// <summary>
        /// Returns the first row for the id. An id with no row makes the indexer throw, which is
        /// caught and gives null, the same as a database failure.
        /// </summary>
        DataRow IInternalTransactServer.FetchSource(Guid sourceId)
        {
            DataRow result;
            try
            {
                TransactDbParameter[] parms = { new TransactDbParameter("@id", sourceId) };
                SqlCommand cmd = DbHandler.CreateProcedureCommand("mst_sp_FetchSourceById", parms);

                DataSet ds = DbHandler.ExecuteFetch(cmd);
                DataTable tab = ds.Tables[0];
                result = tab.Rows[0];
            }
            catch (Exception e)
            {
                TransactLogger.LogException("FetchSource() failed", e);
                result = null;
            }
            return (result);
        }


        /// <summary>
        /// Retention period read from system properties, 7 by default. When the stored text is
        /// missing or not a number, 7 is returned and "7" is written back through
        /// UpdateSystemProperties. For example, a stored value of "abc" returns 7 and replaces the
        /// stored text with "7".
        /// </summary>
        int IInternalTransactServer.DaysToKeepTransactions
        {
            get
            {
                int daysToKeepTransactions = 7;
                IProperties sProperties = TransactServer.GetInstance().InternalServer.FetchSystemProperties();
                string DaysToKeepTransactionsStr = sProperties[_daysToKeepTransactionsPropertyName];
                try
                {
                    daysToKeepTransactions = Int32.Parse(DaysToKeepTransactionsStr);
                }
                catch
                {
                    // Missing DaysToKeepTransactionsProperty - create with default
                    sProperties[_daysToKeepTransactionsPropertyName] = "7";
                    TransactServer.GetInstance().InternalServer.UpdateSystemProperties(sProperties);
                }
                return (daysToKeepTransactions);
            }
            // Saving one value rewrites the whole property set, because UpdateSystemProperties
            // deletes every system property before inserting them again.
            set
            {
                string newDaysToKeepTransactionsStr;
                newDaysToKeepTransactionsStr = value.ToString();
                IProperties sProperties = TransactServer.GetInstance().InternalServer.FetchSystemProperties();
                sProperties[_daysToKeepTransactionsPropertyName] = newDaysToKeepTransactionsStr;
                TransactServer.GetInstance().InternalServer.UpdateSystemProperties(sProperties);
            }
        }

        /// <summary>
        /// Builds a property set from the name/value rows. A DBNull in either column makes the
        /// string cast throw, and then the whole result is null instead of a partial set.
        /// </summary>
        IProperties IInternalTransactServer.FetchSystemProperties()
        {
            Properties properties = new Properties();
            try
            {
                TransactDbHandler dbHandler = new TransactDbHandler();
                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_FetchSystemProperties");

                DataSet dsProp = dbHandler.ExecuteFetch(cmd);
                DataTable table = dsProp.Tables[0];
                foreach (DataRow row in table.Rows)
                {
                    string propName = (string)row["PropertyName"];
                    string propValue = (string)row["PropertyValue"];

                    properties.Add(propName, propValue);
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to fetch system-properties", e);
                properties = null;
            }
            return (properties);
        }

        /// <summary>
        /// Inserts one name/value row; a negative affected-row count or an exception returns false.
        /// </summary>
        bool IInternalTransactServer.InsertSystemProperty(string propertyName, string propertyValue)
        {
            bool result = true;
            try
            {
                TransactDbParameter[] parms = 
				{ 
                    new TransactDbParameter("@PropertyName", propertyName), 
                    new TransactDbParameter("@PropertyValue", propertyValue)
				};

                TransactDbHandler dbHandler = new TransactDbHandler();
                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_Insert_System_Property", parms);

                int res = dbHandler.ExecuteNonQuery(cmd);
                if (res < 0)
                {
                    result = false;
                }
            }
            catch (Exception e)
            {
                result = false;
                TransactLogger.LogException("Failed to insert System_Property", e);
            }
            return (result);
        }

        /// <summary>
        /// Inserts each key in turn and stops at the first failure, so earlier keys stay in the
        /// database.
        /// </summary>
        bool IInternalTransactServer.InsertSystemProperties(IProperties properties)
        {
            bool result = true;
            try
            {
                foreach (string key in properties.AllKeys)
                {
                    string val = properties[key];
                    result = InternalServer.InsertSystemProperty(key, val);
                    if (!result)
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                result = false;
                TransactLogger.LogException("Failed to insert Source_Properties", e);
            }
            return (result);
        }

        /// <summary>
        /// Deletes every system property row; callers are expected to insert the full set again
        /// afterwards.
        /// </summary>
        bool IInternalTransactServer.DeleteSystemProperties()
        {
            bool result = true;
            try
            {
                TransactDbHandler dbHandler = new TransactDbHandler();
                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_Delete_System_Properties");

                int res = dbHandler.ExecuteNonQuery(cmd);
                if (res < 0)
                {
                    result = false;
                }
            }
            catch (Exception e)
            {
                result = false;
                TransactLogger.LogException("Failed to delete Source_Properties", e);
            }
            return (result);
        }

        /// <summary>
        /// Replaces the system properties by deleting all rows and inserting the given set. If an
        /// insert fails partway, the table keeps only the keys inserted before the failure.
        /// </summary>
        bool IInternalTransactServer.UpdateSystemProperties(IProperties properties)
        {
            bool result = InternalServer.DeleteSystemProperties();
            if (result)
            {
                result = InternalServer.InsertSystemProperties(properties);
            }
            return (result);
        }


        /// <summary>
        /// Builds the provider's source configurations, reading each configuration's details with a
        /// separate query. Any failure, including one in ReadConfigurationDetails, returns null
        /// instead of a partial list.
        /// </summary>
        ITransactSourceConfigurations IInternalTransactServer.FetchConfigurations(Guid providerId)
        {
            TransactSourceConfigurations configurations = new TransactSourceConfigurations();
            try
            {
                TransactDbHandler dbHandler = new TransactDbHandler();
                TransactDbParameter[] parms = { new TransactDbParameter("@providerid", providerId) };
                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_FetchSourceConfigurations", parms);

                DataSet ds = dbHandler.ExecuteFetch(cmd);
                DataTable table = ds.Tables[0];

                foreach (DataRow row in table.Rows)
                {
                    Guid id = (Guid)row["id"];
                    string name = (string)row["name"];

                    TransactSourceConfiguration conf = new TransactSourceConfiguration(id, name);

                    IProperties props = ReadConfigurationDetails(id);
                    conf.SetProperties(props);

                    configurations.Add(conf);
                }
            }
            catch (Exception e)
            {
                configurations = null;
                TransactLogger.LogException("Failed to read configurations", e);
            }
            return (configurations);
        }

        /// <summary>
        /// Convenience overload that looks up configurations by the provider's Id; a null provider
        /// throws NullReferenceException here.
        /// </summary>
        ITransactSourceConfigurations IInternalTransactServer.FetchConfigurations(ITransactProvider provider)
        {
            ITransactSourceConfigurations configurations = InternalServer.FetchConfigurations(provider.Id);
            return (configurations);
        }


        /// <summary>
        /// Builds a source's property set from its rows. Any failure, including a DBNull value,
        /// returns null.
        /// </summary>
        IProperties IInternalTransactServer.FetchSourceProperties(Guid sourceId)
        {
            Properties properties = new Properties();
            try
            {
                TransactDbParameter[] parms = { new TransactDbParameter("@sourceid", sourceId) };
                TransactDbHandler dbHandler = new TransactDbHandler();
                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_FetchSourceProperties", parms);

                DataSet dsProp = dbHandler.ExecuteFetch(cmd);
                DataTable table = dsProp.Tables[0];
                foreach (DataRow row in table.Rows)
                {
                    string propName = (string)row["PropertyName"];
                    string propValue = (string)row["PropertyValue"];

                    properties.Add(propName, propValue);
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to fetch source-properties", e);
                properties = null;
            }
            return (properties);
        }

        /// <summary>
        /// Returns null for a null source without querying the database.
        /// </summary>
        IProperties IInternalTransactServer.FetchSourceProperties(ITransactSource source)
        {
            IProperties props = null;
            if (source != null)
            {
                props = InternalServer.FetchSourceProperties(source.Id);
            }
            return props;
        }

        /// <summary>
        /// Inserts one property row of a source; a negative affected-row count or an exception
        /// returns false.
        /// </summary>
        bool IInternalTransactServer.InsertSourceProperty(Guid sourceId, string propertyName, string propertyValue)
        {
            bool result = true;
            try
            {
                TransactDbParameter[] parms = 
				{ 
                    new TransactDbParameter("@SourceId ", sourceId), 
                    new TransactDbParameter("@PropertyName", propertyName), 
                    new TransactDbParameter("@PropertyValue", propertyValue)
				};

                TransactDbHandler dbHandler = new TransactDbHandler();
                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_Insert_Source_Property", parms);

                int res = dbHandler.ExecuteNonQuery(cmd);
                if (res < 0)
                {
                    result = false;
                }
            }
            catch (Exception e)
            {
                result = false;
                TransactLogger.LogException("Failed to insert CSource_Property", e);
            }
            return (result);
        }

        /// <summary>
        /// Inserts each key of the set and stops at the first failed insert.
        /// </summary>
        bool IInternalTransactServer.InsertSourceProperties(Guid sourceId, IProperties properties)
        {
            bool result = true;
            try
            {
                foreach (string key in properties.AllKeys)
                {
                    string val = properties[key];
                    result = InternalServer.InsertSourceProperty(sourceId, key, val);
                    if (!result)
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                result = false;
                TransactLogger.LogException("Failed to insert Source_Properties", e);
            }
            return (result);
        }

        /// <summary>
        /// Deletes every property row of the source; UpdateSourceProperties inserts the new set
        /// afterwards.
        /// </summary>
        bool IInternalTransactServer.DeleteSourceProperties(Guid sourceId)
        {
            bool result = true;
            try
            {
                TransactDbParameter[] parms = { new TransactDbParameter("@SourceId", sourceId) };
                TransactDbHandler dbHandler = new TransactDbHandler();
                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_Delete_Source_Properties", parms);

                int res = dbHandler.ExecuteNonQuery(cmd);
                if (res < 0)
                {
                    result = false;
                }
            }
            catch (Exception e)
            {
                result = false;
                TransactLogger.LogException("Failed to delete Source_Properties", e);
            }
            return (result);
        }

        /// <summary>
        /// Replaces a source's properties by deleting them all and inserting the given set; the
        /// insert is skipped when the delete fails.
        /// </summary>
        bool IInternalTransactServer.UpdateSourceProperties(Guid sourceId, IProperties properties)
        {
            bool result = InternalServer.DeleteSourceProperties(sourceId);
            if (result)
            {
                result = InternalServer.InsertSourceProperties(sourceId, properties);
            }
            return (result);
        }


        /// <summary>
        /// The scalar result is ignored; only an exception counts as failure here.
        /// </summary>
        bool IInternalTransactServer.InsertConfigDetail(Guid configurationId, string propertyName, string propertyValue)
        {
            try
            {
                TransactDbParameter[] parms = 
				{ 
                    new TransactDbParameter("@configurationid", configurationId), 
                    new TransactDbParameter("@PropertyName", propertyName), 
                    new TransactDbParameter("@PropertyValue", propertyValue)
				};

                TransactDbHandler dbHandler = new TransactDbHandler();
                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_Insert_Source_Config_Detail", parms);

                dbHandler.ExecuteScalar(cmd);
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to insert Configuration_Details", e);
                return false;
            }
            return (true);
        }

        /// <summary>
        /// Inserts each key as a configuration detail and stops with false at the first failure.
        /// </summary>
        bool IInternalTransactServer.InsertConfigDetails(Guid configurationId, IProperties properties)
        {
            bool result = true;
            try
            {
                foreach (string key in properties.AllKeys)
                {
                    string val = properties[key];
                    if (!InternalServer.InsertConfigDetail(configurationId, key, val))
                    {
                        result = false;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                result = false;
                TransactLogger.LogException("Failed to insert Configuration_Details", e);
            }
            return (result);
        }

        /// <summary>
        /// Deletes every detail row of the configuration; a negative affected-row count or an
        /// exception returns false.
        /// </summary>
        bool IInternalTransactServer.DeleteConfigDetails(Guid configurationId)
        {
            bool result = true;
            try
            {
                TransactDbParameter[] parms = { new TransactDbParameter("@configurationid", configurationId) };
                TransactDbHandler dbHandler = new TransactDbHandler();
                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_Delete_Source_Config_Details", parms);

                int res = dbHandler.ExecuteNonQuery(cmd);
                if (res < 0)
                {
                    result = false;
                }
            }
            catch (Exception e)
            {
                result = false;
                TransactLogger.LogException("Failed to delete Configuration_Details", e);
            }
            return (result);
        }

        /// <summary>
        /// Inserts the configuration head under an id generated here. The id is returned unless the
        /// call throws, in which case Guid.Empty is returned.
        /// </summary>
        private Guid InsertConfigHead(Guid providerId, string name)
        {
            Guid id = Guid.NewGuid();
            try
            {
                TransactDbParameter[] parms = 
				{ 
                    new TransactDbParameter("@configurationid", id), 
                    new TransactDbParameter("@providerid", providerId), 
                    new TransactDbParameter("@name", name)
				};

                TransactDbHandler dbHandler = new TransactDbHandler();
                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_InsertSource_Configuration", parms);

                dbHandler.ExecuteScalar(cmd);
            }
            catch (Exception e)
            {
                id = Guid.Empty;
                TransactLogger.LogException("Failed to insert Configuration head", e);
            }
            return (id);
        }

        /// <summary>
        /// Wraps the id, name and properties in a new configuration object and hands it to the
        /// provider; a null provider is ignored.
        /// </summary>
        private void AddConfigurationToProvider(ITransactProvider provider, Guid id, string name, IProperties properties)
        {
            if (provider != null)
            {
                TransactSourceConfiguration t_conf = new TransactSourceConfiguration(id, name);
                t_conf.SetProperties(properties);
                ((IInternalTransactProvider)provider).AddConfiguration(t_conf);
            }
        }

        /// <summary>
        /// Looks the provider up by id; any exception, for example from an unknown id or before
        /// providers are loaded, is only logged.
        /// </summary>
        private void AddConfigurationToProvider(Guid providerId, Guid id, string name, IProperties properties)
        {
            try
            {
                ITransactProvider provider = Providers[providerId];
                AddConfigurationToProvider(provider, id, name, properties);
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to add Configuration", e);
            }
        }

        /// <summary>
        /// Writes the configuration to the database and, only when that returns an id, adds it to
        /// the provider's in-memory configurations.
        /// </summary>
        Guid IInternalTransactServer.InsertConfiguration(Guid providerId, string name, IProperties properties)
        {
            Guid newId = InternalServer.InsertConfigurationPrivate(providerId, name, properties);
            if (newId != Guid.Empty)
            {
                AddConfigurationToProvider(providerId, newId, name, properties);
            }
            return (newId);
        }
        /// <summary>
        /// Writes the head row, then its details. A detail failure returns Guid.Empty even though
        /// the head row has already been written.
        /// </summary>
        Guid IInternalTransactServer.InsertConfigurationPrivate(Guid providerId, string name, IProperties properties)
        {
            Guid id = InsertConfigHead(providerId, name);
            if (id != Guid.Empty)
            {
                bool t_res = InternalServer.InsertConfigDetails(id, properties);
                if (!t_res)
                {
                    id = Guid.Empty;
                }
            }
            return (id);
        }

        /// <summary>
        /// Removes the configuration from whichever provider currently holds it; nothing happens
        /// when no provider has it.
        /// </summary>
        private void RemoveConfigurationFromProvider(Guid id)
        {
            ITransactProvider provider = LocateProviderForConfigId(id);
            if (provider != null)
            {
                ((IInternalTransactProvider)provider).RemoveConfiguration(id);
            }
        }

        /// <summary>
        /// Clears the configuration reference on every source row that points at it, so that no
        /// source still refers to the configuration when deleteConfiguration removes it afterwards.
        /// </summary>
        private bool BlankConfigIdOnSources(Guid configurationId)
        {
            string sqlQuery = "UPDATE sources SET ConfigurationId = NULL WHERE ConfigurationId = @configurationId";
            bool result = true;
            try
            {
                TransactDbHandler dbHandler = new TransactDbHandler();
                SqlCommand cmd = dbHandler.CreateTextCommand(sqlQuery);
                cmd.Parameters.AddWithValue("@configurationId", configurationId);
                int res = dbHandler.ExecuteNonQuery(cmd);
                if (res < 0)
                {
                    result = false;
                }
            }
            catch (Exception e)
            {
                result = false;
                TransactLogger.LogException("Failed to blank ConfigurationId on source(s)", e);
            }
            return (result);
        }

        /// <summary>
        /// Clears source references first and gives up with false if that fails. The in-memory
        /// configuration is removed from its provider only after the database delete reports a
        /// non-negative result.
        /// </summary>
        bool IInternalTransactServer.deleteConfiguration(Guid configurationId)
        {
            bool result = BlankConfigIdOnSources(configurationId);
            if (!result)
            {
                return (false);
            }

            try
            {
                TransactDbParameter inParm = new TransactDbParameter("@id", configurationId);
                TransactDbParameter[] parms = { inParm };

                TransactDbHandler dbHandler = new TransactDbHandler();
                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_DeleteSource_Configuration", parms);

                int res = dbHandler.ExecuteNonQuery(cmd);
                if (res < 0)
                {
                    result = false;
                }
                else
                {
                    RemoveConfigurationFromProvider(configurationId);
                }
            }
            catch (Exception e)
            {
            	result = false;
                TransactLogger.LogException("Failed to insert Configuration_Details", e);
            }

            return (result);
        }

        /// <summary>
        /// Renames the configuration head; a negative affected-row count or an exception returns
        /// false.
        /// </summary>
        private bool UpdateConfigHead(Guid configurationId, string name)
        {
            bool result = true;
            try
            {
                TransactDbParameter[] parms = 
				{ 
                    new TransactDbParameter("@id", configurationId), 
                    new TransactDbParameter("@name", name)
				};
                TransactDbHandler dbHandler = new TransactDbHandler();
                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_UpdateSource_Configuration", parms);

                int res = dbHandler.ExecuteNonQuery(cmd);
                if (res < 0)
                {
                    result = false;
                }
            }
            catch (Exception e)
            {
                result = false;
                TransactLogger.LogException("Failed to update Configuration head", e);
            }
            return (result);
        }

        /// <summary>
        /// Walks the providers by index and returns the first one whose configurations contain the
        /// id, or null.
        /// </summary>
        private ITransactProvider LocateProviderForConfigId(Guid configId)
        {
            ITransactProvider provider = null;
            int count = Providers.Count;
            for (int i = 0; i < count; i++)
            {
                ITransactProvider foundProvider = Providers[i];
                ITransactSourceConfiguration conf = foundProvider.Configurations.FindById(configId);
                if (conf != null)
                {
                    provider = foundProvider;
                    break;
                }
            }
            return (provider);
        }

        /// <summary>
        /// Same search as LocateProviderForConfigId, written with foreach; returns the first
        /// matching provider or null.
        /// </summary>
        private ITransactProvider LocateProviderForConfiguration(Guid configurationId)
        {
            ITransactProvider result = null;
            foreach (ITransactProvider p in Providers)
            {
                ITransactSourceConfiguration conf = p.Configurations.FindById(configurationId);
                if (conf != null)
                {
                    result = p;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first configuration object with the id found in any provider, or null.
        /// </summary>
        private ITransactSourceConfiguration LocateConfiguration(Guid configurationId)
        {
            ITransactSourceConfiguration result = null;
            foreach (ITransactProvider p in Providers)
            {
                result = p.Configurations.FindById(configurationId);
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Updates the in-memory configuration object in place. It is taken out of its provider's
        /// collection, renamed and given new properties, then added back as the same object.
        /// Configurations that are not TransactSourceConfiguration instances are left unchanged.
        /// </summary>
        private void UpdateConfigurationOnProvider(Guid id, string name, IProperties props)
        {
            ITransactProvider provider = LocateProviderForConfiguration(id);
            ITransactSourceConfiguration config = LocateConfiguration(id);
            if (config != null && config is TransactSourceConfiguration)
            {
                TransactSourceConfiguration tsConfig = config as TransactSourceConfiguration;
                provider.Configurations.Remove(tsConfig);
                tsConfig.Name = name;
                tsConfig.SetProperties(props);
                provider.Configurations.Add(tsConfig);
            }
        }

        /// <summary>
        /// Renames the head, replaces the detail rows, updates the in-memory object and then
        /// restarts every source using the configuration so its listener reloads the settings. Each
        /// step runs only when the previous ones succeeded.
        /// </summary>
        bool IInternalTransactServer.UpdateConfiguration(Guid configurationId, string name, IProperties properties)
        {
            bool result = UpdateConfigHead(configurationId, name);
            if (result)
            {
                result = InternalServer.DeleteConfigDetails(configurationId);
                if (result)
                {
                    result = InternalServer.InsertConfigDetails(configurationId, properties);
                }
                if (result)
                {
                    UpdateConfigurationOnProvider(configurationId, name, properties);
                    result = RefreshConfigurationSources(configurationId);
                }
            }
            return (result);
        }


        /// <summary>
        /// The stored procedure copies the configuration and returns the new id as a scalar. A null
        /// result makes the Guid cast throw, which is caught and gives Guid.Empty.
        /// </summary>
        Guid IInternalTransactServer.CopyConfiguration(Guid configurationId, string newName)
        {
            Guid newId;
            try
            {
                TransactDbParameter[] parms = 
				{ 
                    new TransactDbParameter("@oldid", configurationId), 
                    new TransactDbParameter("@newname", newName)
				};

                TransactDbHandler dbHandler = new TransactDbHandler();
                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_Copy_Source_Configuration", parms);

                newId = (Guid)dbHandler.ExecuteScalar(cmd);
                if (newId != Guid.Empty)
                {
                    ITransactProvider provider = LocateProviderForConfigId(configurationId);
                    ITransactSourceConfiguration config = LocateConfiguration(configurationId);
                    if (provider != null && config != null)
                    {
                        // The copy in memory gets a cloned property set rather than the original
                        // configuration's object.
                        IProperties props = config.Properties.Clone();
                        AddConfigurationToProvider(provider, newId, newName, props);
                    }
                }
            }
            catch (Exception e)
            {
                newId = Guid.Empty;
                TransactLogger.LogException("Failed to copy Configuration", e);
            }
            return (newId);
        }


        /// <summary>
        /// Serves lines from the in-memory cache only; lines that are no longer cached are not
        /// looked up in the database.
        /// </summary>
        ITransactReaderLines IInternalTransactServer.GetCachedTransactionLines(Guid sourceId, int maxLines)
        {
            return _cacheList.GetLatestLines(sourceId, maxLines);
        }

        /// <summary>
        /// Lists the stored masters. A failed fetch is logged and yields an empty list, never null.
        /// </summary>
        List<WSTransactConnectionData> IInternalTransactServer.GetMasters()
        {
            List<WSTransactConnectionData> masterList = new List<WSTransactConnectionData>();
            DataTable table;
            try
            {
                TransactDbHandler dbHandler = new TransactDbHandler();
                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_FetchMasters");
                DataSet ds = dbHandler.ExecuteFetch(cmd);
                table = ds.Tables[0];
            }
            catch (Exception e)
            {
                TransactLogger.LogException("FetchMasters failed", e);
                table = null;
            }

            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    masterList.Add(ParseConnectionData(row));
                }
            }
            return masterList;
        }

        /// <summary>
        /// Stores a master by name, host, port and protocol; a negative affected-row count or an
        /// exception returns false.
        /// </summary>
        bool IInternalTransactServer.InsertMaster(WSTransactConnectionData data)
        {
            bool result = true;
            try
            {
                TransactDbParameter[] parms = 
				{ 
					new TransactDbParameter("@Name", data.ServiceName), 
					new TransactDbParameter("@Host", data.Host), 
					new TransactDbParameter("@Port", data.Port), 
					new TransactDbParameter("@Protocol", data.Protocol)
				};

                _dbHandler = new TransactDbHandler();

                SqlCommand cmd = DbHandler.CreateProcedureCommand("mst_sp_InsertMaster", parms);

                int res = DbHandler.ExecuteNonQuery(cmd);
                if (res < 0)
                {
                    result = false;
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("InsertMaster() failed", e);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Deletes the master identified by host and port.
        /// </summary>
        bool IInternalTransactServer.DeleteMaster(WSTransactConnectionData data)
        {
            bool result = true;
            try
            {
                TransactDbParameter[] parms = 
				{ 
					new TransactDbParameter("@Host", data.Host), 
					new TransactDbParameter("@Port", data.Port)
				};

                _dbHandler = new TransactDbHandler();

                SqlCommand cmd = DbHandler.CreateProcedureCommand("mst_sp_DeleteMaster", parms);

                int res = DbHandler.ExecuteNonQuery(cmd);
                if (res < 0)
                {
                    result = false;
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("DeleteMaster() failed", e);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Runs the given SQL text and returns one table. A maxLines of 0 or more limits the rows
        /// through Fill(0, maxLines, table); Fill treats a maximum of 0 as no limit, so 0 returns
        /// every row, as does a negative value. On failure an empty DataSet with no tables is
        /// returned.
        /// </summary>
        DataSet IInternalTransactServer.GetDataSet(string query, int maxLines)
        {
            DataSet genericDomainGetDataSet = new DataSet();
            try
            {
                _dbHandler = new TransactDbHandler();
                SqlCommand cmd = DbHandler.CreateTextCommand(query);
                DbDataAdapter da = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                if (maxLines >= 0)
                    da.Fill(0, maxLines, dt);
                else
                    da.Fill(dt);
                genericDomainGetDataSet.Tables.Add(dt);
            }
            catch (Exception e)
            {
                TransactLogger.LogException("GetDataSet() failed", e);
            }
            return genericDomainGetDataSet;
        }

        /// <summary>
        /// Returns the loaded sources whose configuration has the id; sources without a
        /// configuration are skipped.
        /// </summary>
        public ITransactSources GetSourcesForConfiguration(Guid configurationId)
        {
            ITransactSources retval = new TransactSources();
            foreach (ITransactSource s in Sources)
            {
                if (s.Configuration != null && s.Configuration.Id == configurationId)
                    retval.Add(s);
            }
            return (retval);
        }

        /// <summary>
        /// Reads the event group ids linked to the source. Any result other than exactly one table,
        /// or a failure, gives an empty list.
        /// </summary>
        public List<Guid> GetEventGroupIdsForSource(Guid sourceId)
        {
            List<Guid> egids = new List<Guid>();
            try
            {
                TransactDbParameter[] parms = { new TransactDbParameter("@sourceid", sourceId) };
                _dbHandler = new TransactDbHandler();
                SqlCommand cmd = _dbHandler.CreateProcedureCommand("mst_sp_GetSourceEventGroups", parms);

                DataSet ds = _dbHandler.ExecuteFetch(cmd);
                if (ds.Tables.Count != 1)
                    return egids;

                DataTable table = ds.Tables[0];
                foreach (DataRow row in table.Rows)
                {
                    Guid id = (Guid)row["EventGroupId"];
                    egids.Add(id);
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("GetEventGroupIdsForSource() failed", e);
            }
            return egids;
        }

        /// <summary>
        /// Writes the head row, then one link per event. The new configuration is added to
        /// EventConfigurations only when both succeeded; otherwise Guid.Empty is returned.
        /// </summary>
        Guid IInternalTransactServer.InsertEventConfiguration(string name, string host, int port, CommTypes commType, ITransactEvents events, string eventGroupCombinationMatchDefinition, string eventGroupCombinationMatchEventString)
        {
            Guid configurationId = InsertEventConfigHead(name, host, port, commType, eventGroupCombinationMatchDefinition, eventGroupCombinationMatchEventString);
            if (configurationId != Guid.Empty)
            {
                bool res = InsertEventLinks(configurationId, events);
                if (!res)
                {
                    configurationId = Guid.Empty;
                }
            }

            if (configurationId != Guid.Empty)
            {
                TransactEventConfiguration tmp = new TransactEventConfiguration(configurationId, name, host, port, commType);
                tmp.Events = events;
                tmp.EventGroupCombinationMatchDefinition = eventGroupCombinationMatchDefinition;
                tmp.EventGroupCombinationMatchEventString = eventGroupCombinationMatchEventString;
                EventConfigurations.Add(tmp);
            }

            return (configurationId);
        }

        /// <summary>
        /// Updates the head, deletes all event links and writes the new ones, each step only when
        /// the previous one succeeded. Afterwards, on success, the in-memory configuration is
        /// updated in place so sources holding it see the change.
        /// </summary>
        bool IInternalTransactServer.UpdateEventConfiguration(Guid id, string name, string host, int port, CommTypes commType, ITransactEvents events, string eventGroupCombinationMatchDefinition, string eventGroupCombinationMatchEventString)
        {
            bool result = UpdateEventConfigHead(id, name, host, port, commType, eventGroupCombinationMatchDefinition, eventGroupCombinationMatchEventString);
            if (result)
            {
                result = DeleteEventLinks(id);
                if (result)
                {
                    result = InsertEventLinks(id, events);
                }
            }

            if (result)
            {
                ITransactEventConfiguration eventConfig = EventConfigurations.Find(id);
                if (eventConfig != null)
                {
                    eventConfig.Name = name;
                    eventConfig.Host = host;
                    eventConfig.Port = port;
                    eventConfig.CommType = commType;
                    eventConfig.Events = events;
                    eventConfig.EventGroupCombinationMatchDefinition = eventGroupCombinationMatchDefinition;
                    eventConfig.EventGroupCombinationMatchEventString = eventGroupCombinationMatchEventString;
                }
            }
            return (result);
        }

        /// <summary>
        /// Unlike most deletes here, success needs a positive affected-row count. The configuration
        /// is then removed from each source that lists it and from EventConfigurations.
        /// </summary>
        bool IInternalTransactServer.DeleteEventConfiguration(Guid id)
        {
            bool result = false;
            try
            {
                TransactDbParameter inParm = new TransactDbParameter("@id", id);
                TransactDbParameter[] parms = { inParm };

                _dbHandler = new TransactDbHandler();
                SqlCommand cmd = DbHandler.CreateProcedureCommand("mst_sp_Delete_Events_Configuration", parms);

                int res = DbHandler.ExecuteNonQuery(cmd);
                if (res > 0)
                {
                    result = true;
                    if (result)
                    {
                        ITransactSources sources = InternalServer.SourcesUsingEventConfiguration(id);
                        if (sources != null)
                        {
                            foreach (ITransactSource source in sources)
                            {
                                // Iterates over a ToArray copy because entries are removed from
                                // the same collection inside the loop.
                                foreach (ITransactEventConfiguration eventConfig in source.EventConfigurations.ToArray())
                                {
                                    if (eventConfig.Id.Equals(id))
                                    {
                                        source.EventConfigurations.Remove(eventConfig);
                                    }
                                }
                            }
                        }

                        ITransactEventConfiguration config = EventConfigurations.Find(id);
                        if (config != null)
                        {
                            EventConfigurations.Remove(config);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("DeleteEventConfiguration() failed", e);
                result = false;
            }
            return (result);
        }

        /// <summary>
        /// Inserts the event under an id generated here and adds the matching object to Events only
        /// when the insert did not report a negative result.
        /// </summary>
        Guid IInternalTransactServer.InsertEvent(string name, string searchString, SearchTypes searchType, string eventString, bool caseSensitive)
        {
            Guid id;
            try
            {
                id = Guid.NewGuid();
                TransactDbParameter inParm = new TransactDbParameter("@ID", id);
                TransactDbParameter inParm1 = new TransactDbParameter("@Name", name);
                TransactDbParameter inParm2 = new TransactDbParameter("@SearchString", searchString);
                TransactDbParameter inParm3 = new TransactDbParameter("@SearchType", searchType.ToString());
                TransactDbParameter inParm4 = new TransactDbParameter("@EventString", eventString);
                TransactDbParameter inParm5 = new TransactDbParameter("@CaseSensitive", caseSensitive);
                
                TransactDbParameter[] parms = { inParm, inParm1, inParm2, inParm3, inParm4, inParm5 };

                _dbHandler = new TransactDbHandler();
                SqlCommand cmd = DbHandler.CreateProcedureCommand("mst_sp_Insert_Event", parms);

                int res = DbHandler.ExecuteNonQuery(cmd);
                if (res < 0)
                {
                    id = Guid.Empty;
                }

                if (id != Guid.Empty)
                {
                    TransactEvent evt = new TransactEvent(id, name, searchString, searchType, eventString, caseSensitive);
                    Events.Add(evt);
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("InsertEvent() failed", e);
                id = Guid.Empty;
            }

            return (id);
        }

        /// <summary>
        /// Updates the row and the matching Events object in place. Event configurations are then
        /// reloaded so their event lists again reference the Events objects, and every listener of
        /// each TransactProviderBase provider gets OnEventUpdated for the id.
        /// </summary>
        bool IInternalTransactServer.UpdateEvent(Guid id, string name, string searchString, SearchTypes searchType, string eventString, bool caseSensitive)
        {
            bool result = true;
            try
            {
                TransactDbParameter inParm = new TransactDbParameter("@ID", id);
                TransactDbParameter inParm1 = new TransactDbParameter("@Name", name);
                TransactDbParameter inParm2 = new TransactDbParameter("@SearchString", searchString);
                TransactDbParameter inParm3 = new TransactDbParameter("@SearchType", searchType.ToString());
                TransactDbParameter inParm4 = new TransactDbParameter("@EventString", eventString);
                TransactDbParameter inParm5 = new TransactDbParameter("@CaseSensitive", caseSensitive);

                TransactDbParameter[] parms = { inParm, inParm1, inParm2, inParm3, inParm4, inParm5 };

                _dbHandler = new TransactDbHandler();
                SqlCommand cmd = DbHandler.CreateProcedureCommand("mst_sp_Update_Event", parms);

                int res = DbHandler.ExecuteNonQuery(cmd);
                if (res < 0)
                {
                    result = false;
                }

                if (result)
                {
                    ITransactEvent eventObj = Events.Find(id);
                    if (eventObj != null)
                    {
                        eventObj.Name = name;
                        eventObj.SearchString = searchString;
                        eventObj.SearchType = searchType;
                        eventObj.EventString = eventString;
                        eventObj.CaseSensitive = caseSensitive;
                    }
                }
                FetchEventsConfigurations();
                if (_providers != null)
                {
                    foreach (ITransactProvider provider in _providers)
                    {
                        TransactProviderBase tProvider = provider as TransactProviderBase;
                        if (tProvider != null)
                        {
                            foreach (ITransactListener listener in tProvider.Listeners.Values)
                            {
                                TransactListenerBase tListener = listener as TransactListenerBase;
                                if (tListener != null)
                                {
                                    tListener.OnEventUpdated(id);
                                }
                            }
                        }
                    }
                }
                
            }
            catch (Exception e)
            {
                TransactLogger.LogException("UpdateEvent() failed", e);
                result = false;
            }
            return (result);
        }

        /// <summary>
        /// Deletes the row, then removes the event from every event configuration that contains it
        /// and finally from Events.
        /// </summary>
        bool IInternalTransactServer.DeleteEvent(Guid id)
        {
            bool result = true;
            try
            {
                TransactDbParameter[] parms = { new TransactDbParameter("@ID", id) };
                _dbHandler = new TransactDbHandler();
                SqlCommand cmd = DbHandler.CreateProcedureCommand("mst_sp_Delete_Event", parms);

                int res = DbHandler.ExecuteNonQuery(cmd);
                if (res < 0)
                {
                    result = false;
                }

                if (result)
                {
                    ITransactEvent evt = Events.Find(id);
                    if (evt != null)
                    {
                        ITransactEventConfigurations cs = InternalServer.ConigurationsUsingEvent(id);
                        foreach (ITransactEventConfiguration config in cs)
                        {
                            config.Events.Remove(config.Events.Find(id));
                        }
                        Events.Remove(evt);
                    }
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("DeleteEvent() failed", e);
                result = false;
            }
            return (result);
        }

        /// <summary>
        /// Returns the loaded event configurations whose event list contains the id.
        /// </summary>
        ITransactEventConfigurations IInternalTransactServer.ConigurationsUsingEvent(Guid eventId)
        {
            ITransactEventConfigurations retval = new TransactEventConfigurations();
            foreach (ITransactEventConfiguration c in EventConfigurations)
            {
                if (c.Events.Contains(eventId))
                    retval.Add(c);
            }
            return (retval);
        }

        /// <summary>
        /// Returns the sources that list the configuration. A source that lists the same
        /// configuration more than once is added once per entry.
        /// </summary>
        ITransactSources IInternalTransactServer.SourcesUsingEventConfiguration(Guid configurationId)
        {
            ITransactSources retval = new TransactSources();
            foreach (ITransactSource s in Sources)
            {
                if (s.EventConfigurations != null)
                {
                    foreach (ITransactEventConfiguration ec in s.EventConfigurations)
                    {
                        if (ec != null && ec.Id == configurationId)
                            retval.Add(s);
                    }
                }
            }
            return (retval);

        }

        /// <summary>
        /// Sends the stored event text of the event to the given host and port through the event
        /// handler. Returns false when the event is unknown or the send throws, for example before
        /// Start has created the event handler.
        /// </summary>
        bool IInternalTransactServer.SendGenericEvent(Guid eventId, string host, int port, CommTypes commType)
        {
            try
            {
                ITransactEvent evt = Events.Find(eventId);
                if (evt != null)
                {
                    _eventHandler.SendEvent(host, port, evt.EventString, commType);
                    return true;
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException(string.Format("Failed: SendGenericEvent('{0}', '{1}', {2}, {3}", eventId, host, port, commType), e);
            }
            return false;
        }

        #endregion

        #region Private helpers

        /// <summary>
        /// Reads each column separately so that a missing or DBNull column only keeps its default:
        /// empty name and hosts, port -1 and protocol "http". Ports are passed on as text, so a
        /// missing port becomes "-1".
        /// </summary>
        private WSTransactConnectionData ParseConnectionData(DataRow row)
        {
            string serviceName = "";
            string host = "";
            int port = -1;
            string protocol = "http";
            string outsideHost = "";
            int outsidePort = -1;

            try { serviceName = (string)row["Name"]; } catch { }
            try { host = (string)row["Host"]; } catch { }
            try { port = (int)row["Port"]; } catch { }
            try { protocol = (string)row["Protocol"]; } catch { }
            try { outsideHost = (string)row["OutsideHost"]; } catch { }
            try { outsidePort = (int)row["OutsidePort"]; } catch { }

            return new WSTransactConnectionData(serviceName, Guid.Empty, host, port.ToString(), protocol, outsideHost, outsidePort.ToString());
        }
        /// <summary>
        /// Checks the connection with "select 1"; a failure to connect, a non-int result or any
        /// other value than 1 all return false.
        /// </summary>
        private bool CheckDbConnection()
        {
            bool result = true;
            try
            {
                TransactDbHandler dbHandler = new TransactDbHandler();

                SqlCommand cmd = dbHandler.CreateTextCommand("select 1");
                int val = (int)(dbHandler.ExecuteScalar(cmd));
                if (val != 1)
                {
                    throw new ApplicationException("'SELECT 1' query returned wrong result");
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to check DB connection", e);
                result = false;
            }
            return (result);
        }

        /// <summary>
        /// Polls the database once a second with no retry limit and returns true as soon as it
        /// answers. It returns false only when Stop sets _stopDbCheck or something throws.
        /// </summary>
        private bool WaitFoeDatabase()
        {
            bool result = false;
            try
            {
                do
                {
                    if (_stopDbCheck)
                    {
                        break;
                    }
                    result = CheckDbConnection();
                    if (result)
                    {
                        // Database is ready
                        break;
                    }
                    System.Threading.Thread.Sleep(1000);
                }
                while (true);
            }
            catch (Exception e)
            {
                TransactLogger.LogException("WaitForDatabase() failed", e);
                result = false;
            }
            return (result);
        }

        /// <summary>
        /// Builds the provider list from the database rows; on an exception _providers stays as it
        /// was and the failure is logged and audited.
        /// </summary>
        private void LoadProviders()
        {
            try
            {
                _providers = CreateProviders(GetDbProviders(), this);
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to create Providers", e);
                TransactLogger.LogAudit("Failed to create Providers:\n" + e.Message);
                _instance = null;
            }
        }

        /// <summary>
        /// Reads a configuration's detail rows. A value that is not a string, such as DBNull, is
        /// stored as an empty string. There is no catch here, so a failing query reaches
        /// FetchConfigurations, which then returns null.
        /// </summary>
        private IProperties ReadConfigurationDetails(Guid configurationId)
        {
            Properties properties = new Properties();

            TransactDbParameter[] parms = { new TransactDbParameter("@configurationid", configurationId) };
            SqlCommand cmd = _dbHandler.CreateProcedureCommand("mst_sp_FetchSourceConfigDetails", parms);

            DataSet ds = _dbHandler.ExecuteFetch(cmd);
            DataTable table = ds.Tables[0];
            foreach (DataRow row in table.Rows)
            {
                string propName = (string)row["PropertyName"];
                object propValObj = row["PropertyValue"];
                string propValue;
                if (propValObj is string)
                    propValue = (string)row["PropertyValue"];
                else
                    propValue = string.Empty;

                properties.Add(propName, propValue);
            }
            return (properties);
        }

        /// <summary>
        /// Returns the first table of provider rows, or null on failure.
        /// </summary>
        private DataTable GetDbProviders()
        {
            DataTable table;
            try
            {
                TransactDbHandler dbHandler = new TransactDbHandler();
                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_FetchProviders");

                DataSet dsProviders = dbHandler.ExecuteFetch(cmd);
                table = dsProviders.Tables[0];
            }
            catch (Exception e)
            {
                TransactLogger.LogException("GetDbProviders() failed", e);
                table = null;
            }

            return (table);
        }

        /// <summary>
        /// Creates one provider per row from its ClassFullName. Rows the factory cannot create are
        /// logged and skipped. A null table throws inside the loop and is caught, so the result is
        /// then an empty collection; an exception midway keeps the providers created so far.
        /// </summary>
        private ITransactProviders CreateProviders(DataTable tab, ITransactServer server)
        {
            ITransactProviders providers = new TransactProviders();
            try
            {
                foreach (DataRow row in tab.Rows)
                {
                    string pClassName = (string)row["ClassFullName"];
                    ITransactProvider provider = TransactProviderFactory.CreateProvider(server, pClassName);
                    if (provider != null)
                    {
                        providers.Add(provider);
                    }
                    else
                    {
                        TransactLogger.LogInfo("Failed to create provider for class : " + pClassName);
                    }
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("CreateProviders() failed", e);
            }

            return (providers);
        }

        /// <summary>
        /// Lists the providers in the Providers folder below the admin path and calls Register on
        /// each. Every provider is tried; the result is false if any registration failed.
        /// </summary>
        private bool RegisterProviders()
        {
            bool result = true;

            // Local directory
            string providersPath = Path.Combine(TransactGlobals.AdminPathFull, "Providers");

            ITransactProviders providers = TransactProviderFactory.GetProviders(this, providersPath);
            foreach (ITransactProvider provider in providers)
            {
                if (!provider.Register())
                {
                    result = false;
                }
            }
            return (result);
        }

        /// <summary>
        /// Reloads Sources from the database and decides which sources run. Every source is first
        /// added to its provider (storing StartOnStartup true) and to Sources, then removed from
        /// the provider again (storing false) when its row had StartOnStartup false or the running
        /// count exceeds the limit. For example, with a limit of 2 and three rows all set to start,
        /// the first two run and the third stays in Sources but suspended. Returns the running
        /// count, or -1 when the whole fetch failed.
        /// </summary>
        private int FetchSources()
        {
            int count = 0;

            try
            {
                DataTable dt = InternalServer.FetchSourcesTable();
                if (dt != null)
                {
                    int maxRunnningSources = GetMaxRunnningSources();

                    // Clear the Sources list - the fetch is only called once before the list is referenced
                    Sources.Clear();

                    foreach (DataRow row in dt.Rows)
                    {
                        try
                        {
                            // A row that fails here or later only skips that source; the loop goes
                            // on with the next row.
                            Guid sourceId = (Guid)row["id"];
                            Guid providerId = (Guid)row["providerid"];
                            ITransactSource source = AddSourceToProvider(providerId, sourceId);

                            if (source != null)
                            {
                                SetMinMaxValuesOnSource(source);
                                count++;
                                Sources.Add(source);
                                // StartOnStartup comes from the row read before
                                // AddSourceToProvider overwrote the stored flag with true, so it
                                // is the value stored before this start-up.
                                bool startOnStartup = (bool)row["StartOnStartup"];

                                if (!startOnStartup || count > maxRunnningSources)
                                {
                                    // Removing the source also stores StartOnStartup false, and
                                    // the count goes back down so the slot stays free for later
                                    // rows.
                                    RemoveSourceFromProvider(sourceId);
                                    count--;
                                }
                            }
                        }
                        catch (Exception e3a)
                        {
                            TransactLogger.LogException("Failed to fetch one source", e3a);
                        }
                    }
                }
            }
            catch (Exception e3)
            {
                count = -1;
                TransactLogger.LogException("Failed to fetch sources", e3);
            }

            return (count);
        }

        /// <summary>
        /// Looks up the source's provider id in the database and delegates to the two-id overload.
        /// A missing row or a failure returns null.
        /// </summary>
        private ITransactSource AddSourceToProvider(Guid sourceId)
        {
            ITransactSource result = null;
            try
            {
                DataRow row = InternalServer.FetchSource(sourceId);
                if (row != null)
                {
                    Guid providerId = (Guid)row["providerid"];
                    result = AddSourceToProvider(providerId, sourceId);
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to add source", e);
                result = null;
            }
            return (result);
        }

        /// <summary>
        /// Asks the provider to create and start the source and then stores StartOnStartup true. A
        /// null result from the provider makes result.Id throw, which is caught and gives null.
        /// </summary>
        private ITransactSource AddSourceToProvider(Guid providerId, Guid sourceId)
        {
            ITransactSource result;
            try
            {
                ITransactProvider provider = Providers[providerId];
                result = ((IInternalTransactProvider)provider).AddSource(sourceId);
                
                ((IInternalTransactServer)this).UpdateSourceStartup(result.Id, true);
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to add source", e);
                result = null;
            }
            return (result);
        }

        /// <summary>
        /// Re-adds an existing source object to the provider it already records and stores
        /// StartOnStartup true. A null source or a source without a provider returns true without
        /// doing anything.
        /// </summary>
        private bool AddSourceToProvider(ITransactSource source)
        {
            bool result = true;
            try
            {
                if (source != null)
                {
                    ITransactProvider provider = source.Provider;
                    if (provider != null)
                    {
                        result = ((IInternalTransactProvider)provider).AddSource(source);
                        ((IInternalTransactServer)this).UpdateSourceStartup(source.Id, true);
                    }
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to add source to provider", e);
                result = false;
            }
            return (result);
        }

        /// <summary>
        /// Removes the source from the in-memory Sources list only; providers and the database are
        /// untouched.
        /// </summary>
        private void RemoveSource(Guid sourceId)
        {
            ITransactSource toRemove = Sources.GetById(sourceId);
            if (toRemove != null)
            {
                Sources.Remove(toRemove);
            }
        }

        /// <summary>
        /// Finds the provider whose listeners hold the source. Only TransactProviderBase providers
        /// are searched, and null is returned when none matches.
        /// </summary>
        private ITransactProvider FindProviderForSource(Guid sourceId)
        {
            ITransactProvider result = null;
            foreach (ITransactProvider p in Providers)
            {
                TransactProviderBase tp = p as TransactProviderBase;
                if (tp != null)
                {
                    foreach (ITransactListener listener in tp.Listeners.Values)
                    {
                        if (listener.Sources.GetById(sourceId) != null)
                        {
                            result = tp;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the provider found through the listeners, and otherwise the provider id stored in
        /// the source's database row. When neither gives an id, nothing is removed and no flag is
        /// stored.
        /// </summary>
        private void RemoveSourceFromProvider(Guid sourceId)
        {
            Guid providerId = Guid.Empty;
            ITransactProvider provider = FindProviderForSource(sourceId);
            if (provider != null)
            {
                providerId = provider.Id;
            }
            else
            {
                try
                {
                    DataRow row = InternalServer.FetchSource(sourceId);
                    if (row != null)
                    {
                        providerId = (Guid)row["providerid"];
                    }
                }
                catch (Exception e)
                {
                    TransactLogger.LogException("Failed to fetch provider for source", e);
                }
            }

            if (providerId != Guid.Empty)
            {
                RemoveSourceFromProvider(providerId, sourceId);
            }
        }

        /// <summary>
        /// Removes the source from the provider and stores StartOnStartup false. Errors, including
        /// an unknown provider id, are only logged.
        /// </summary>
        private void RemoveSourceFromProvider(Guid providerId, Guid sourceId)
        {
            try
            {
                IInternalTransactProvider provider = Providers[providerId] as IInternalTransactProvider;
                if (provider != null)
                {
                    provider.RemoveSource(sourceId);

                    ((IInternalTransactServer)this).UpdateSourceStartup(sourceId, false);
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to remove source", e);
            }
        }

        /// <summary>
        /// Removes a source object from its own provider and returns whether storing StartOnStartup
        /// false succeeded. A null source, a missing provider or an exception returns false.
        /// </summary>
        private bool RemoveSourceFromProvider(ITransactSource source)
        {
            try
            {
                if (source != null)
                {
                    ITransactProvider provider = source.Provider;
                    if (provider != null)
                    {
                        ((IInternalTransactProvider)provider).RemoveSource(source);

                        bool sucess = ((IInternalTransactServer)this).UpdateSourceStartup(source.Id, false);
                        return sucess;
                    }
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to remove source from provider", e);
            }
            return (false);
        }

        /// <summary>
        /// Returns the number of sources allowed to run. The value comes from the dotNet.Check
        /// object, using one of two check calls chosen by VersionConstants.CLCCheckStyle. The
        /// installation modes HosNormalMode and HosStandbyMode override it with 1.
        /// </summary>
        private int GetMaxRunnningSources()
        {
            dotNet.Check check = new dotNet.Check();

            int msa = 0;
            if (VersionConstants.CLCCheckStyle)
            {
                string mac = check.getMac();
                msa = check.CLCLicenseCheck(mac, TransactGlobals.TransactCLCLicense, VersionConstants.SerialCode);
            }
            else
            {
                msa = check.LicensCheck(TransactGlobals.TransactCLCLicense, VersionConstants.SerialCode);
            }

            InstallationMode mode = TransactGlobals.GetInstallationMode(TransactGlobals.TransactLicense);

            if (mode == InstallationMode.HosNormalMode ||
                mode == InstallationMode.HosStandbyMode)
            {
                msa = 1;
            }
            return msa;
        }

        /// <summary>
        /// Runs on a thread-pool thread when the timer fires. The timer is re-armed only after the
        /// cleanup has finished, so runs never overlap and the interval counts from the end of one
        /// run.
        /// </summary>
        private void OnOldTransactionsTimer(object o)
        {
            RemoveOldTransactions();
            StartOldTransactionsTimer(_CheckOldTransactionInterval);
        }

        /// <summary>
        /// Asks the stored procedure to remove up to maxToRemove old transactions and returns the
        /// count it reports; the 50 is passed on to ExecuteScalar. Any exception returns -1.
        /// </summary>
        private int RemoveOldTransactions(int maxToRemove)
        {
            int result;
            try
            {
                TransactDbHandler dbHandler = new TransactDbHandler();
                TransactDbParameter[] parms = { new TransactDbParameter("@maxtransactions", maxToRemove) };

                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_RemoveOldTransactions", parms);
                int val = (int)(dbHandler.ExecuteScalar(cmd, 50));
                result = val;
            }
            catch (Exception)
            {
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Deletes old transactions in batches of DBCleanupCount (default 100), sleeping
        /// DBCleanupSleep milliseconds (default 1) between batches. A batch smaller than the batch
        /// size ends the loop. For example, 250 old transactions with a batch size of 100 give
        /// batches of 100, 100 and 50, and the run stops after the third with 250 removed. A -1
        /// from a batch is turned into an exception so the log reports how many were removed before
        /// the failure.
        /// </summary>
        private void RemoveOldTransactions()
        {
            string DBCleanupCount = RegistryTools.ReadRegistryValue(TransactGlobals._RegistryKey, "DBCleanupCount", "100");
            string DBCleanupSleep = RegistryTools.ReadRegistryValue(TransactGlobals._RegistryKey, "DBCleanupSleep", "1");
            int dbCleanupSleep = 1;
            try
            {
                // A registry value that is not a number keeps the default of 1 and is logged.
                dbCleanupSleep = Convert.ToInt32(DBCleanupSleep);
            }
            catch
            {
                TransactLogger.LogDebug("DBCleanupSleep invalid value(" + DBCleanupSleep + ") - 1 is used instead");
            }

            int maxTransactionCleanup = 100;
            try
            {
                // A registry value that is not a number keeps the default of 100 and is logged.
                maxTransactionCleanup = Convert.ToInt32(DBCleanupCount);
            }
            catch
            {
                TransactLogger.LogDebug("DBCleanupCount invalid value(" + DBCleanupCount + ") - 100 is used instead");
            }

            int totalRemoved = 0;

            TransactLogger.LogDebug("Start remove old transactions");

            try
            {
                while (true)
                {
                    int removeCount = RemoveOldTransactions(maxTransactionCleanup);

                    if (removeCount > 0)
                    {
                        totalRemoved += removeCount;
                    }
                    if (removeCount < 0)
                    {
                        throw new Exception();
                    }
                    if (removeCount < maxTransactionCleanup)
                    {
                        break;
                    }
                    Thread.Sleep(dbCleanupSleep);
                }
                string message = string.Format("{0} Old transactions removed", totalRemoved);
                TransactLogger.LogDebug(message);
            }
            catch (Exception e)
            {
                string logMessage = string.Format("RemoveOldTransactions() failed after deleting {0} transactions", totalRemoved);
                TransactLogger.LogException(logMessage, e);
            }
        }

        /// <summary>
        /// Creates the timer on first use in a disabled state, then arms it to fire once after the
        /// given number of seconds. The period stays Infinite, so it does not repeat by itself. For
        /// example, 600 seconds arms it for 600000 ms.
        /// </summary>
        private void StartOldTransactionsTimer(int seconds)
        {
            try
            {
                if (_OldTransactionsTimer == null)
                {
                    _OldTransactionsTimer = new Timer(OnOldTransactionsTimer, null, Timeout.Infinite, Timeout.Infinite);
                }
                _OldTransactionsTimer.Change(seconds * 1000, Timeout.Infinite);
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to start old transactions timer", e);
            }
        }

        /// <summary>
        /// Disarms the timer and drops the reference, so a later StartOldTransactionsTimer call
        /// creates a new timer.
        /// </summary>
        private void StopOldTransactionsTimer()
        {
            try
            {
                if (_OldTransactionsTimer != null)
                {
                    _OldTransactionsTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                    _OldTransactionsTimer = null;
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to stop old transactions timer", e);
            }
        }

        /// <summary>
        /// Restarts every source that uses the configuration in two passes: all are removed from
        /// their providers and from Sources first, then each is added back and replaced in Sources
        /// by the new source object with fresh min/max values. The list is gathered before the
        /// first pass, so the second pass still sees every affected source.
        /// </summary>
        private bool RefreshConfigurationSources(Guid configurationId)
        {
            bool result = true;
            ITransactSources sources = GetSourcesForConfiguration(configurationId);
            try
            {
                foreach (ITransactSource source in sources)
                {
                    Guid pid = source.Provider.Id;
                    RemoveSourceFromProvider(pid, source.Id);
                    Sources.Remove(source);
                }

                foreach (ITransactSource source in sources)
                {
                    Guid pid = source.Provider.Id;
                    ITransactSource newSource = AddSourceToProvider(pid, source.Id);
                    if (newSource != null)
                    {
                        Sources.Add(newSource);
                        SetMinMaxValuesOnSource(newSource);
                    }
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Error refreshing sources for configuration number " + configurationId.ToString(), e);
                result = false;
            }

            return (result);
        }

        /// <summary>
        /// Looks the source up in the in-memory Sources list only.
        /// </summary>
        private ITransactSource FindSourceById(Guid sourceId)
        {
            return Sources.GetById(sourceId);
        }

        /// <summary>
        /// Updates one source's cached values after a single insert without querying the database.
        /// LastTransactionLineId always becomes the new id; the smallest id, the latest time and
        /// the earliest time are only replaced when the new line goes beyond them. For a source
        /// with no lines, whose values are still the Int32.MaxValue, DateTime.MaxValue and
        /// DateTime.MinValue markers, the first line sets all of them. An unknown source id is
        /// ignored.
        /// </summary>
        private void SetMinMaxValuesOnSource(Guid sourceId, int transactionLineId, DateTime lineTime)
        {
            ITransactSource source = FindSourceById(sourceId);
            if (source != null)
            {
                source.LastTransactionLineId = transactionLineId;
                // A value below 1 counts as unset; the Int32.MaxValue marker is covered by the
                // greater-than test.
                if (source.FirstTransactionLineId < 1 || source.FirstTransactionLineId > transactionLineId)
                    source.FirstTransactionLineId = transactionLineId;
                // Uses >=, so a line with the same time as the current latest one becomes the
                // latest.
                if (lineTime >= source.LastTransactionLineTime)
                {
                    source.LastTransactionLineTime = lineTime;
                    source.LatestTransactionLineId = transactionLineId;
                }
                if (lineTime < source.FirstTransactionLineTime)
                {
                    source.FirstTransactionLineTime = lineTime;
                    source.EarliestTransactionLineId = transactionLineId;
                }
            }
        }

        /// <summary>
        /// Loads a source's min/max ids and times with one query. When no row comes back, or a
        /// column cast fails on a DBNull, the marker values stay: Int32.MaxValue and
        /// DateTime.MaxValue for the minimums, Int32.MinValue and DateTime.MinValue for the
        /// maximums. Those markers let the incremental overload take the first inserted line as
        /// both first and last.
        /// </summary>
        private void SetMinMaxValuesOnSource(ITransactSource source)
        {
            int minLineId = Int32.MaxValue;
            int earliestTransactionLineId = Int32.MaxValue;
            DateTime minLineTime = DateTime.MaxValue;

            int maxLineId = Int32.MinValue;
            int latestTransactionLineId = Int32.MinValue;
            DateTime maxLineTime = DateTime.MinValue;

            // Find min values 
            try
            {
                TransactDbParameter sId = new TransactDbParameter("@sourceid", source.Id);
                TransactDbParameter[] parms = { sId };
                TransactDbHandler dbHandler = new TransactDbHandler();
                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_GetSourceTopValues", parms);
                DataSet ds = dbHandler.ExecuteFetch(cmd);

                if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
                {
                    DataTable dt = ds.Tables[0];
                    if (dt.Rows != null && dt.Rows.Count > 0)
                    {
                        DataRow row = dt.Rows[0];

                        minLineId = (int)row["minid"];
                        earliestTransactionLineId = (int)row["earliestid"];
                        minLineTime = (DateTime)row["mintime"];

                        maxLineId = (int)row["maxid"];
                        latestTransactionLineId = (int)row["latetstid"];
                        maxLineTime = (DateTime)row["maxtime"];
                    }
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("SetLastValuesOnSource", e);
                minLineId = Int32.MaxValue;
                earliestTransactionLineId = Int32.MaxValue;
                minLineTime = DateTime.MaxValue;

                maxLineId = Int32.MinValue;
                latestTransactionLineId = Int32.MinValue;
                maxLineTime = DateTime.MinValue;
            }

            // Set found max values
            source.FirstTransactionLineId = minLineId;
            source.EarliestTransactionLineId = earliestTransactionLineId;
            source.FirstTransactionLineTime = minLineTime;

            source.LastTransactionLineId = maxLineId;
            source.LatestTransactionLineId = latestTransactionLineId;
            source.LastTransactionLineTime = maxLineTime;
        }

        /// <summary>
        /// Stores the line and, only when the database returns a positive id, updates the source's
        /// cached min/max values and the line cache. lineTime is passed by ref, so both caches use
        /// the time as returned by TransactDbUtil. Returns the database id unchanged, including
        /// values of 0 or below.
        /// </summary>
        private int InsertTransactionLinePrivate(Guid sourceId, int transactionId, int lineNumber,
            DateTime lineTime, string lineTypeAsString, string receiptText)
        {
            int id = TransactDbUtil.InsertTransactionLine(sourceId, transactionId, lineNumber, ref lineTime, lineTypeAsString, receiptText);

            // Fill Cache
            if (id > 0)
            {
                SetMinMaxValuesOnSource(sourceId, id, lineTime);

                // Convert to TransactreaderLineType
                TransactReaderLineType lineType;
                try
                {
                    // Matches the line type name without regard to case; an unknown name, such as
                    // a misspelt type, is cached as MetaData.
                    lineType = (TransactReaderLineType)Enum.Parse(typeof(TransactReaderLineType), lineTypeAsString, true);
                }
                catch (Exception)
                {
                    lineType = TransactReaderLineType.MetaData;
                }
                _cacheList.AddLine(id, sourceId, transactionId, lineNumber, lineTime, lineType, receiptText);
            }

            return id;
        }

        /// <summary>
        /// Rebuilds EventConfigurations from the database. Each configuration's event list is
        /// filled from the shared Events list, which loads the events first if needed. A result
        /// with no tables leaves an empty collection, and a failure replaces any partly built
        /// collection with an empty one.
        /// </summary>
        private void FetchEventsConfigurations()
        {
            _eventConfigurations = new TransactEventConfigurations();

            try
            {
                TransactDbHandler dbHandler = new TransactDbHandler();
                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_Fetch_Event_Configurations");

                DataSet ds = dbHandler.ExecuteFetch(cmd);
                if (ds == null || ds.Tables == null || ds.Tables.Count < 1)
                    return;

                DataTable table = ds.Tables[0];
                foreach (DataRow row in table.Rows)
                {
                    ITransactEventConfiguration config = CreateEventConfiguration(row);
                    if (config != null)
                    {
                        _eventConfigurations.Add(config);

                        config.Events = FetchEventsForConfig(config.Id);
                    }
                }
            }
            catch (Exception e)
            {
                _eventConfigurations = new TransactEventConfigurations();
                TransactLogger.LogException("Failed to fetch Event-Configurations", e);
            }
        }

        /// <summary>
        /// Builds a configuration from one row, passing CommType on as text. A missing column or a
        /// DBNull id or port throws and gives null, and the caller skips that row.
        /// </summary>
        private ITransactEventConfiguration CreateEventConfiguration(DataRow row)
        {
            ITransactEventConfiguration cfg = null;
            try
            {
                Guid id = (Guid)row["ID"];
                string name = row["Name"] as string;
                string host = row["Host"] as string;
                int port = (int)row["Port"];
                string commType = row["CommType"] as string;
                string combinationDefinition = row["CombinationDefinition"] as string;
                string combinationString = row["CombinationString"] as string;

                cfg = new TransactEventConfiguration(id, name, host, port, commType);
                cfg.EventGroupCombinationMatchDefinition = combinationDefinition;
                cfg.EventGroupCombinationMatchEventString = combinationString;
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to create an Event-Configuration", e);
            }
            return (cfg);
        }

        /// <summary>
        /// Maps the configuration's event ids to the objects already in Events, so both lists share
        /// the same instances. An id not present in Events is skipped.
        /// </summary>
        private ITransactEvents FetchEventsForConfig(Guid configurationId)
        {
            ITransactEvents events = new TransactEvents();
            try
            {
                TransactDbHandler dbHandler = new TransactDbHandler();
                TransactDbParameter[] parms = { new TransactDbParameter("@ConfigurationId", configurationId) };
                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_Fetch_Events_For_Config", parms);

                DataSet ds = dbHandler.ExecuteFetch(cmd);
                if (ds == null || ds.Tables == null || ds.Tables.Count < 1)
                    return events;

                DataTable table = ds.Tables[0];
                foreach (DataRow row in table.Rows)
                {
                    Guid id = (Guid)row["ID"];
                    ITransactEvent evt = Events.Find(id);
                    if (evt != null)
                    {
                        events.Add(evt);
                    }
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to fetch Event-Configurations", e);
            }
            return (events);
        }

        /// <summary>
        /// Inserts the event configuration head under an id generated here; only an exception makes
        /// it return Guid.Empty.
        /// </summary>
        private Guid InsertEventConfigHead(string name, string host, int port, CommTypes commType, string eventGroupCombinationMatchDefinition, string eventGroupCombinationMatchEventString)
        {
            Guid id = Guid.NewGuid();
            try
            {
                TransactDbParameter[] parms = 
				{ 
                    new TransactDbParameter("@ID", id), 
                    new TransactDbParameter("@Name", name), 
                    new TransactDbParameter("@Host", host),
                    new TransactDbParameter("@Port", port), 
                    new TransactDbParameter("@CommType", commType.ToString()), 
                    new TransactDbParameter("@CombinationDefinition", eventGroupCombinationMatchDefinition), 
                    new TransactDbParameter("@CombinationString", eventGroupCombinationMatchEventString)
				};
                TransactDbHandler dbHandler = new TransactDbHandler();
                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_Insert_Events_Configuration", parms);

                dbHandler.ExecuteScalar(cmd);
            }
            catch (Exception e)
            {
                id = Guid.Empty;
                TransactLogger.LogException("Failed to insert Event-Configuration", e);
            }
            return (id);
        }

        /// <summary>
        /// Links one event to a configuration; only an exception counts as failure.
        /// </summary>
        private bool InsertEventLink(Guid configurationId, Guid eventId)
        {
            try
            {
                TransactDbParameter[] parms = 
				{ 
                    new TransactDbParameter("@configurationid", configurationId), 
                    new TransactDbParameter("@EventId ", eventId)
				};

                TransactDbHandler dbHandler = new TransactDbHandler();
                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_Insert_Event_Config_Map", parms);

                dbHandler.ExecuteScalar(cmd);
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to insert Event_Config_Map", e);
                return false;
            }
            return (true);
        }

        /// <summary>
        /// Links each event in turn and stops with false at the first failure, keeping the links
        /// already written.
        /// </summary>
        private bool InsertEventLinks(Guid configurationId, ITransactEvents events)
        {
            bool result = true;
            try
            {
                foreach (ITransactEvent evt in events)
                {
                    if (!InsertEventLink(configurationId, evt.Id))
                    {
                        result = false;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                result = false;
                TransactLogger.LogException("Failed to insert Configuration_Details", e);
            }
            return (result);
        }

        /// <summary>
        /// Removes every event link of the configuration; a negative affected-row count or an
        /// exception returns false.
        /// </summary>
        private bool DeleteEventLinks(Guid configurationId)
        {
            bool result = true;
            try
            {
                TransactDbParameter[] parms = { new TransactDbParameter("@configurationid", configurationId) };
                TransactDbHandler dbHandler = new TransactDbHandler();
                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_Delete_Events_From_Config", parms);

                int res = dbHandler.ExecuteNonQuery(cmd);
                if (res < 0)
                {
                    result = false;
                }
            }
            catch (Exception e)
            {
                result = false;
                TransactLogger.LogException("Failed to delete Events from Event-Configuration", e);
            }
            return (result);
        }

        /// <summary>
        /// Updates the event configuration head; the scalar result is ignored and only an exception
        /// returns false.
        /// </summary>
        private bool UpdateEventConfigHead(Guid id, string name, string host, int port, CommTypes commType, string eventGroupCombinationMatchDefinition, string eventGroupCombinationMatchEventString)
        {
            bool result = true;
            try
            {
                TransactDbParameter[] parms = 
				{ 
                    new TransactDbParameter("@ID", id), 
                    new TransactDbParameter("@Name", name), 
                    new TransactDbParameter("@Host", host),
                    new TransactDbParameter("@Port", port), 
                    new TransactDbParameter("@CommType", commType.ToString()), 
                    new TransactDbParameter("@CombinationDefinition", eventGroupCombinationMatchDefinition), 
                    new TransactDbParameter("@CombinationString", eventGroupCombinationMatchEventString)
				};
                TransactDbHandler dbHandler = new TransactDbHandler();
                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_Update_Events_Configuration", parms);

                dbHandler.ExecuteScalar(cmd);
            }
            catch (Exception e)
            {
                result = false;
                TransactLogger.LogException("Failed to update Event-Configuration", e);
            }
            return (result);
        }

        /// <summary>
        /// Rebuilds Events from the database. Rows that cannot be converted are skipped, a result
        /// with no tables leaves an empty list, and a failure replaces any partly built list with
        /// an empty one.
        /// </summary>
        private void FetchEvents()
        {
            _events = new TransactEvents();
            try
            {
                if (_events == null)
                {
                    _events = new TransactEvents();
                }

                TransactDbHandler dbHandler = new TransactDbHandler();
                SqlCommand cmd = dbHandler.CreateProcedureCommand("mst_sp_Fetch_Events");

                DataSet ds = dbHandler.ExecuteFetch(cmd);
                if (ds == null || ds.Tables == null || ds.Tables.Count < 1)
                    return;

                DataTable table = ds.Tables[0];
                foreach (DataRow row in table.Rows)
                {
                    ITransactEvent evt = CreateTransactEvent(row);
                    if (evt != null)
                    {
                        _events.Add(evt);
                    }
                }
            }
            catch (Exception e)
            {
                _events = new TransactEvents();
                TransactLogger.LogException("Failed to fetch Event-Configurations", e);
            }
        }

        /// <summary>
        /// Builds an event from one row, passing SearchType on as text. A DBNull in ID or
        /// CaseSensitive makes the cast throw and gives null, which FetchEvents skips.
        /// </summary>
        private ITransactEvent CreateTransactEvent(DataRow row)
        {
            ITransactEvent evt = null;
            try
            {
                Guid id = (Guid)row["ID"];
                string name = row["Name"] as string;
                string searchString = row["SearchString"] as string;
                string searchType = row["SearchType"] as string;
                string eventString = row["EventString"] as string;
                bool caseSensitive = (bool)row["CaseSensitive"];

                evt = new TransactEvent(id, name, searchString, searchType, eventString, caseSensitive);
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to create Transact Event", e);
            }
            return (evt);
        }

        /// <summary>
        /// Raises NewEventObjEvent with the ids of the source's event configurations and the
        /// receipt text. Nothing is raised for a source that is not loaded or has no event
        /// configurations; errors from handlers are caught and logged.
        /// </summary>
        private void HandleGenericEventOnTransactLine(Guid sourceId, string receiptText)
        {
            try
            {
                ITransactSource source = Sources.GetById(sourceId);
                if (source != null && source.EventConfigurations != null)
                {
                    List<Guid> eventConfigurationIds = new List<Guid>();
                    foreach (ITransactEventConfiguration config in source.EventConfigurations)
                    {
                        eventConfigurationIds.Add(config.Id);
                    }
                    OnNewEventObjEvent(eventConfigurationIds, receiptText);
                }
            }
            catch (Exception e)
            {
                TransactLogger.LogException("Failed to handle Generic-Event", e);
            }
        }
        #endregion

        #region Events

        #region NewEventObjEvent

        /// <summary>
        /// Subscribers receive the configuration ids and the receipt text of each line stored
        /// through InsertTransactionLine.
        /// </summary>
        public event NewEventObjEventHandler NewEventObjEvent;

        /// <summary>
        /// Without subscribers the event is simply not raised.
        /// </summary>
        private void OnNewEventObjEvent(List<Guid> eventGroupIds, string eventString)
        {
            if (NewEventObjEvent != null)
            {
                NewEventObjEvent(this, new NewEventObjEventArgs(new EventHandleObject(eventGroupIds, eventString)));
            }
        }

        #endregion

        #region StopEventHandlerEvent
        /// <summary>
        /// Raised by Stop before it joins the event handler thread.
        /// </summary>
        public event StopEventHandlerEventHandler StopEventHandlerEvent;
        /// <summary>
        /// Without subscribers nothing is raised, and Stop still goes on to join the thread.
        /// </summary>
        private void OnStopEventHandlerEvent()
        {
            if (StopEventHandlerEvent != null)
            {
                StopEventHandlerEvent(this, new EventArgs());
            }
        }
        #endregion

        #endregion
    }
}
