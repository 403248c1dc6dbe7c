namespace VideoOS.Transact.Providers.GenericXml
{
  using System;
  using VideoOS.Transact.ProviderManagement;

  /// <summary>
  /// Webservice implementation of IGenericXmlDataWebService
  /// </summary>
  public class GenericXmlDataWebService : IGenericXmlDataWebService
  {
    #region Public methods
    /// <summary>
    /// Fetch the event image for the given id
    /// Used in asynchronous remote fetch
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Byte[] GetAlertImage(string id)
    {
      try
      {
        return DbManage.FetchEventImage(int.Parse(id));
      }
      catch (Exception e)
      {
        TransactLogger.LogException(string.Format("Error in GetAlertImage({0})", id), e);
        return null;
      }
    }

    #endregion
  }
}
