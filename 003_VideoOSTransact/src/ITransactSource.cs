using System;
using System.Collections.Generic;

namespace VideoOS.Transact
{
    /// <summary>
    /// Interface to a Transact Server Provider source.
    /// Holds all configuration properties for a transaction data source.
    /// </summary>
    public interface ITransactSource
    {
        /// <summary>
        /// Unique id of this source
        /// </summary>
        Guid Id { get; set; }

        /// <summary>
        /// Serialized int - used for speedy matching against INT field in database
        /// </summary>
        int ComId { get; set; }

        /// <summary>
        /// Friendly name of this source
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Unique (constant) Id of provider
        /// </summary>
        ITransactProvider Provider { get; }

        /// <summary>
        /// Properties (configuration parameters) for this source
        /// </summary>
        IProperties Properties { get; }

        /// <summary>
        /// Configuration for this source
        /// </summary>
        ITransactSourceConfiguration Configuration { get; }

        /// <summary>
        /// Days to keep transactions (Higher priority than number of days for master and provider)
        /// </summary>
        int DaysToKeepTransactions {get;}

        /// <summary>
        /// The LineId of the transaction that was last written. 
        /// </summary>
        int LastTransactionLineId {get; set;}

        /// <summary>
        /// The LineId of the transaction that was last written. 
        /// </summary>
        int LatestTransactionLineId { get; set; }

        /// <summary>
        /// The TimeStamp of the transaction that was last written.
        /// </summary>
        DateTime LastTransactionLineTime { get; set; }

        /// <summary>
        /// The LineId of the transaction that was first written. 
        /// </summary>
        int FirstTransactionLineId { get; set; }

        /// <summary>
        /// The LineId of the transaction that was first written. 
        /// </summary>
        int EarliestTransactionLineId { get; set; }

        /// <summary>
        /// The TimeStamp of the transaction that was first written.
        /// </summary>
        DateTime FirstTransactionLineTime { get; set; }
        
        /// <summary>
        /// A list of configurations for eventroups that define if one or more events should trigger some destinations to be contacted.
        /// </summary>
        List<ITransactEventConfiguration> EventConfigurations { get; }

        /// <summary>
        /// Return a suitable xml string that returns how we keep the state information about this transact source.
        /// </summary>
        /// <returns></returns>
        string ToXml();
    }
}
