namespace VideoOS.Transact.Providers.GenericXml
{
  using System;
  using VideoOS.Transact.ProviderManagement;

  /// <summary>
  /// Implements WebService interface for alerts
  /// </summary>
  public class GenericXmlAlertWebService : IGenericXmlAlertWebService
  {
    // statics
    private static DataHandler _dataHandler = new DataHandler();

    #region Public members
    /// <summary>
    /// Transport method for alerts
    /// </summary>
    /// <param name="token"></param>
    /// <param name="sourceId"></param>
    /// <param name="timestamp"></param>
    /// <param name="transactionXml"></param>
    /// <param name="binary"></param>
    /// <param name="transactionName"></param>
    /// <param name="transId"></param>
    /// <returns></returns>
    public string InsertXml(string token, Guid sourceId, DateTime timestamp, string transactionXml, byte[] binary, string transactionName, string transId)
    {
      try
      {
        return _dataHandler.InsertXml(token, sourceId, timestamp, transactionXml, binary, transactionName, transId);
      }
      catch (Exception e)
      {
        TransactLogger.LogWarning(string.Format("InsertXml failed : '{0}'", e.Message));
        throw e; // Re-throw
      }

    }
    #endregion
  }
}
