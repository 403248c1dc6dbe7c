using System;
using System.Data;
using System.Collections.Generic;
using VideoOS.Transact.Reader;
using VideoOS.Transact.Webservice;

namespace VideoOS.Transact
{
    /// <summary>
    /// Interface to fully control the TransactServer from within the Transact Server
    /// </summary>
    public interface IInternalTransactServer : ITransactServer
    {
        /// <summary>
        /// Insert new transaction source
        /// </summary>
        /// <param name="providerId"></param>
        /// <param name="name"></param>
        /// <param name="configurationId"></param>
        /// <param name="daysToKeepTransactions"></param>
        /// <param name="eventConfigurationId"></param>
        /// <returns>source id</returns>
        Guid InsertSourceHead(Guid providerId, string name, Guid configurationId, int daysToKeepTransactions, Guid eventConfigurationId);

        /// <summary>
        /// Update SourceHead
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="name"></param>
        /// <param name="daysToKeepTransactions"></param>
        /// <param name="configurationId"></param>
        /// <param name="eventConfigurationId"></param>
        /// <returns></returns>
        bool UpdateSourceHead(Guid sourceId, string name, Guid configurationId, int daysToKeepTransactions, Guid eventConfigurationId);

        /// <summary>
        /// Update SourceStartup
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="startOnStartup"></param>
        /// <returns></returns>
        bool UpdateSourceStartup(Guid sourceId, bool startOnStartup);

        /// <summary>
        /// Insert a new source
        /// </summary>
        /// <param name="providerId"></param>
        /// <param name="name"></param>
        /// <param name="configurationId"></param>
        /// <param name="daysToKeepTransactions"></param>
        /// <param name="properties"></param>
        /// <param name="eventGroupIds">List with references to all EventGroups that this source has</param>
        /// <returns>guid for the new source</returns>
        Guid InsertSource(Guid providerId, string name, Guid configurationId, int daysToKeepTransactions, List<Guid> eventGroupIds, IProperties properties);

        /// <summary>
        /// Delete source
        /// </summary>
        /// <param name="sourceId"></param>
        /// <returns></returns>
        bool DeleteSource(Guid sourceId);

        /// <summary>
        /// Update a source
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="name"></param>
        /// <param name="configurationId"></param>
        /// <param name="daysToKeepTransactions"></param>
        /// <param name="properties"></param>
        /// <param name="eventGroupIds">List with references to all EventGroups that this source has</param>
        /// <returns></returns>
        bool UpdateSource(Guid sourceId, string name, Guid configurationId, int daysToKeepTransactions, List<Guid> eventGroupIds, IProperties properties);

        /// <summary>
        /// Fetch a list of all sources from Transact database
        /// </summary>
        /// <returns></returns>
        DataTable FetchSourcesTable();

        /// <summary>
        /// Fetch a source row for a specific SourceId
        /// </summary>
        /// <param name="sourceId">SourceId</param>
        /// <returns>DataRecord</returns>
        DataRow FetchSource(Guid sourceId);

        /// <summary>
        /// Number of days to keep transactions in databuase. 
        /// Overules the setting for individual sources.
        /// Set -1 to use settings for individual sources, 0 to delete everything at midnight.
        /// </summary>
        int DaysToKeepTransactions { get; set; }

        /// <summary>
        /// Fetch Transact system properties from Transact database
        /// </summary>
        /// <returns></returns>
        IProperties FetchSystemProperties();

        /// <summary>
        /// Insert a single system property
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        /// <returns></returns>
        bool InsertSystemProperty(string propertyName, string propertyValue);

        /// <summary>
        /// Insert a set of transact server properties
        /// </summary>
        /// <param name="properties"></param>
        /// <returns></returns>
        bool InsertSystemProperties(IProperties properties);

        /// <summary>
        /// Delete all transact server properties
        /// </summary>
        /// <returns></returns>
        bool DeleteSystemProperties();

        /// <summary>
        /// Update Transact system properties in Transact database
        /// </summary>
        /// <param name="properties"></param>
        /// <returns></returns>
        bool UpdateSystemProperties(IProperties properties);

        /// <summary>
        /// Fetch all source configurations for a provider
        /// </summary>
        /// <param name="providerId"></param>
        /// <returns></returns>
        ITransactSourceConfigurations FetchConfigurations(Guid providerId);

        /// <summary>
        /// Fetch all source configurations for a provider
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        ITransactSourceConfigurations FetchConfigurations(ITransactProvider provider);

        /// <summary>
        /// Fetch source properties for a source
        /// </summary>
        /// <param name="sourceId"></param>
        /// <returns></returns>
        IProperties FetchSourceProperties(Guid sourceId);

        /// <summary>
        /// Fetch source properties for a source
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        IProperties FetchSourceProperties(ITransactSource source);

        /// <summary>
        /// Insert a single source property
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        /// <returns></returns>
        bool InsertSourceProperty(Guid sourceId, string propertyName, string propertyValue);

        /// <summary>
        /// Insert a set of source properties
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="properties"></param>
        /// <returns></returns>
        bool InsertSourceProperties(Guid sourceId, IProperties properties);

        /// <summary>
        /// Delete all source properties
        /// </summary>
        /// <param name="sourceId"></param>
        /// <returns></returns>
        bool DeleteSourceProperties(Guid sourceId);

        /// <summary>
        /// Update source properties in Transact database
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="properties"></param>
        /// <returns></returns>
        bool UpdateSourceProperties(Guid sourceId, IProperties properties);

        /// <summary>
        /// Insert a single config property
        /// </summary>
        /// <param name="configurationId"></param>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        /// <returns></returns>
        bool InsertConfigDetail(Guid configurationId, string propertyName, string propertyValue);

        /// <summary>
        /// Insert a set of config properties
        /// </summary>
        /// <param name="configurationId"></param>
        /// <param name="properties"></param>
        /// <returns></returns>
        bool InsertConfigDetails(Guid configurationId, IProperties properties);

        /// <summary>
        /// Delete all configurations
        /// </summary>
        /// <param name="configurationId"></param>
        /// <returns></returns>
        bool DeleteConfigDetails(Guid configurationId);

        /// <summary>
        /// Insert a configuration
        /// </summary>
        /// <param name="providerId"></param>
        /// <param name="name"></param>
        /// <param name="properties"></param>
        /// <returns></returns>
        Guid InsertConfiguration(Guid providerId, string name, IProperties properties);

        /// <summary>
        /// Insert a configuration as a private copy that does not show up in the list fo standard configurations.
        /// </summary>
        /// <param name="providerId"></param>
        /// <param name="name"></param>
        /// <param name="properties"></param>
        /// <returns></returns>
        Guid InsertConfigurationPrivate(Guid providerId, string name, IProperties properties);


        /// <summary>
        /// Delete a configuration
        /// </summary>
        /// <param name="configurationId"></param>
        /// <returns></returns>
        bool deleteConfiguration(Guid configurationId);

        /// <summary>
        /// Update configurations in Transact database
        /// </summary>
        /// <param name="configurationId"></param>
        /// <param name="name"></param>
        /// <param name="properties"></param>
        /// <returns></returns>
        bool UpdateConfiguration(Guid configurationId, string name, IProperties properties);

        /// <summary>
        /// Copy a configuration. 
        /// Copy all the settings and create a new configuration with a new name. This name is used to see if there already exists a configuration with this name.
        /// </summary>
        /// <param name="configurationId"></param>
        /// <param name="newName"></param>
        Guid CopyConfiguration(Guid configurationId, string newName);

        /// <summary>
        /// Fetch cached transaction lines from Transact database
        /// </summary>
        /// <param name="sourceId"></param>
        /// <param name="maxLines"></param>
        /// <returns></returns>
        ITransactReaderLines GetCachedTransactionLines(Guid sourceId, int maxLines);

        /// <summary>
        /// retrieve the list of all master servers
        /// </summary>
        List<WSTransactConnectionData> GetMasters();

        /// <summary>
        /// insert a new master server
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        bool InsertMaster(WSTransactConnectionData data);

        /// <summary>
        /// delete a master server
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        bool DeleteMaster(WSTransactConnectionData data);

        /// <summary>
        /// Fetch a DataSet according to query for use in Linq related functionality.
        /// </summary>
        /// <param name="query"></param>
        /// <param name="maxLines"></param>
        /// <returns></returns>
        DataSet GetDataSet(string query, int maxLines);


        /// <summary>
        /// An event configuration is a forwarding target: host, port and CommType say where to
        /// send, and events lists what to match. The match definition is an expression over group
        /// ids; when null or white space any matching event triggers the send, and an invalid
        /// expression never triggers it. The event string is space delimited and is what gets sent
        /// when the definition holds.
        /// </summary>
        Guid InsertEventConfiguration(string name, string host, int port, CommTypes commType, ITransactEvents events, string eventGroupCombinationMatchDefinition, string eventGroupCombinationMatchEventString);
        /// <summary>
        /// Takes the same arguments as InsertEventConfiguration, keyed by the id that insert
        /// returned, and reports success as a bool instead of returning a new Guid.
        /// </summary>
        bool UpdateEventConfiguration(Guid id, string name, string host, int port, CommTypes commType, ITransactEvents events, string eventGroupCombinationMatchDefinition, string eventGroupCombinationMatchEventString);
        /// <summary>
        /// Sources and other configurations can refer to this id, so SourcesUsingEventConfiguration
        /// shows what would be left pointing at a removed configuration.
        /// </summary>
        bool DeleteEventConfiguration(Guid id);
        /// <summary>
        /// Sends the event string of a single event straight to host and port with no group
        /// matching, which lets a target be tested without a live transaction.
        /// </summary>
        bool SendGenericEvent(Guid eventId, string host, int port, CommTypes commType);
        /// <summary>
        /// SearchString is matched against incoming event strings by searchType: Simple is a
        /// contains test, Exact allows no wildcards, Wildcards allows only wildcards, and Regex is
        /// a regular expression. caseSensitive switches case handling for every one of these types.
        /// </summary>
        Guid InsertEvent(string name, string searchString, SearchTypes searchType, string eventString, bool caseSensitive);
        /// <summary>
        /// Changing searchType changes how the same searchString is read; for example "A*" is
        /// literal under Exact but a pattern under Wildcards.
        /// </summary>
        bool UpdateEvent(Guid id, string name, string searchString, SearchTypes searchType, string eventString, bool caseSensitive);
        /// <summary>
        /// Event configurations can hold this event, so ConigurationsUsingEvent lists the ones that
        /// would lose a member.
        /// </summary>
        bool DeleteEvent(Guid id);

        /// <summary>
        /// The name is spelled this way in the contract and callers bind to it as written, so
        /// renaming it breaks every implementation and caller.
        /// </summary>
        ITransactEventConfigurations ConigurationsUsingEvent(Guid eventId);
        /// <summary>
        /// Returns the sources whose EventConfigurations contain this configuration id.
        /// </summary>
        ITransactSources SourcesUsingEventConfiguration(Guid configurationId);


    }
}
