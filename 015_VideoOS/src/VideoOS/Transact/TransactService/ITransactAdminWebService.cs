namespace VideoOS.Transact.TransactService
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;

    using VideoOS.Transact.Webservice;

    /// <summary>
    /// The TransactAdminWebService interface.
    /// </summary>
    [ServiceContract]
    public interface ITransactAdminWebService
    {
        /// <summary>
        /// The get id.
        /// </summary>
        /// <returns>
        /// The <see cref="Guid"/>.
        /// </returns>
        [FaultContract(typeof(WSTransactFault))]
        [OperationContract]
        Guid GetId();

        /// <summary>
        /// The get mac.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        [FaultContract(typeof(WSTransactFault))]
        [OperationContract]
        string GetMac(string token);

        /// <summary>
        /// The get SLC.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        [FaultContract(typeof(WSTransactFault))]
        [OperationContract]
        string GetSLC(string token);

        /// <summary>
        /// The set SLC.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="slc">
        /// The SLC.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        bool SetSLC(string token, string slc);

        /// <summary>
        /// The get CLK.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        [FaultContract(typeof(WSTransactFault))]
        [OperationContract]
        string GetCLK(string token);

        /// <summary>
        /// The set CLK.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="clk">
        /// The CLK.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        bool SetCLK(string token, string clk);

        /// <summary>
        /// The get max running sources.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        [FaultContract(typeof(WSTransactFault))]
        [OperationContract]
        int GetMaxRunningSources(string token);

        /// <summary>
        /// The get connection data.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <returns>
        /// The <see cref="WSTransactConnectionData"/>.
        /// </returns>
        [FaultContract(typeof(WSTransactFault))]
        [OperationContract]
        WSTransactConnectionData GetConnectionData(string token);

        /// <summary>
        /// The set connection data.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="connectionData">
        /// The connection data.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        [FaultContract(typeof(WSTransactFault))]
        [OperationContract]
        bool SetConnectionData(string token, WSTransactConnectionData connectionData);

        /// <summary>
        /// The remove connection data.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        [FaultContract(typeof(WSTransactFault))]
        [OperationContract]
        bool RemoveConnectionData(string token, Guid id);

        /// <summary>
        /// The get masters.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <returns>
        /// The <see cref="List"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        List<WSTransactConnectionData> GetMasters(string token);

        /// <summary>
        /// The create master.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        bool CreateMaster(string token, WSTransactConnectionData data);

        /// <summary>
        /// The delete master.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        bool DeleteMaster(string token, WSTransactConnectionData data);

        /// <summary>
        /// The get days to keep transactions.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        [FaultContract(typeof(WSTransactFault))]
        [OperationContract]
        int GetDaysToKeepTransactions(string token);

        /// <summary>
        /// The set days to keep transactions.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="days">
        /// The days.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        bool SetDaysToKeepTransactions(string token, int days);

        /// <summary>
        /// The get sources.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <returns>
        /// The <see cref="List"/>.
        /// </returns>
        [FaultContract(typeof(WSTransactFault))]
        [OperationContract]
        List<WSTransactSource> GetSources(string token);

        /// <summary>
        /// The get source.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="sourceId">
        /// The source id.
        /// </param>
        /// <returns>
        /// The <see cref="WSTransactSource"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        WSTransactSource GetSource(string token, Guid sourceId);

        /// <summary>
        /// The get source state.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="sourceId">
        /// The source id.
        /// </param>
        /// <returns>
        /// The <see cref="WSTransactSourceState"/>.
        /// </returns>
        [FaultContract(typeof(WSTransactFault))]
        [OperationContract]
        WSTransactSourceState GetSourceState(string token, Guid sourceId);

        /// <summary>
        /// The suspend source.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="sourceId">
        /// The source id.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        bool SuspendSource(string token, Guid sourceId);

        /// <summary>
        /// The resume source.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="sourceId">
        /// The source id.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        bool ResumeSource(string token, Guid sourceId);

        /// <summary>
        /// The create source.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="providerId">
        /// The provider id.
        /// </param>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <param name="configurationId">
        /// The configuration id.
        /// </param>
        /// <param name="daysToKeepTransactions">
        /// The days to keep transactions.
        /// </param>
        /// <param name="eventConfigurationId">
        /// The event configuration id.
        /// </param>
        /// <param name="properties">
        /// The properties.
        /// </param>
        /// <returns>
        /// The <see cref="Guid"/>.
        /// </returns>
        [FaultContract(typeof(WSTransactFault))]
        [OperationContract]
        Guid CreateSource(string token, Guid providerId, string name, Guid configurationId, int daysToKeepTransactions, Guid eventConfigurationId, List<WSTransactProperty> properties);

        /// <summary>
        /// The create source 2.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="providerId">
        /// The provider id.
        /// </param>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <param name="configurationId">
        /// The configuration id.
        /// </param>
        /// <param name="daysToKeepTransactions">
        /// The days to keep transactions.
        /// </param>
        /// <param name="eventGroupIds">
        /// The event Group ids.
        /// </param>
        /// <param name="properties">
        /// The properties.
        /// </param>
        /// <returns>
        /// <see cref="Guid"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        Guid CreateSource2(string token, Guid providerId, string name, Guid configurationId, int daysToKeepTransactions, List<Guid> eventGroupIds, List<WSTransactProperty> properties);

        /// <summary>
        /// The update source.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="sourceId">
        /// The source id.
        /// </param>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <param name="configurationId">
        /// The configuration id.
        /// </param>
        /// <param name="daysToKeepTransactions">
        /// The days to keep transactions.
        /// </param>
        /// <param name="eventConfigurationId">
        /// The event configuration id.
        /// </param>
        /// <param name="properties">
        /// The properties.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        bool UpdateSource(string token, Guid sourceId, string name, Guid configurationId, int daysToKeepTransactions, Guid eventConfigurationId, List<WSTransactProperty> properties);

        /// <summary>
        /// The update source.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="sourceId">
        /// The source id.
        /// </param>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <param name="configurationId">
        /// The configuration id.
        /// </param>
        /// <param name="daysToKeepTransactions">
        /// The days to keep transactions.
        /// </param>
        /// <param name="eventGroupIds">
        /// The event Group ids.
        /// </param>
        /// <param name="properties">
        /// The properties.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        bool UpdateSource2(string token, Guid sourceId, string name, Guid configurationId, int daysToKeepTransactions, List<Guid> eventGroupIds, List<WSTransactProperty> properties);

        /// <summary>
        /// The delete source.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="sourceId">
        /// The source id.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        bool DeleteSource(string token, Guid sourceId);

        /// <summary>
        /// The get properties for source.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="sourceId">
        /// The source id.
        /// </param>
        /// <returns>
        /// The <see cref="WSTransactProperty"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        List<WSTransactProperty> GetPropertiesForSource(string token, Guid sourceId);

        /// <summary>
        /// The set properties for source.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="sourceId">
        /// The source id.
        /// </param>
        /// <param name="properties">
        /// The properties.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        bool SetPropertiesForSource(string token, Guid sourceId, List<WSTransactProperty> properties);

        /// <summary>
        /// The create configuration.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="providerId">
        /// The provider id.
        /// </param>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <param name="properties">
        /// The properties.
        /// </param>
        /// <returns>
        /// The <see cref="Guid"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        Guid CreateConfiguration(string token, Guid providerId, string name, List<WSTransactProperty> properties);

        /// <summary>
        /// The update configuration.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="configurationId">
        /// The configuration id.
        /// </param>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <param name="properties">
        /// The properties.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        bool UpdateConfiguration(string token, Guid configurationId, string name, List<WSTransactProperty> properties);

        /// <summary>
        /// The delete configuration.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="configurationId">
        /// The configuration id.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        bool DeleteConfiguration(string token, Guid configurationId);

        /// <summary>
        /// The get configuration.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="sourceId">
        /// The source id.
        /// </param>
        /// <returns>
        /// The <see cref="WSTransactConfiguration"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        WSTransactConfiguration GetConfiguration(string token, Guid sourceId);

        /// <summary>
        /// The get properties for configuration.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="providerId">
        /// The provider id.
        /// </param>
        /// <param name="configurationId">
        /// The configuration id.
        /// </param>
        /// <returns>
        /// The <see cref="WSTransactProperty"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        List<WSTransactProperty> GetPropertiesForConfiguration(string token, Guid providerId, Guid configurationId);

        /// <summary>
        /// The set properties for configuration.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="configurationId">
        /// The configuration id.
        /// </param>
        /// <param name="properties">
        /// The properties.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        bool SetPropertiesForConfiguration(string token, Guid configurationId, List<WSTransactProperty> properties);

        /// <summary>
        /// The get sources for a configuration.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="configurationId">
        /// The configuration id.
        /// </param>
        /// <returns>
        /// The list of sources.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        List<WSTransactSource> GetSourcesForConfiguration(string token, Guid configurationId);

        /// <summary>
        /// The get providers.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <returns>
        /// The list of providers.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        List<WSTransactProvider> GetProviders(string token);

        /// <summary>
        /// The get provider.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="providerId">
        /// The provider Id.
        /// </param>
        /// <returns>
        /// The <see cref="WSTransactProvider"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        WSTransactProvider GetProvider(string token, Guid providerId);

        /// <summary>
        /// The get provider for source.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="sourceId">
        /// The source Id
        /// </param>
        /// <returns>
        /// The <see cref="WSTransactProvider"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        WSTransactProvider GetProviderForSource(string token, Guid sourceId);

        /// <summary>
        /// The get sources for provider.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="providerId">
        /// The provider id.
        /// </param>
        /// <returns>
        /// The list of sources.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        List<WSTransactSource> GetSourcesForProvider(string token, Guid providerId);

        /// <summary>
        /// The get configurations for provider.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="providerId">
        /// The provider id.
        /// </param>
        /// <returns>
        /// The list of configurations.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        List<WSTransactConfiguration> GetConfigurationsForProvider(string token, Guid providerId);

        /// <summary>
        /// The start capture.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="providerId">
        /// The provider id.
        /// </param>
        /// <param name="sourceId">
        /// The source id.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        bool StartCapture(string token, Guid providerId, Guid sourceId);

        /// <summary>
        /// The stop capture.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="providerId">
        /// The provider id.
        /// </param>
        /// <returns>
        /// The <see cref="byte"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        byte[] StopCapture(string token, Guid providerId);

        /// <summary>
        /// The get capture count.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="providerId">
        /// The provider id.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        int GetCaptureCount(string token, Guid providerId);

        /// <summary>
        /// The get name value collection for the source.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="providerId">
        /// The provider id.
        /// </param>
        /// <param name="sourceId">
        /// The source id.
        /// </param>
        /// <returns>
        /// The list of <see cref="WSTransactProperty"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        List<WSTransactProperty> GetNameValueCollectionForSource(string token, Guid providerId, Guid sourceId);

        /// <summary>
        /// The get list of eventIDs and EventObjects.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <returns>
        /// The list of <see cref="WSTransactEvent"/>
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        List<WSTransactEvent> GetEvents(string token);

        /// <summary>
        /// The get details for eventID
        /// </summary>
        /// <param name="token">The token</param>
        /// <param name="id">The ID to use</param>
        /// <returns>the EventObject</returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        WSTransactEvent GetEvent(string token, Guid id);

        /// <summary>
        /// Creates a event with the defined object and puts the configuration back into the object
        /// </summary>
        /// <param name="token">The token</param>
        /// <param name="eventObj">The event object</param>
        /// <returns>The new Guid or Empty on error</returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        Guid CreateEvent(string token, WSTransactEvent eventObj);

        /// <summary>
        /// Updates the event connected to the event object
        /// </summary>
        /// <param name="token">The token</param>
        /// <param name="eventObj">The event object</param>
        /// <returns>true on success, false on error</returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        bool UpdateEvent(string token, WSTransactEvent eventObj);

        /// <summary>
        /// Deletes the event connected to eventID
        /// </summary>
        /// <param name="token">The token</param>
        /// <param name="id">The eventID</param>
        /// <returns>true on success, false on error</returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        bool DeleteEvent(string token, Guid id);

        /// <summary>
        /// Gets a list of current event groups configured
        /// </summary>
        /// <param name="token">The token</param>
        /// <returns>List of groups found</returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        List<WSTransactEventGroup> GetEventGroups(string token);        

        /// <summary>
        /// Gets a single group
        /// </summary>
        /// <param name="token">The token</param>
        /// <param name="id">The ID</param>
        /// <returns>The group</returns>
        [FaultContract(typeof(WSTransactFault))]
        [OperationContract]
        WSTransactEventGroup GetEventGroup(string token, Guid id);
        
        /// <summary>
        /// Creates a new group
        /// </summary>
        /// <param name="token">The token</param>
        /// <param name="eventGroupObj">The group object</param>
        /// <param name="events">Optional list of existing events to be included</param>
        /// <returns>The Guid of the group or Guid.Empty if error</returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        Guid CreateEventGroup(string token, WSTransactEventGroup eventGroupObj, IList<WSTransactEvent> events);
        
        /// <summary>
        /// Saves changes made to the existing event group
        /// </summary>
        /// <param name="token">The token</param>
        /// <param name="eventGroupObj">The group object</param>
        /// <param name="events">Optional list of existing events to be included</param>
        /// <returns>True if success, false if error</returns>
        [FaultContract(typeof(WSTransactFault))]
        [OperationContract]
        bool UpdateEventGroup(string token, WSTransactEventGroup eventGroupObj, IList<WSTransactEvent> events);        

        /// <summary>
        /// Deletes an event group
        /// </summary>
        /// <param name="token">The token</param>
        /// <param name="id">The ID of the group</param>
        /// <returns>True if success, false if error</returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        bool DeleteEventGroup(string token, Guid id);

        /// <summary>
        /// Gets a list of current events in the specified group
        /// </summary>
        /// <param name="token">The token</param>
        /// <param name="groupID">The group id</param>
        /// <returns>List of events found</returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        List<WSTransactEvent> GetEventsForGroup(string token, Guid groupID);

        /// <summary>
        /// Gets a list of the event groups the event is part of
        /// </summary>
        /// <param name="token">The token</param>
        /// <param name="eventID">The id of the event</param>
        /// <returns>List of groups</returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        List<WSTransactEventGroup> GetGroupsForEvent(string token, Guid eventID);


        /// <summary>
        /// Gets the list of virtual sources connected to a specific group ID
        /// </summary>
        /// <param name="token">The token</param>
        /// <param name="groupID">The ID of the group</param>
        /// <returns>The list of sources</returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        List<WSTransactSource> GetSourcesForGroup(string token, Guid groupID);

        /// <summary>
        /// Gets list of the event groups the given source is configured to use.
        /// </summary>
        /// <param name="token">The token</param>
        /// <param name="sourceId">The source id to lookup</param>
        /// <returns>List of event group IDs found, might be empty list</returns>
        [FaultContract(typeof(WSTransactFault))]
        [OperationContract]
        List<Guid> GetEventGroupIdsForSource(string token, Guid sourceId);

        /// <summary>
        /// Sends an arbitrary event to a listening port
        /// </summary>
        /// <param name="token">The token</param>
        /// <param name="eventId">The Event ID</param>
        /// <param name="host">The host to use</param>
        /// <param name="port">The port to use</param>
        /// <param name="commType">TCP or UDP</param>
        /// <returns>true if success, false if not</returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        bool SendGenericEvent(string token, Guid eventId, string host, int port, CommTypes commType);
    }
}
