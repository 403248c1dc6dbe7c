using System.Collections.Generic;

namespace VideoOS.Transact
{
    /// <summary>
    /// Interface to access source internals.
    /// Mainly needed while fetching a source from database.
    /// </summary>
    public interface IInternalTransactSource
    {
        /// <summary>
        /// Set name for the source
        /// </summary>
        /// <param name="name"></param>
        void SetName(string name);

        /// <summary>
        /// Set Provider for the source
        /// </summary>
        /// <param name="provider"></param>
        void SetProvider(ITransactProvider provider);

        /// <summary>
        /// Set Properties for the source
        /// </summary>
        /// <param name="properties"></param>
        void SetProperties(IProperties properties);

        /// <summary>
        /// Set Configuration for the source
        /// </summary>
        /// <param name="configuration"></param>
        void SetConfiguration(ITransactSourceConfiguration configuration);

        /// <summary>
        /// Set how many days to keep all transactions
        /// </summary>
        /// <param name="days"></param>
        void SetDaysToKeepTransactions(int days);

        /// <summary>
        /// Set EventConfigurations for the source
        /// </summary>
        /// <param name="configuration"></param>
        void SetEventConfigurations(List<ITransactEventConfiguration> configuration);
    }
}
