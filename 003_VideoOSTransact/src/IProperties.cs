using System;
using System.Collections;

namespace VideoOS.Transact
{
    /// <summary>
    /// Summary description for Interface IProperties.
    /// </summary>
    public interface IProperties : ICollection, IEnumerable
    {
        /// <summary>
        /// Get a property value based on name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        string this[string name]
        {
            // Looks up by key; the set side adds or replaces the value stored under that name.
            get;
            set;
        }

        /// <summary>
        /// Get a property value based on index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        string this[int index]
        {
            // Read only by position; AllKeys gives the name that belongs to each index.
            get;
        }

        /// <summary>
        /// Gets the hash code value
        /// </summary>
        /// <returns></returns>
        int GetHashCode();

        /// <summary>
        /// Compare an object
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        bool Equals(Object obj);

        /// <summary>
        /// Array of all keys
        /// </summary>
        string[] AllKeys { get; }

        /// <summary>
        /// Clear the Properties
        /// </summary>
        void Clear();

        /// <summary>
        /// All objects that implement this interface must support Clone.
        /// It should be used to return a copy and not reference to the object
        /// that this interface has.
        /// </summary>
        /// <returns></returns>
        IProperties Clone();
    }
}
