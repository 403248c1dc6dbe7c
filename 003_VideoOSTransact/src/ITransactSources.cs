using System;
using System.Collections;

namespace VideoOS.Transact
{
    /// <summary>
    /// Interface for a collection of transaction sources
    /// Used in DB-building
    /// </summary>
    public interface ITransactSources : IList, ICollection, IEnumerable
    {
        ///<summary>
        /// Get specific source
        ///</summary>
        ///<param name="index"></param>
        ITransactSource this[int index]
        {
            // Index by position. The string indexer looks up by Name; to look up by Id, use
            // GetById, which returns null when nothing matches.
            get;
        }

        /// <summary>
        /// Get a specific source based on Name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        ITransactSource this[string name]
        {
            // Looks up by the friendly Name, which can change on update, so store Id rather than
            // Name when a source must be found again later.
            get;
        }
        /// <summary>
        /// Determine if a TransactSource is contained in this collection
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        bool Contains(ITransactSource source);

        /// <summary>
        /// Can be used to return a specific source based on reference
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        int IndexOf(ITransactSource source);

        /// <summary>
        /// Can be used to return a specific source based on Name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        int IndexOf(string name);

        /// <summary>
        /// Can be used to return a specific source based on instance ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        int IndexOf(Guid id);

        /// <summary>
        /// Return specific source with instance Id or null if not found
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        ITransactSource GetById(Guid id);

        /// <summary>
        /// Return a suitable xml string that returns the state information about all transact source.
        /// </summary>
        /// <returns></returns>
        string ToXml();
    }
}
