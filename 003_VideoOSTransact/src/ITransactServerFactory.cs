namespace VideoOS.Transact
{
    /// <summary>
    /// Interface to facortory for creating
    /// </summary>
    public interface ITransactServerFactory
    {
        /// <summary>
        /// Create a TransactServer object
        /// </summary>
        /// <returns></returns>
        ITransactServer CreateServerInstance();
    }
}
