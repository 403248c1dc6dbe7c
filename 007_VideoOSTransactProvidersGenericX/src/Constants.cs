/*
 * Holds string key names for the provider's configuration settings.
 */
namespace VideoOS.Transact.Providers.GenericXml
{
  internal static class Constants
  {
    // provider configuration keys 
    internal static readonly string PortNumberKey = "PortNumber";
    /// <summary>
    /// The Xsd fetch query in DbManage matches this text literally, so both must stay equal.
    /// </summary>
    internal static readonly string XsdNumberKey = "Xsd";
  }
}
