using System;
using System.Collections;

namespace VideoOS.Transact
{
    /// <summary>
    /// Summary description for Interface ITransactProviders.
    /// </summary>
    public interface ITransactProviders : IList, ICollection, IEnumerable
    {
        /// <summary>
        /// Get a specific provider based on index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        ITransactProvider this[int index]
        {
            // Index by position in the list. The string and Guid indexers below look up by Name
            // and by Id; Id is a fixed constant of the provider, while Name is only its friendly
            // name.
            get;
        }

        /// <summary>
        /// Get a specific provider based on name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        ITransactProvider this[string name]
        {
            // Looks up by the provider Name.
            get;
        }

        /// <summary>
        /// Get a specific provider based on guid
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        ITransactProvider this[Guid id]
        {
            // Looks up by provider Id, the key that stored sources are attached to, so this is the
            // stable lookup.
            get;
        }

        /// <summary>
        /// Determine if a TransactProvider is contained in this collection
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        bool Contains(ITransactProvider provider);

        /// <summary>
        /// Can be used to return a specific source based on reference
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        int IndexOf(ITransactProvider provider);

        /// <summary>
        /// Can be used to return a specific source based on Name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        int IndexOf(string name);

        /// <summary>
        /// Can be used to return a specific source based on guid
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        int IndexOf(Guid id);
    }
}
