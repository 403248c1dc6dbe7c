using System.Collections;

namespace VideoOS.Transact.Reader
{
    /// <summary>
    /// Interface to Collection of ITransactReaderLine
    /// </summary>
    public interface ITransactReaderLines : IList
    {
        /// <summary>
        /// Accsess to a specific line
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        ITransactReaderLine this[int index] { get; set; }

        /// <summary>
        /// Array of TransactLines
        /// </summary>
        ITransactReaderLine[] LinesArray
        {
            // The same lines as the list itself, in the same order, typed as an array.
            get;
        }

        /// <summary>
        /// Return a suitable xml string that returns the state information about all lines in an object.
        /// </summary>
        /// <returns></returns>
        string ToXml();

        /// <summary>
        /// add a collection of lines
        /// </summary>
        /// <param name="c"></param>
        void AddRange(ICollection c);

        /// <summary>
        /// insert a collection of lines
        /// </summary>
        /// <param name="index"></param>
        /// <param name="c"></param>
        void InsertRange(int index, ICollection c);

        /// <summary>
        /// Remove a range of lines
        /// </summary>
        /// <param name="index"></param>
        /// <param name="count"></param>
        void RemoveRange(int index, int count);
    }
}
