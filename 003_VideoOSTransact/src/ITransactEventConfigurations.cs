using System;
using System.Collections.Generic;

namespace VideoOS.Transact
{
    /// <summary>
    /// A collection of event configurations
    /// </summary>
    public interface ITransactEventConfigurations : IList<ITransactEventConfiguration>
    {
        /// <summary>
        /// The lookup is by the configuration Id, not by position in the list.
        /// </summary>
        ITransactEventConfiguration Find(Guid configurationIdId);
    }
}
