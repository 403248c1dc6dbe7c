using System;

namespace VideoOS.Transact
{
    /// <summary>
    /// Base of the listeners: a listener takes the input of its sources for a provider.
    /// A source added while the server runs is started at once; a source removed is stopped.
    /// </summary>
    public abstract class TransactListenerBase : MarshalByRefObject, ITransactListener
    {
        private ITransactProvider _provider;
        private TransactSources _sources = new TransactSources();

        /// <summary>
        /// Create a listener
        /// </summary>
        /// <param name="provider">The provider that owns the listener</param>
        protected TransactListenerBase(ITransactProvider provider)
        {
            _provider = provider;
        }

        /// <summary>The provider that owns the listener</summary>
        public ITransactProvider Provider { get { return _provider; } }

        /// <summary>The sources of the listener</summary>
        public ITransactSources Sources { get { return _sources; } }

        /// <summary>Start listening</summary>
        public abstract bool Start();

        /// <summary>Stop listening</summary>
        public abstract bool Stop();

        /// <summary>
        /// Add a source; while the server runs the listener is started for it. A source the listener
        /// already holds (providers add it when they create its listener) is added already.
        /// </summary>
        public virtual bool AddSource(ITransactSource source)
        {
            if (source == null)
                return false;
            if (_sources.Contains(source))
                return true;
            _sources.Add(source);
            if (_provider != null && _provider.Server != null && _provider.Server.Running)
                return Start();
            return true;
        }

        /// <summary>
        /// Remove a source; the listener stops.
        /// </summary>
        public virtual void RemoveSource(ITransactSource source)
        {
            if (source == null || !_sources.Contains(source))
                return;
            Stop();
            _sources.Remove(source);
        }

        /// <summary>
        /// Called when an event definition changed
        /// </summary>
        /// <param name="eventId">Id of the event</param>
        public virtual void OnEventUpdated(Guid eventId)
        {
        }
    }
}
