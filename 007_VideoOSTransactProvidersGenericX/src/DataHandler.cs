namespace VideoOS.Transact.ProviderManagement
{
  using System;
  using System.IO;
  using System.ServiceModel;
  using System.Xml;
  using System.Xml.Schema;
  using VideoOS.Transact;
  using VideoOS.Transact.Providers.GenericXml;
  using VideoOS.Transact.Webservice;

  /// <summary>
  /// Stores the XML transactions (alerts) that callers of the alert web service send: each becomes a
  /// line of its source, its XML and binary data kept beside the line.
  /// </summary>
  public class DataHandler
  {
    /// <summary>
    /// Stores an XML transaction as a line of the source, in a new transaction, or in the given one.
    /// </summary>
    /// <param name="token">The installation's web service token</param>
    /// <param name="sourceId">The source the line belongs to (a running Generic XML source)</param>
    /// <param name="timestamp">Time of the line</param>
    /// <param name="transactionXml">The XML, checked against the XSD of the source's configuration if it names one</param>
    /// <param name="binary">Data kept with the line (may be empty)</param>
    /// <param name="transactionName">Name of the transaction (logged)</param>
    /// <param name="transId">Id of an existing transaction of the source to add the line to, or empty for a new transaction</param>
    /// <returns>The id of the transaction holding the line</returns>
    public string InsertXml(string token, Guid sourceId, DateTime timestamp, string transactionXml, byte[] binary, string transactionName, string transId)
    {
      ITransactServer server = TransactServer.GetInstance();
      if (!server.TokenCache.IsTokenValid(token))
        throw Fault(WSTransactFaultState.Token, "Invalid token");

      int tId = -1;
      if (!string.IsNullOrEmpty(transId) && (!int.TryParse(transId, out tId) || !DbManage.validId(sourceId, transId)))
        throw Fault(WSTransactFaultState.BadParameter, string.Format("Unknown transaction id '{0}' for source '{1}'", transId, sourceId));

      ITransactSource source = server.Sources.GetById(sourceId);
      if (source != null && source.Configuration != null)
        CheckXml(transactionXml, DbManage.FetchXsd(source.Configuration.Id));

      TransactLogger.LogDebug(string.Format("GenericXml: '{0}' for source '{1}'", transactionName, sourceId));
      int lineId = DbManage.InsertTransLine(sourceId, timestamp, transactionXml, ref tId);
      if (lineId < 0)
        throw Fault(WSTransactFaultState.BadParameter, string.Format("Source '{0}' is not running", sourceId));
      if (!DbManage.InsertEvent(lineId, transactionXml, binary))
        throw Fault(WSTransactFaultState.Undefined, "Failed to store the XML and data");

      return tId.ToString();
    }

    // the XML must satisfy the XSD, when there is one
    private static void CheckXml(string xml, string xsd)
    {
      if (string.IsNullOrEmpty(xsd))
        return;
      try
      {
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.ValidationType = ValidationType.Schema;
        settings.Schemas.Add(null, XmlReader.Create(new StringReader(xsd)));
        using (XmlReader reader = XmlReader.Create(new StringReader(xml ?? string.Empty), settings))
        {
          while (reader.Read())
          {
          }
        }
      }
      catch (XmlException e)
      {
        throw Fault(WSTransactFaultState.BadParameter, "Invalid XML: " + e.Message);
      }
      catch (XmlSchemaException e)
      {
        throw Fault(WSTransactFaultState.BadParameter, "Invalid XML: " + e.Message);
      }
    }

    // a fault that reaches the caller: its code names the state, its reason says why
    private static FaultException Fault(WSTransactFaultState state, string message)
    {
      TransactLogger.LogDebug("GenericXml: " + message);
      return new FaultException(new FaultReason(message), new FaultCode(state.ToString()));
    }
  }
}
