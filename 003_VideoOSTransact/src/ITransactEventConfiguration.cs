using System;
using System.Collections.Generic;

namespace VideoOS.Transact
{
    /// <summary>
    /// A computer or other device that should be contacted when one or more events in a group is detected from some transact source.
    /// </summary>
    public interface ITransactEventConfiguration
    {
        /// <summary>
        /// Unique id of this configuration
        /// </summary>
        Guid Id { get; set; }

        /// <summary>
        /// Unique Name of this configuration.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Host name or ip address the event should be sent to
        /// </summary>
        string Host { get; set; }

        /// <summary>
        /// Tcp/Udp port the event should be sent to
        /// </summary>
        int Port { get; set; }

        /// <summary>
        /// Communication type that is used to contact this destination.
        /// </summary>
        CommTypes CommType { get; set; }

        /// <summary>
        /// A collection of one or more events 
        /// </summary>
        ITransactEvents Events { get; set; }

        /// <summary>
        /// A string that defines the combination of groups, i.e. a mathematical expression that must be fulfilled before anything is sent to the destination.
        /// Uses a symbolic representation of ID's of groupings that should exist, with operators in between.
        /// E.g. (symbolgroupid1 AND symbolgroupid2) OR symbolgroupid3
        /// If empty, any event from this group triggers the action.
        /// Careful: use Guid.ToString() and remember dash ('-') and quotes ('"') around symbols
        /// If the string isn't a valid expression, the action will never be triggered.
        /// </summary>
        string EventGroupCombinationMatchDefinition { get; set; }

        /// <summary>
        /// A space delimited string that will be sent to the destination, when the events are matching the EventGroupCombinationMatchDefinition expression. 
        /// </summary>
        string EventGroupCombinationMatchEventString { get; set; }


        /// <summary>
        /// See if this event configuration is triggered by a combination of events groups, based on the EventGroupCombinationMatchDefinition.
        /// If EventGroupCombinationMatchDefinition is null or WhiteSpace, then the result will always be true.
        /// </summary>
        /// <param name="triggeredEventGroups">a collection of event groups that have been triggered by a incoming event.</param>
        /// <param name="allEventGroups">a collection of all event groups that should define the ids triggered by a incoming event.</param>
        /// <returns></returns>
        bool IsTriggeredByEventGroupCombination(List<ITransactEventConfiguration> triggeredEventGroups, List<ITransactEventConfiguration> allEventGroups);
    }
}
