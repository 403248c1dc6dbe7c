using System;
using System.Collections;

namespace VideoOS.Transact
{
    /// <summary>
    /// Interface for information about source configurations 
    /// to know what current confgurations are being implemented
    /// </summary>
    public interface ITransactSourceConfigurations : IList, ICollection, IEnumerable
    {
        /// <summary>
        /// Accsess a specific SourceConfiguration
        /// </summary>
        /// <param name="index"></param>
        ITransactSourceConfiguration this[int index]
        {
            // Index by position. Unlike ITransactProviders there is no Guid indexer here, so use
            // FindById or IndexOf(Guid) for a lookup by id.
            get;
        }

        /// <summary>
        /// Accsess a specific SourceConfiguration
        /// </summary>
        /// <param name="name"></param>
        ITransactSourceConfiguration this[string name]
        {
            // Looks up by Name. Names can be duplicated for private copies, so this may not pick
            // the configuration intended; lookup by id is exact.
            get;
        }
 
        /// <summary>
        /// Can be used to determine if a TransactSourceConfiguration is contained in this collection
        /// </summary>
        /// <param name="configuration"></param>
        /// <returns></returns>
        bool Contains(ITransactSourceConfiguration configuration);

        /// <summary>
        /// Can be used to return a specific sourceConfiguration based on reference
        /// </summary>
        /// <param name="configuration"></param>
        /// <returns></returns>
        int IndexOf(ITransactSourceConfiguration configuration);

        /// <summary>
        /// Can be used to return a specific sourceConfiguration based on Name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        int IndexOf(string name);

        /// <summary>
        /// Can be used to return a specific source based on id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        int IndexOf(Guid id);

        /// <summary>
        /// Find configuation bases on configId
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        ITransactSourceConfiguration FindById(Guid id);
    }
}
