using System;
using VideoOS.Transact;
using VideoOS.Transact.Data;
using VideoOS.Transact.Reader;

namespace VideoOS.Transact.Providers.TcpXml
{
	/// <summary>
	/// TcpXmlDBStore hanldes storing of Xml documents in the transact database.
	/// </summary>
	public class TcpXmlDBStore 
	{
		private TcpXmlListener _listener;
		private Guid _sourceId = Guid.Empty;
		private ITransactServer Server
		{
			get
			{
				return TransactServer.GetInstance();
			}
		}

		private Guid SourceId
		{
			get
			{
				if (_sourceId == Guid.Empty && _listener != null)
				{
					_sourceId = _listener.Source.Id;
				}
				return _sourceId;
			}
		}

		/// <summary>
		/// Start a transaction in the Database.
		/// </summary>
		/// <returns>A TransactionId, or -1 if failed.</returns>
		private int InsertTransaction()
		{
			int ret = -1;
			try
			{
				ITransactServer sqlTransaction = this.Server;

				if (sqlTransaction != null)
				{
					ret = sqlTransaction.InsertTransaction(SourceId);
				}
			}
			catch(Exception e) 
			{
				TransactLogger.LogException(e);
				ret = -1;
			}

			return ret;
		}

		public TcpXmlDBStore(TcpXmlListener listener)
		{
            _listener = listener;
		}

		/// <summary>
		/// Store Xml documents to the database
		/// </summary>
		/// <param name="transaction">transaction string.</param>
		/// <param name="timestamp">send time of transaction string</param>
		internal void StoreData(string transaction, DateTime timestamp)
		{
			try 
			{
				int transactionID = this.InsertTransaction();
				if (transactionID == -1)
				{
					return;
				}
				ITransactServer dbTransact = TransactServer.GetInstance();
				if (dbTransact != null)
				{
					dbTransact.InsertTransactionLine(SourceId, transactionID, 1, timestamp,
						TransactReaderLineType.StreamInput, transaction);

				}
				TransactDbUtil.SetCompletedTransaction(transactionID);
			}
			catch(Exception e) 
			{
				TransactLogger.LogException(e);
				throw new ApplicationException("Failed to store lines");
			}			
		}
	}
}
