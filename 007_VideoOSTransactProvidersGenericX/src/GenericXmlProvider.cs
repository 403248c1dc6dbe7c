namespace VideoOS.Transact.Providers.GenericXml
{
  using System;
  using VideoOS.Transact;

  /// <summary>
  /// The Generic XML provider: its sources take XML transactions with optional binary data through
  /// the web services IGenericXmlAlertWebService and IGenericXmlDataWebService, which it hosts on
  /// the port of each source's configuration while it runs.
  /// </summary>
  [TransactProvider("101E6A9F-9FCC-490a-A51D-B1F51A726C08")]
  public class GenericXmlProvider : TransactProviderBase
  {
    private static GenericXmlProvider _instance;

    /// <summary>
    /// The port of the web services when a configuration names none
    /// </summary>
    internal static readonly string DefaultPortNumber = "9002";

    /// <summary>
    /// Gets the name of this Transact provider.
    /// </summary>
    public override string Name
    {
      get { return "Generic XML Transact provider"; }
    }

    /// <summary>
    /// Gets a description of this Transact provider.
    /// </summary>
    public override string Description
    {
      get { return "A provider for XML transactions and alert data received through web services"; }
    }

    /// <summary>
    /// Sources whose configurations name the same port share one listener (one pair of web services).
    /// </summary>
    protected override object GetListnerKey(ITransactSource source)
    {
      return PortNumber(source);
    }

    /// <summary>
    /// Creates the listener hosting the web services on the port of the source's configuration.
    /// </summary>
    protected override ITransactListener CreateListener(ITransactSource source)
    {
      GenericXmlListener listener = new GenericXmlListener(this, PortNumber(source));
      listener.AddSource(source);
      return listener;
    }

    /// <summary>
    /// Registers the provider; at its first registration the table of the XML and data and a default
    /// configuration are created.
    /// </summary>
    public override bool Register()
    {
      TransactProviderRegistrationStatus status = base.CheckRegistrationStatus();

      bool success = base.Register();

      if (success && status == TransactProviderRegistrationStatus.NotRegistered)
      {
        try
        {
          DbManage.CreateGenericXmlTable();

          IProperties configProps = new Properties();
          configProps[Constants.PortNumberKey] = DefaultPortNumber;
          configProps[Constants.XsdNumberKey] = string.Empty;
          success = (this.InsertConfiguration("Generic XML", configProps) != Guid.Empty);
        }
        catch (Exception e)
        {
          TransactLogger.LogException("Failed to prepare the Generic XML provider", e);
          success = false;
        }
      }

      return success;
    }

    /// <summary>
    /// Gets the current instance of the Generic XML provider.
    /// </summary>
    /// <param name="server">The Transact server interface.</param>
    /// <returns>The provider.</returns>
    public static ITransactProvider GetInstance(ITransactServer server)
    {
      try
      {
        if (_instance == null)
          _instance = new GenericXmlProvider(server);
      }
      catch
      {
        _instance = null;
      }

      return _instance;
    }

    private GenericXmlProvider(ITransactServer server) : base(server)
    {
    }

    // the port of the web services, from the source's configuration
    private static string PortNumber(ITransactSource source)
    {
      string port = source.Configuration.Properties[Constants.PortNumberKey];
      return string.IsNullOrEmpty(port) ? DefaultPortNumber : port.Trim();
    }
  }
}
