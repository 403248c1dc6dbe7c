namespace VideoOS.Transact.Providers.GenericXml
{
  using System.ServiceModel;

  /// <summary>
  /// Service contract for service containing the Event of an alert
  /// The Image can thus be fetched 'on demand' rather than with the initial xml message
  /// </summary>
  [ServiceContract]
  public interface IGenericXmlDataWebService
  {
    // transform the Event in the database to a binary to be send to the client
    /// <summary>
    /// Service operation requesting the binary of an alert
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    [OperationContract]
    byte[] GetAlertImage(string id);
  }
}
