using VideoOS.Transact.StreamInput;

namespace VideoOS.Transact.Providers.ClientTcp
{
	/// <summary>
	/// The TcpListener represents modified VideoOS.Transact.StreamInput.StreamInputListener
	/// </summary>
	public class ClientTcpListener: StreamInputListener
    {
        /// <summary/>
        public ClientTcpListener(ITransactProvider provider)
            : base(provider)
		{
		}
	}
}
