namespace VideoOS.Transact.Providers.GenericXml
{
  using System;
  using System.ServiceModel;

  /// <summary>
  /// Service contract for sending alerts
  /// Alert = transaction line inserted which doesn't couple to existing transactions
  /// </summary>
  [ServiceContract]
  public interface IGenericXmlAlertWebService
  {
    /// <summary>
    /// Service operation for sending Xml (and images) as alerts
    /// </summary>
    /// <param name="token"></param>
    /// <param name="sourceId"></param>
    /// <param name="timestamp"></param>
    /// <param name="transactionXml"></param>
    /// <param name="binary"></param>
    /// <param name="transactionName"></param>
    /// <param name="transId"></param>
    /// <returns></returns>
    [OperationContract]
    string InsertXml(string token, Guid sourceId, DateTime timestamp, string transactionXml, byte[] binary, string transactionName, string transId);
  }
}
