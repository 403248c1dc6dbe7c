using System;

namespace VideoOS.Transact
{
    /// <summary>
    /// The well-known Remoting object: hands the running server to remote readers.
    /// </summary>
    public class TransactServerFactory : MarshalByRefObject, ITransactServerFactory
    {
        /// <summary>
        /// The server of this process
        /// </summary>
        public ITransactServer CreateServerInstance()
        {
            return TransactServer.GetInstance();
        }

        /// <summary>
        /// The factory lives as long as the process
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
