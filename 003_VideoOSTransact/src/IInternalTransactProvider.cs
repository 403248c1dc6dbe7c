namespace VideoOS.Transact
{
    /// <summary>
    /// Interface for internal communication with the Transact Provider in the Server
    /// </summary>
    public interface IInternalTransactProvider
    {
        /// <summary>
        /// Add a new source with known Id to Transact
        /// </summary>
        /// <param name="sourceId"></param>
        /// <returns>TransactSource, use Properties to set source specific parameters</returns>
        ITransactSource AddSource(System.Guid sourceId);

        /// <summary>
        /// Add a new source to Transact
        /// Calls AddSource(ITransactSource source) in providerListner
        /// </summary>
        bool AddSource(ITransactSource source);

        /// <summary>
        /// Remove a known source from Transact
        /// Calls RemoveSource(ITransactSource source) in providerListner
        /// </summary>
        /// <param name="sourceId"></param>
        void RemoveSource(System.Guid sourceId);

        /// <summary>
        /// Remove a transact source from Transact
        /// Calls RemoveSource(ITransactSource source) in providerListner
        /// </summary>
        /// <param name="source"></param>
        void RemoveSource(ITransactSource source);

        /// <summary>
        /// Set configurations for all sources
        /// If overiding this method - remember to call base.SetConfigurations(configurations)
        /// </summary>
        /// <param name="configurations"></param>
        void SetConfigurations(ITransactSourceConfigurations configurations);

        /// <summary>
        /// Add a new configuration to Transact
        /// </summary>
        int AddConfiguration(ITransactSourceConfiguration configuration);

        /// <summary>
        /// Remove a configuration from Transact
        /// </summary>
        void RemoveConfiguration(ITransactSourceConfiguration configuration);

        /// <summary>
        /// Remove a configuration from Transact
        /// </summary>
        void RemoveConfiguration(System.Guid configurationId);

        /// <summary>
        /// Returns the interface for finding or adding sources to TransactSourceListener
        /// </summary>
        /// <returns></returns>
        ITransactListener FindSourceListener(ITransactSource source);

        /// <summary>
        /// Returns the interface for finding or adding sources to TransactSourceListener
        /// </summary>
        /// <returns></returns>
        ITransactListener FindSourceListener(System.Guid sourceId);
    }
}
