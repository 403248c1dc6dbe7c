/*
 * Connects one transaction source to a data receiver. Start runs Init, which builds the data
 * handler, asks the provider for a receiver, subscribes to the receiver's DataReceived event and
 * passes it the source's properties, and then Start starts the receiver. Each chunk of received
 * bytes goes to the data handler, and Stop unsubscribes and stops the receiver.
 */
using System;
using VideoOS.Transact;
using VideoOS.Transact.Data;
using VideoOS.Transact.StreamInput;

namespace VideoOS.Transact.Providers.TcpXml
{
	/// <summary>
	/// Summary description for Listener.
	/// </summary>
	public class TcpXmlListener : TransactListenerBase
	{
		private TcpXmlDataHandler _dataHandler;

		public ITransactSource Source
		{
			get
			{
				//only one source per listener
				ITransactSource retVal = null;
				// Only the first entry of Sources is used; when there are no sources this returns
				// null.
				if (this.Sources != null && this.Sources.Count > 0)
				{
					retVal = this.Sources[0];
				}

				return retVal;
			}
		}
	
		/// <summary>
		/// Listener Constructor.
		/// </summary>
		/// <param name="provider">The provider whom created the listener.</param>
		public TcpXmlListener(ITransactProvider provider)
			: base(provider)
		{
		}

		private IDataReceiver _receiver = null;

		protected virtual bool Init()
		{
			try
			{
				if (Provider == null)
				{
					return false;
				}

				_dataHandler = new TcpXmlDataHandler(this);
				if (_dataHandler == null)
				{
					return false;
				}

				_receiver = ((TcpXmlProvider)Provider).CreateReceiver();
                _receiver.DataReceived += new DataReceivedCallBack(HandleReceivedData);
				if (_receiver == null)
				{
					return false;
				}

				if (!_receiver.Init(this.Source.Properties))
				{
					return false;
				}
			}
			catch(Exception e) 
			{
				TransactLogger.LogException(e);
				return false;
			}

			return true;
		}

		public override bool Start()
		{
            if (!Init())
            {
                return false;
            }

            return _receiver.Start();
		}

		public override bool Stop()
		{
			if (_receiver != null)
			{
                // Removing a new delegate for the same method detaches the handler that Init
                // added, because delegate equality compares the target and the method.
                _receiver.DataReceived -= new DataReceivedCallBack(HandleReceivedData);
				_receiver.Stop();
			}
			return true;
		}

		private void HandleReceivedData(DataReceivedEventArgs args)
		{
			try
			{
                _dataHandler.HandleInput(args.Data);
			}
			catch (Exception e)
			{
				TransactLogger.LogException(e);
			}
		}


	}
}
