using System;
using System.Text.RegularExpressions;

namespace VideoOS.Transact
{
    /// <summary>
    /// Defines a type of search that can be done using eventString
    /// </summary>
    public enum SearchTypes
    {
        /// <summary>
        /// Simple contains search
        /// </summary>
        Simple,
        /// <summary>
        /// Exact match, no wildcards
        /// </summary>
        Exact,
        /// <summary>
        /// Only Wildcards
        /// </summary>
        Wildcards,
        /// <summary>
        /// Regular expressions
        /// </summary>
        Regex
    }

    /// <summary>
    /// Event that the Transact Server should respond to.
    /// </summary>
    public interface ITransactEvent
    {
        /// <summary>
        /// Unique id of this event
        /// </summary>
        Guid Id { get; set; }

        /// <summary>
        /// Unique Name of this event.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// String to be matched according to the search type
        /// </summary>
        string SearchString { get; set; }

        /// <summary>
        /// Type of search to apply when comparing eventString with searchString
        /// </summary>
        SearchTypes SearchType { get; set; }

        /// <summary>
        /// Specific event in incoming transaction stream, that this event should respond to
        /// </summary>
        string EventString { get; set; }

        /// <summary>
        /// Ignore or use case in search based on this value.
        /// </summary>
        bool CaseSensitive { get; set; }

        /// <summary>
        /// new incoming eventString must match ...
        /// </summary>
        /// <param name="eventString"></param> new incoming eventString 
        /// <returns></returns> True if the incoming eventString match this eventString using predefined searchstring and search type
        bool ShouldSendEvent(string eventString);

        /// <summary>
        /// Return the regular expression that is is created in this event.
        /// </summary>
        /// <returns></returns>
        Regex GetRegularExpression();
    }
}
