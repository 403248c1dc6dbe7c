/*
 * Serves transaction sources and their lines to web service clients, and checks a token on each
 * call before it reads anything. Each operation first logs its arguments when logging is on. It
 * then fetches the transact server singleton on first use and asks the server's token cache to
 * validate the token, throwing a fault with state Token when the check fails. Source lists and
 * states come straight from the server and live lines from the server's line cache. Stored lines
 * and query results come from a reader that the server creates once and that is kept for later
 * calls. Results are copied into web service types before they are returned.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.ServiceModel;

using VideoOS.CommonUtility;
using VideoOS.Transact;
using VideoOS.Transact.Reader;
using VideoOS.Transact.Util;
using VideoOS.Transact.Webservice;

namespace VideoOS.Transact.TransactService
{
	/// <summary>
	/// Web service giving token authorized access to transaction sources and lines.
	/// </summary>
	public class TransactWebService : ITransactWebService
	{
		#region Variables

		/// <summary>
		/// Transact server singleton, fetched on the first call of any token-checked operation and
		/// kept for the life of this instance.
		/// </summary>
		ITransactServer _server = null;
		/// <summary>
		/// Reader created by the server on the first call that reads stored lines or runs a query,
		/// then reused by each of those calls.
		/// </summary>
		ITransactReader _reader = null;
		/// <summary>
		/// Whether calls are logged at debug level; the token-invalid and not-select messages are
		/// logged whatever its value.
		/// </summary>
		bool _logWebservice = true;
		#endregion


		#region Public methods

		public TransactWebService()
		{
			// check if log to file is enabled
			string isLogOn = RegistryTools.ReadRegistryValue(TransactGlobals._RegistryKey, "LogWebservice", "true").ToLower();
			// Only the text false, in any case, turns logging off; a missing value reads as true,
			// and any other text keeps logging on.
			if (isLogOn.Equals("false"))
			{
				_logWebservice = false;
			}
		}

		/// <summary>
		/// Needs no token and does not use the server.
		/// </summary>
		public string GetTestMsg()
		{
			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.GetTestMsg:");
			}
			return "This is a test message";
		}

		/// <summary>
		/// Returns one entry per server source, in the order the server enumerates them, or an
		/// empty list when there are none.
		/// </summary>
		public List<WSTransactSource> GetSources(string token)
		{
			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.GetSources: token=" + HideToken(token));
			}
			// get instance of transact server
			if (_server == null)
				_server = TransactServer.GetInstance();

			// authorize token
			if (!_server.TokenCache.IsTokenValid(token))
			{
				TransactLogger.LogDebug("WebService.GetSources: token invalid");
				// The fault carries the rejected token itself, while the log lines only ever show
				// it masked.
				FaultException<WSTransactFault> fex = new FaultException<WSTransactFault>(
					new WSTransactFault(WSTransactFaultState.Token,token));
				throw fex;
			}

			// create wsources
			List<WSTransactSource> sources = new List<WSTransactSource>();
			foreach (TransactSource tsource in _server.Sources)
			{
				// Only id, name and days to keep are copied from the source; the last field is
				// filled with Guid.Empty.
				sources.Add(new WSTransactSource(tsource.Id, tsource.Name,tsource.DaysToKeepTransactions, Guid.Empty));
			}

			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.GetSources: source count=" + sources.Count);
			}

			// return ws transact sources
			return sources;
		}

		public WSTransactSourceState GetSourceState(string token, Guid sourceId)
		{
			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.GetSourceState: token=" + HideToken(token) + " sourceId=" + sourceId);
			}
			// get instance of transact server
			if (_server == null)
				_server = TransactServer.GetInstance();

			// authorize token
			if (!_server.TokenCache.IsTokenValid(token))
			{
				TransactLogger.LogDebug("WebService.GetSourceState: token invalid");
				FaultException<WSTransactFault> fex = new FaultException<WSTransactFault>(
					new WSTransactFault(WSTransactFaultState.Token,token));
				throw fex;
			}

			// The source found by id is passed to the server as is; the mapping below depends only
			// on the state the server reports for it.
			ITransactSource tsource = _server.Sources.GetById(sourceId);
			WSTransactSourceState retVal = WSTransactSourceState.Undefined;
			string state = "Undefined";
			// Each server state maps to the web service state of the same name; a state outside
			// these four cases leaves the result at Undefined.
			switch (_server.GetSourceState(tsource))
			{
				case SourceState.Disabled:
					retVal = WSTransactSourceState.Disabled;
					state = "Disabled";
					break;
				case SourceState.Running:
					retVal = WSTransactSourceState.Running;
					state = "Running";
					break;
				case SourceState.Suspended:
					retVal = WSTransactSourceState.Suspended;
					state = "Suspended";
					break;
				case SourceState.Undefined:
					retVal = WSTransactSourceState.Undefined;
					state = "Undefined";
					break;
			}

			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.GetSourceState: state=" + state);
			}

			return retVal;
		}

		public List<WSTransactLine> GetLiveLines(string token, Guid sourceId, int maxLines)
		{
			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.GetLiveLines: token=" + HideToken(token) + " sourceId=" + sourceId + " maxLines=" + maxLines);
			}
			// get instance of transact server
			if (_server == null)
				_server = TransactServer.GetInstance();

			// authorize token
			if (!_server.TokenCache.IsTokenValid(token))
			{
				TransactLogger.LogDebug("WebService.GetLiveLines: token invalid");
				FaultException<WSTransactFault> fex = new FaultException<WSTransactFault>(
					new WSTransactFault(WSTransactFaultState.Token,token));
				throw fex;
			}

			// create wstransactlines
			List<WSTransactLine> lines = new List<WSTransactLine>();

			// Any exception while reading the cache is swallowed, so the caller gets the lines
			// copied so far, possibly none, instead of a fault.
			try
			{
				IInternalTransactServer internalServer = _server as IInternalTransactServer;
				// The server is used through its internal interface to read cached lines for the
				// source, with maxLines passed on as the limit.
				foreach (TransactReaderLine t in internalServer.GetCachedTransactionLines(sourceId, maxLines))
				{
					lines.Add(new WSTransactLine(t.LineId, t.Text, t.TimeStamp, t.TransactionId,t.LineNumber));
				}
			}
			catch 
			{
			}

			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.GetLiveLines: line count=" + lines.Count);
			}

			return lines;
		}

		/// <summary>
		/// Explicit interface member, like the other reader-based calls below, so it is reachable
		/// only through ITransactWebService.
		/// </summary>
		List<WSTransactLine> ITransactWebService.GetLinesBeforeTime(string token, Guid sourceId, DateTime baseTime, int maxLines)
		{
			if (_logWebservice)
			{
				// baseTime is logged with its time of day only.
				TransactLogger.LogDebug("WebService.GetLinesBeforeTime: token=" + HideToken(token) + " sourceId=" + sourceId + " baseTime=" + baseTime.ToLongTimeString() + " maxLines=" + maxLines);
			}
			// get instance of transact server
			if (_server == null)
				_server = TransactServer.GetInstance();

			// authorize token
			if (!_server.TokenCache.IsTokenValid(token))
			{
				TransactLogger.LogDebug("WebService.GetLinesBeforeTime: token invalid");
				FaultException<WSTransactFault> fex = new FaultException<WSTransactFault>(
					new WSTransactFault(WSTransactFaultState.Token,token));
				throw fex;
			}

			// get reader if not
			if (_reader == null)
				_reader = _server.CreateReader();

			// create wstransactlines
			List<WSTransactLine> lines = new List<WSTransactLine>();
			ITransactReaderLines rlines = _reader.GetLinesBefore(sourceId, baseTime, maxLines);
			// A null result from the reader gives an empty list rather than an error.
			if (rlines != null)
			{
				foreach (TransactReaderLine t in rlines)
				{
					lines.Add(new WSTransactLine(t.LineId, t.Text, t.TimeStamp, t.TransactionId, t.LineNumber));
				}
			}

			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.GetLinesBeforeTime: line count=" + lines.Count);
			}

			return lines;
		}

		/// <summary>
		/// Same steps as GetLinesBeforeTime, but it asks the reader for lines after baseTime.
		/// </summary>
		List<WSTransactLine> ITransactWebService.GetLinesAfterTime(string token, Guid sourceId, DateTime baseTime, int maxLines)
		{
			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.GetLinesAfterTime: token=" + HideToken(token) + " sourceId=" + sourceId + " baseTime=" + baseTime.ToLongTimeString() + " maxLines=" + maxLines);
			}
			// get instance of transact server
			if (_server == null)
				_server = TransactServer.GetInstance();

			// authorize token
			if (!_server.TokenCache.IsTokenValid(token))
			{
				TransactLogger.LogDebug("WebService.GetLinesAfterTime: token invalid");
				FaultException<WSTransactFault> fex = new FaultException<WSTransactFault>(
					new WSTransactFault(WSTransactFaultState.Token,token));
				throw fex;
			}

			// get reader if not
			if (_reader == null)
				_reader = _server.CreateReader();

			// create wstransactlines
			List<WSTransactLine> lines = new List<WSTransactLine>();
			ITransactReaderLines rlines = _reader.GetLinesAfter(sourceId, baseTime, maxLines);
			if (rlines != null)
			{
				foreach (TransactReaderLine t in rlines)
				{
					lines.Add(new WSTransactLine(t.LineId, t.Text, t.TimeStamp, t.TransactionId, t.LineNumber));
				}
			}

			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.GetLinesAfterTime: line count=" + lines.Count);
			}

			return lines;
		}

		List<WSTransactLine> ITransactWebService.GetLinesBeforeID(string token, Guid sourceId, int lineId, int maxLines)
		{
			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.GetLinesBeforeID: token=" + HideToken(token) + " sourceId=" + sourceId + " lineId=" + lineId + " maxLines=" + maxLines);
			}
			// get instance of transact server
			if (_server == null)
				_server = TransactServer.GetInstance();

			// authorize token
			if (!_server.TokenCache.IsTokenValid(token))
			{
				TransactLogger.LogDebug("WebService.GetLinesBeforeID: token invalid");
				FaultException<WSTransactFault> fex = new FaultException<WSTransactFault>(
					new WSTransactFault(WSTransactFaultState.Token,token));
				throw fex;
			}

			// get reader if not
			if (_reader == null)
				_reader = _server.CreateReader();

			// create wstransactlines
			List<WSTransactLine> lines = new List<WSTransactLine>();
			// The reader is asked by line id instead of by time; each line is copied with the same
			// five fields as in the time-based calls.
			foreach (TransactReaderLine t in _reader.GetLinesBefore(sourceId, lineId, maxLines))
			{
				lines.Add(new WSTransactLine(t.LineId, t.Text, t.TimeStamp, t.TransactionId, t.LineNumber));
			}

			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.GetLinesBeforeID: line count=" + lines.Count);
			}

			// return
			return lines;
		}

		/// <summary>
		/// Counterpart of GetLinesBeforeID that asks the reader for lines after lineId.
		/// </summary>
		List<WSTransactLine> ITransactWebService.GetLinesAfterID(string token, Guid sourceId, int lineId, int maxLines)
		{
			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.GetLinesAfterID: token=" + HideToken(token) + " sourceId=" + sourceId + " lineId=" + lineId + " maxLines=" + maxLines);
			}
			// get instance of transact server
			if (_server == null)
				_server = TransactServer.GetInstance();

			// authorize token
			if (!_server.TokenCache.IsTokenValid(token))
			{
				TransactLogger.LogDebug("WebService.GetLinesAfterID: token invalid");
				FaultException<WSTransactFault> fex = new FaultException<WSTransactFault>(
					new WSTransactFault(WSTransactFaultState.Token,token));
				throw fex;
			}

			// get reader if not
			if (_reader == null)
				_reader = _server.CreateReader();

			// create wstransactlines
			List<WSTransactLine> lines = new List<WSTransactLine>();
			foreach (TransactReaderLine t in _reader.GetLinesAfter(sourceId, lineId, maxLines))
			{
				lines.Add(new WSTransactLine(t.LineId, t.Text, t.TimeStamp, t.TransactionId, t.LineNumber));
			}

			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.GetLinesAfterID: line count=" + lines.Count);
			}

			// return
			return lines;
		}

		/// <summary>
		/// Runs a query through the reader and returns the data set as XML. The token is checked
		/// before the query, so a caller with a bad token gets a Token fault even when the query is
		/// also bad.
		/// </summary>
		string ITransactWebService.GetData(string token, string query, int maxLines)
		{
			string retVal;
			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.GetData: token=" + HideToken(token) + " query=" + query + " maxLines=" + maxLines);
			}
			// get instance of transact server
			if (_server == null)
				_server = TransactServer.GetInstance();

			// authorize token
			if (!_server.TokenCache.IsTokenValid(token))
			{
				TransactLogger.LogDebug("WebService.GetData: token invalid");
				FaultException<WSTransactFault> fex = new FaultException<WSTransactFault>(
					new WSTransactFault(WSTransactFaultState.Token,token));
				throw fex;
			}

			// check that the select is a select
			if (!query.ToUpper().StartsWith("SELECT"))
			{
				// The test upper-cases the query and looks only at its start: select x passes, but
				// a query with leading spaces or one starting with WITH is rejected with
				// BadParameter.
				TransactLogger.LogDebug("WebService.GetData: not select statement");
				FaultException<WSTransactFault> fex = new FaultException<WSTransactFault>(
					new WSTransactFault(WSTransactFaultState.BadParameter,query));
				throw fex;
			}

			// get reader if not
			if (_reader == null)
				_reader = _server.CreateReader();

			// create data set
			retVal = _reader.GetDataSet(query, maxLines).GetXml();

			// create readable dates
			retVal = Regex.Replace(retVal, @">(?<datetime>\d{4}-\d{2}-\d{2}T\d{2}:\d{2}:\d{2}\.\d*)[\+-]\d{2}:\d{2}", ">${datetime}");

			// At this point timestamps in element text have lost their offset: a value ending in
			// T12:30:00.5+02:00 now ends at .5. A value with no dot after the seconds, such as
			// 12:30:00+02:00, keeps its offset because the pattern needs the dot.
			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.GetData: xml=" + retVal);
			}

			return retVal;
		}

		#endregion

		#region Private methods

		// keeps the token value out of the log
		private static string HideToken(string token)
		{
			// Any non-empty token logs as three stars, and a null or empty one logs as nothing, so
			// logs show only whether a token was sent.
			return string.IsNullOrEmpty(token) ? "" : "***";
		}

		#endregion
	}
}
