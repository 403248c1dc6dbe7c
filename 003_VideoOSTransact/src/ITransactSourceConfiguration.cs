using System;

namespace VideoOS.Transact
{
    /// <summary>
    /// Interface for source configuration
    /// </summary>
    public interface ITransactSourceConfiguration
    {
        /// <summary>
        /// Configuration unique Id. From constant.
        /// Configuration should be registered with this unique Id in provider class
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Get or set Name
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Collection of default properties for the configuration
        /// </summary>
        IProperties Properties { get; }

        /// <summary>
        /// Redeclared here so that every configuration shows a readable text, such as its Name, in
        /// lists.
        /// </summary>
        string ToString();
    }
}
