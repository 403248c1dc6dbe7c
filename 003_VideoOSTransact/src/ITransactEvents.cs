using System;
using System.Collections.Generic;

namespace VideoOS.Transact
{
    /// <summary>
    /// A collection of events.
    /// </summary>
    public interface ITransactEvents : IList<ITransactEvent>
    {
        /// <summary>
        /// Find an event by its id.
        /// </summary>
        /// <param name="eventId"></param> id of event to look for
        /// <returns></returns> event with this id
        ITransactEvent Find(Guid eventId);

        /// <summary>
        /// True if this collection contains an event with this id.
        /// </summary>
        /// <param name="eventId"></param>
        /// <returns></returns>
        bool Contains(Guid eventId);
    }
}
