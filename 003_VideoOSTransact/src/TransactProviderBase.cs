using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using VideoOS.Transact.Data;

namespace VideoOS.Transact
{
    // internal use only
    /// <summary><para>Abstract TransactProvider implementation to be based on.</para></summary>
    public abstract class TransactProviderBase : MarshalByRefObject, ITransactProvider, IInternalTransactProvider
    {
        private ITransactSourceConfigurations _sourceConfigurations;
        private ITransactServer _server;

        /// <summary> <para>Creates a new <see cref="Video.Transact.TransactProviderBase"/> instance.</para>
        /// <para><b>Note</b>: This constructor is internally used - avoid using it.</para></summary>
        private TransactProviderBase()
        {
        }

        /// <summary> <para>Creates a new <see cref="Video.Transact.TransactProviderBase"/> instance using the given TransactServer.</para>
        /// <note><b>Note</b>:&#160;Internally used.</note></summary>
        protected TransactProviderBase(ITransactServer server)
        {
            // The server is assigned before Init runs, so an overridden Init can already reach
            // Server and DbHandler; Init's return value is ignored here.
            _server = server;
            Init();
        }

        /// <summary> <para>The name of the <see cref="TransactProvider"/> as to be shows to the <see cref="Video.Transact.TransactServer"/> user.</para></summary>
        public abstract String Name { get; }
        /// <summary> <para>A brief description of the functionalty of the <see cref="TransactProvider"/> 
        ///     (to be shown to the <see cref="Video.Transact.TransactServer"/> user).</para></summary>
        public abstract String Description { get; }

        /// <summary> <para>Generate a key used to identify which listner should be used for a specific source.</para>
        /// <para><b>Warning:</b>This method should not be called by user code.</para>
        /// <para><b>Warning:</b> Classes inheriting <see cref="Video.Transact.TransactProvider"/> (from an external assemby) must override this method and return the values expected by the Provider listner !!!</para></summary>
        /// <param name="source"> <para>The <see cref="Video.Transact.TransactSource"/> to generate the key for.</para></param>
        /// <returns> <para>An object used to identify which listner should be used for the specified soruce.</para></returns>
        protected internal abstract Object GetListnerKey(ITransactSource source);

        /// <summary> <para>Create a new TransactListner instance for this <see cref="Video.Transact.TransactSource"/>.</para>
        /// <para><b>Warning:</b> Classes inheriting <see cref="Video.Transact.TransactProvider"/> (from an external assemby) must override this method and return the proper instance !!!</para></summary>
        /// <param name="source"> <para>The <see cref="Video.Transact.TransactSource"/> to create a listner for.</para></param>
        /// <returns> <para>An instance of the proper ITransactListener implementation (see Providers <b>Id</b> Property).</para></returns>
        protected internal abstract ITransactListener CreateListener(ITransactSource source);

        // Used internal only
        /// <summary> <para>Return the server as IInternalTransactServer (internal use only).</para></summary>
        /// <value> <para>A <see cref="Video.Transact.IInternalTransactServer"/> referring to the TransactServer instance.</para></value>
        /// <note><b>Note</b>:&#160;Warning - Internal use only.</note>
        private IInternalTransactServer InternalServer
        {
            // Yields null when the server does not implement IInternalTransactServer, and every
            // member using InternalServer then throws a NullReferenceException.
            get { return Server as IInternalTransactServer; }
        }

        // Used internal only
        /// <summary> <para>Get the unique Id of this inheriting class, assigned at TransactProvider Registration.</para></summary>
        /// <value> <para>An unique id.</para></value>
        /// <note><b>Note</b>:&#160;Warning - Internal use only.</note>
        public virtual Guid Id
        {
            // The id comes from the factory's registry keyed by the concrete type, so two
            // instances of one provider class share an id.
            get { return TransactProviderFactory.GetProviderId(GetType()); }
        }

        // Used internal only
        /// <summary> <para>Get class fullname: Namespace + Classname.</para></summary>
        /// <value> <para>A string containing the classname prefixed with namespace.</para></value>
        /// <note><b>Note</b>:&#160;Warning - Internal use only.</note>
        public virtual String ClassFullName
        {
            // The assembly-qualified name, not just namespace plus class, is what gets stored and
            // compared at registration, so a change of assembly version makes the stored value
            // differ.
            get { return GetType().AssemblyQualifiedName; }
        }

        /// <summary>The server running this provider.</summary>
        public ITransactServer Server
        {
            get { return _server; }
        }

        public Data.TransactDbHandler DbHandler
        {
            get { return _server.DbHandler; }
        }
        /// <summary> <para>Configurations value.</para></summary>
        public virtual ITransactSourceConfigurations Configurations
        {
            get
            {
                // Lazy load: an empty collection is created first and then replaced by whatever
                // FetchConfigurations returns; when that is null an empty collection is kept.
                if (_sourceConfigurations == null)
                {
                    _sourceConfigurations = new TransactSourceConfigurations();
                    if (!FetchConfigurations())
                        _sourceConfigurations = new TransactSourceConfigurations();
                }

                return _sourceConfigurations;
            }
            set
            {
                _sourceConfigurations = value;
            }
        }

        /// <summary>
        ///     Gets the listeners managed by this provider.
        /// </summary>
        public IDictionary Listeners
        {
            get { return _listeners;}
        }

        /// <summary>returns a string representation of the object</summary>
        public override string ToString() { return Name; }

        /// <summary> <para>Used to check if the TransactProvider is registered in the system catalog.</para></summary>
        /// <returns> <para>A <see cref="Video.Transact.TransactProviderRegistrationStatus"/> value.</para></returns>
        public TransactProviderRegistrationStatus CheckRegistrationStatus()
        {
            TransactProviderRegistrationStatus status;
            try
            {
                // The database function decides the status by comparing the stored row with these
                // four values; its integer result is cast straight to the enum, so the two must
                // agree.
                String sql =
                    "SELECT dbo.CheckProviderRegistration(@id, @classFullName, @name, @description)";
                SqlCommand cmd = DbHandler.CreateTextCommand(sql);
                cmd.Parameters.AddWithValue("@id", Id.ToString());
                // Null name, class name or description is sent as an empty string rather than
                // DBNull, so the comparison in the database sees "" for a missing value.
                cmd.Parameters.AddWithValue("@classFullName", ClassFullName ?? string.Empty);
                cmd.Parameters.AddWithValue("@name", Name ?? string.Empty);
                cmd.Parameters.AddWithValue("@description", Description ?? string.Empty);
                int result = (int) DbHandler.ExecuteScalar(cmd);
                status = (TransactProviderRegistrationStatus) result;
            }
            catch
            {
                // Any failure, including a null scalar or an unknown cast, is reported as DBError,
                // which makes Register return false.
                status = TransactProviderRegistrationStatus.DBError;
            }

            return status;
        }

        /// <summary> <para>Creates an 'empty' TransactSource object (disregarding any configuration).</para></summary>
        /// <param name="sourceId">The source for which to create an instance.</param>
        /// <returns> A source instance, 'empty'.</returns>
        public virtual ITransactSource CreateSourceInstance(Guid sourceId)
        {
            TransactSource source = null;

            DataRow dataRow = FetchSource(sourceId);
            // An unknown source id yields a null source rather than an exception.
            if (dataRow != null)
            {
                int comId = (int) dataRow["comId"];
                string comName = (string) dataRow["name"];

                Guid configurationId;
                // A DBNull configuration id fails the cast and becomes Guid.Empty, which then
                // finds no configuration, so IsEnabledSource rejects the source.
                try
                {
                    configurationId = (Guid) dataRow["configurationid"];
                }
                catch (Exception)
                {
                    configurationId = Guid.Empty;
                }

                Guid configurationIdId;
                try
                {
                    configurationIdId = (Guid) dataRow["EventConfigurationId"];
                }
                catch (Exception)
                {
                    configurationIdId = Guid.Empty;
                }

                // This column is cast without a guard, so a NULL in it throws out of this method.
                int daysToKeepTransactions = (int) dataRow["DaysToKeepTransactions"];

                IProperties properties = InternalServer.FetchSourceProperties(sourceId);

                source = new TransactSource(sourceId, comId, comName, this);
                ((IInternalTransactSource) source).SetProperties(properties);

                ITransactSourceConfiguration config = Configurations.FindById(configurationId);
                ((IInternalTransactSource) source).SetConfiguration(config);

                // The event configuration referenced directly on the source row is merged into the
                // group ids from the assignment list, once and only if it exists and is not empty.
                ITransactEventConfiguration configId = Server.EventConfigurations.Find(configurationIdId);
                List<Guid> allAssignedEventGroupIds = ((TransactServer) Server).GetEventGroupIdsForSource(sourceId);
                if (configId != null && configId.Id != Guid.Empty && !allAssignedEventGroupIds.Contains(configId.Id))
                {
                    allAssignedEventGroupIds.Add(configId.Id);
                }

                List<ITransactEventConfiguration> configs = new List<ITransactEventConfiguration>();
                ITransactEventConfigurations _allConfigs = Server.EventConfigurations;
                // Filtering the server's list keeps the server's order and drops assigned ids that
                // have no configuration.
                foreach (ITransactEventConfiguration eventConfig in _allConfigs)
                {
                    if (allAssignedEventGroupIds.Contains(eventConfig.Id))
                    {
                        configs.Add(eventConfig);
                    }
                }
                ((IInternalTransactSource) source).SetEventConfigurations(configs);

                ((IInternalTransactSource) source).SetDaysToKeepTransactions(daysToKeepTransactions);
            }

            return source;
        }

        // Used internal only
        /// <summary> <para>Used to register this Provider - called by TransactProviderFactory (internal use only).</para></summary>
        /// <returns> <para>True on success.</para></returns>
        /// <note><b>Note</b>:&#160;Should not be called by user code.</note>
        public virtual Boolean Register()
        {
            Boolean result = true;

            TransactProviderRegistrationStatus regStatus = CheckRegistrationStatus();
            // Any status not listed here leaves result true, so it counts as success.
            switch (regStatus)
            {
                case TransactProviderRegistrationStatus.DBError:
                    result = false;
                    break;

                case TransactProviderRegistrationStatus.NotRegistered:
                    result = InsertProvider();
                    break;

                case TransactProviderRegistrationStatus.UpToDate:
                    result = true;
                    break;

                case TransactProviderRegistrationStatus.NeedUpdate:
                    result = UpdateProvider();
                    break;
            }

            return result;
        }

        // Used internal only
        /// <summary> <para>Start listening to ALL provider sources (internal use only).</para></summary>
        /// <returns> <para>True on successful start of all listeners; false at first error.</para></returns>
        public Boolean Start()
        {
            Boolean result = true;

            // Stops at the first listener that fails; listeners started before it keep running and
            // later ones are never started.
            foreach (ITransactListener listener in _listeners.Values)
            {
                result = listener.Start();
                if (!result)
                    break;
            }

            return result;
        }

        // Used internal only
        /// <summary> <para>Stops ALL provider source listeners (internal use only).</para></summary>
        public void Stop()
        {
            foreach (ITransactListener listener in _listeners.Values)
            {
                listener.Stop();
            }
        }

        // Used internal only
        /// <summary>
        ///     Initializes the provider (when registering, after assigned the server).
        ///     <para>(Internal use only - EXCEPT when inheriting and if this method isn't overridden a true value should be returned)</para>
        /// </summary>
        /// <returns> True on success.</returns>
        /// <note><b>Note</b>:&#160;Internal use only.</note>
        protected virtual Boolean Init()
        {
            return true;
        }

        /// <summary>
        /// Insert a default configuration.
        /// </summary>
        /// <param name="name">The name of the configuration that should be persisted.</param>
        /// <param name="properties">The configuration that should be persisted.</param>
        /// <note><b>Note</b>: Should only be used when Registering the provider - a new ID will be generated.</note>
        protected Guid InsertConfiguration(string name, IProperties properties)
        {
            Guid result;
            try
            {
                IInternalTransactServer internalServer = Server as IInternalTransactServer;
                // The returned id is generated by the server; Guid.Empty signals failure to the
                // caller.
                result = internalServer.InsertConfigurationPrivate(Id, name, properties);
            }
            catch (Exception ex)
            {
                TransactLogger.LogException("Failed to insert default configuration", ex);
                result = Guid.Empty;
            }

            return result;
        }

        // Used internal only - called by 'Add source...'
        /// <summary> <para>Whether the implementing TransactProvider can process and use transactions from a given source.</para></summary>
        /// <param name="source"> <para>TransactSource (a reader).</para></param>
        /// <note><b>Note</b>:&#160;Internally used.</note>
        public virtual bool IsEnabledSource(ITransactSource source)
        {
            // A source without a configuration is not handled by this provider.
            bool result = (source.Configuration != null);

            return result;
        }

        private SqlCommand MakeInsUpdCommand(string procName)
        {
            TransactDbParameter pId = new TransactDbParameter("@id", Id);
            TransactDbParameter pClassFullname = new TransactDbParameter("@ClassFullName", ClassFullName);
            TransactDbParameter pName = new TransactDbParameter("@name", Name);
            TransactDbParameter pDescription = new TransactDbParameter("@Description", Description);

            TransactDbParameter[] parameters = {pId, pClassFullname, pName, pDescription};

            SqlCommand cmd = DbHandler.CreateProcedureCommand(procName, parameters);
            return cmd;
        }

        private Boolean InsUpdProvider(string procName)
        {
            bool result;
            try
            {
                SqlCommand cmd = MakeInsUpdCommand(procName);
                int iResult = DbHandler.ExecuteNonQuery(cmd);
                // Success requires exactly one affected row; zero rows or several both count as
                // failure.
                result = (iResult == 1);
            }
            catch
            {
                result = false;
            }

            return result;
        }

        private Boolean InsertProvider()
        {
            return InsUpdProvider("mst_sp_InsertProvider");
        }

        private Boolean UpdateProvider()
        {
            return InsUpdProvider("mst_sp_UpdateProvider");
        }

        private DataRow FetchSource(Guid sourceId)
        {
            return InternalServer.FetchSource(sourceId);
        }

        /// <summary> <para>Assign a TransactListner instance for a TransactSource.</para></summary>
        /// <param name="source"> <para>The source for which to assign a listner.</para></param>
        /// <returns> <para>An instance of a listner for the suplied source.</para></returns>
        protected ITransactListener GetListner(ITransactSource source)
        {
            Object key = GetListnerKey(source);
            // A missing key in the Hashtable gives null, so one listener is created per distinct
            // key and then shared by every source with that key.
            ITransactListener listener = _listeners[key] as ITransactListener;

            if (listener == null)
            {
                listener = CreateListener(source);
                _listeners.Add(key, listener);
            }

            return listener;
        }

        // Load configurations
        private Boolean FetchConfigurations()
        {
            Boolean result = true;
            ITransactSourceConfigurations sourceConfigs = InternalServer.FetchConfigurations(this);
            if (sourceConfigs == null)
                result = false;

            // Assigned even when null, so a failed fetch clears any configurations loaded before.
            _sourceConfigurations = sourceConfigs;
            return result;
        }

        #region IInternalTransactProvider Members

        // Used internal only
        /// <summary> <para>Adds one source ot the provider (by id) - internally used d=via ITransactServer instance.</para></summary>
        /// <param name="sourceId"> <para>Source id to add.</para></param>
        /// <returns> <para>True on success.</para></returns>
        ITransactSource IInternalTransactProvider.AddSource(Guid sourceId)
        {
            ITransactSource source;
            try
            {
                source = CreateSourceInstance(sourceId);
            }
            catch (Exception ex)
            {
                TransactLogger.LogException("Failed to create Source-Instance for Source-ID " + sourceId, ex);
                return null;
            }

            if (source == null)
            {
                return null;
            }

            // A source that is not enabled still counts as added (AddSource returns true) and is
            // returned, though no listener holds it.
            Boolean result = AddSource(source);
            if (!result)
            {
                source = null;
            }

            return source;
        }

        // Used internal only
        /// <summary> <para>Adds one source ot the provider - internally used d=via ITransactServer instance (via ID).</para></summary>
        /// <param name="source"> <para>TransactSource instance to add.</para></param>
        /// <returns> <para>True on success.</para></returns>
        /// <note><b>Note</b>:&#160;Should not be called by user code.</note>
        public bool AddSource(ITransactSource source)
        {
            if (!IsEnabledSource(source))
            {
                // Not enabled is not an error: the source is skipped and true is returned.
                return true;
            }

            ITransactListener listener = GetListner(source);
            bool result = listener.AddSource(source);

            return result;
        }

        // Used internal only
        /// <summary> <para>Removes a source from the provider (via id) - internally used via ITransactServer instance.</para></summary>
        /// <param name="sourceId"> <para>Source id to remove.</para></param>
        /// <note><b>Note</b>:&#160;Should not be called by user code.</note>
        void IInternalTransactProvider.RemoveSource(Guid sourceId)
        {
            // Every listener is searched, so the source is removed from each listener that holds
            // that id.
            foreach (ITransactListener listener in _listeners.Values)
            {
                ITransactSource source = listener.Sources.GetById(sourceId);
                if (source != null)
                {
                    listener.RemoveSource(source);
                }
            }
        }
        // Used internal only
        /// <summary> <para>Removes a source from the provider - internally used via ITransactServer instance.</para></summary>
        /// <param name="source"> <para>TransactSource instance to remove.</para></param>
        /// <note><b>Note</b>:&#160;Should not be called by user code.</note>
        void IInternalTransactProvider.RemoveSource(ITransactSource source)
        {
            ITransactListener listener = ((IInternalTransactProvider)this).FindSourceListener(source);
            if (listener != null)
            {
                listener.RemoveSource(source);
            }
        }

        // Used internal only
        /// <summary> <para>Set the configurations to use when the provider opens new TransactSource instances (internal use only).</para></summary>
        /// <param name="configurations"> <para>All the archived configuration names.</para></param>
        /// <note><b>Note</b>:&#160;Should not be called by user code.</note>
        void IInternalTransactProvider.SetConfigurations(ITransactSourceConfigurations configurations)
        {
            _sourceConfigurations = configurations;
        }

        // Used internal only
        /// <summary> <para>Used to add one configuration to the list of current configurations.</para></summary>
        /// <param name="configuration"> <para>The configuration to add.</para></param>
        /// <returns> <para>The new size of the list of archived configurations (0 when the insert failed).</para></returns>
        /// <note><b>Note</b>:&#160;Should not be called by user code.</note>
        int IInternalTransactProvider.AddConfiguration(ITransactSourceConfiguration configuration)
        {
            // The returned size comes from the configurations collection's Add.
            return Configurations.Add(configuration);
        }

        // Used internal only
        /// <summary> <para>Removes a configuration from the list of archived configurations.</para></summary>
        /// <param name="configuration"> <para>The configuration to delete.</para></param>
        /// <note><b>Note</b>:&#160;Should not be called by user code.</note>
        void IInternalTransactProvider.RemoveConfiguration(ITransactSourceConfiguration configuration)
        {
            Configurations.Remove(configuration);
        }

        // Used internal only
        /// <summary> <para>Removes a configuration from the list of archived configurations.</para></summary>
        /// <param name="configurationId"> <para>The if of the source configuration to delete.</para></param>
        /// <note><b>Note</b>:&#160;Should not be called by user code.</note>
        void IInternalTransactProvider.RemoveConfiguration(Guid configurationId)
        {
            ITransactSourceConfiguration configuration = Configurations.FindById(configurationId);
            if (configuration != null)
            {
                Configurations.Remove(configuration);
            }
        }

        #endregion

        // Used internal only
        /// <summary> <para>Finds the TransactListener that handles a given source.</para></summary>
        /// <param name="source"> <para>The wanted source, whcih TransactListener is retrieved.</para></param>
        /// <returns> <para>A <see cref="Video.Transact.TransactListener"/> instance or null, if the source given is not managed by the provider.</para></returns>
        /// <note><b>Note</b>:&#160;Should not be called by user code.</note>
        ITransactListener IInternalTransactProvider.FindSourceListener(ITransactSource source)
        {
            ITransactListener listener = null;
            foreach (ITransactListener l in _listeners.Values)
            {
                if (l.Sources.Contains(source))
                {
                    listener = l;
                    break;
                }
            }

            return listener;
        }

        // Used internal only
        /// <summary> <para>Finds the TransactListener that handles a given source.</para></summary>
        /// <param name="sourceId"> <para>The id of the wanted source, which TransactListener is retrieved.</para></param>
        /// <returns> <para>A <see cref="Video.Transact.TransactListener"/> instance or null, if the source id given is not managed by the provider.</para></returns>
        /// <note><b>Note</b>:&#160;Should not be called by user code.</note>
        ITransactListener IInternalTransactProvider.FindSourceListener(Guid sourceId)
        {
            ITransactListener listener = null;
            foreach (ITransactListener l in _listeners.Values)
            {
                ITransactSource source = l.Sources.GetById(sourceId);
                if (source != null)
                {
                    listener = l;
                    break;
                }
            }

            return listener;
        }

        /// <summary>The hastable containing all of the provider’s listeners.</summary>
        protected Hashtable _listeners = new Hashtable();
    }
}
