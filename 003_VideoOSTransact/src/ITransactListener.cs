namespace VideoOS.Transact
{
    /// <summary>
    /// Interface that transact uses to communicate the data in and out of the server
    /// </summary>
    public interface ITransactListener
    {
        /// <summary>
        /// Get the provider that started the listener
        /// </summary>
        ITransactProvider Provider { get;}

        /// <summary>
        /// Get the registered sources under the listener
        /// </summary>
        ITransactSources Sources { get; }

        /// <summary>
        /// Start providerListner
        /// </summary>
        /// <returns></returns>
        bool Start();

        /// <summary>
        /// Stop providerListner
        /// </summary>
        /// <returns></returns>
        bool Stop();

        /// <summary>
        /// Add a new source to providerListner
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        bool AddSource(ITransactSource source);

        /// <summary>
        /// Remove a TransactSource from providerListner
        /// </summary>
        /// <param name="source"></param>
        void RemoveSource(ITransactSource source);

    }
}
