using System;
using VideoOS.Transact.Data;

namespace VideoOS.Transact
{
    /// <summary>
    /// Interface to a Transact provider
    /// Provider can have many sources
    /// Provider know how to create source instances so that the source properties can be configured.
    /// </summary>
    public interface ITransactProvider
    {
        /// <summary>
        /// Provider unique Id. From constant in code. Do NOT change this Id afterwards, this change will remove all transaction related to sources under this provider.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// The Provider class full name
        /// </summary>
        string ClassFullName { get; }
        
        /// <summary>
        /// Get the Friendly name of the source
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Discription of the source type
        /// </summary>
        string Description { get; }

        /// <summary>
        /// TransactServer object
        /// </summary>
        ITransactServer Server { get; }
        
        /// <summary>
        /// List of avialble source configurations
        /// </summary>
        ITransactSourceConfigurations Configurations { get; }
        
        ///<summary>
        ///Transact DB Handler
        ///</summary>
        TransactDbHandler DbHandler { get; }

        /// <summary>
        /// Register provider in database
        /// </summary>
        /// <returns></returns>
        bool Register();

        /// <summary>
        /// Check if it is neccesary to update registration status
        /// </summary>
        /// <returns></returns>
        TransactProviderRegistrationStatus CheckRegistrationStatus();

        /// <summary>
        /// Create a new instance of a source
        /// </summary>
        /// <param name="sourceId"></param>
        /// <returns></returns>
        ITransactSource CreateSourceInstance(Guid sourceId);

        /// <summary>
        /// Start a provider instance
        /// </summary>
        /// <returns></returns>
        bool Start();

        /// <summary>
        /// Stop a provider instance
        /// </summary>
        void Stop();

        /// <summary>
        /// Check if the source is suspended or running
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        bool IsEnabledSource(ITransactSource source);
    }

    /// <summary>
    /// Provider registration status
    /// </summary>
    public enum TransactProviderRegistrationStatus
    {
        /// <summary>
        /// Datatabase error
        /// </summary>
        DBError = -1,

        /// <summary>
        /// Not registered
        /// </summary>
        NotRegistered = 0,

        /// <summary>
        /// Registered and up to date
        /// </summary>
        UpToDate = 1,

        /// <summary>
        /// Need update
        /// </summary>
        NeedUpdate = 2
    }
}
