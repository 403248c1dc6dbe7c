namespace VideoOS.Transact.Providers.GenericXml
{
  using System;
  using System.ServiceModel;
  using System.ServiceModel.Description;
  using System.Threading;
  using VideoOS.Transact;
  using VideoOS.Transact.Util;

  /// <summary>
  /// Hosts the alert and data web services on one port of this machine (BasicHttpBinding) while its
  /// sources run: opened at Start, closed at Stop.
  /// </summary>
  public class GenericXmlListener : TransactListenerBase
  {
    // alert data (images) exceed the 64 KB a binding takes by default
    private const int MaxMessageSize = 16 * 1024 * 1024;

    private string _port;
    private ServiceHost _alertHost;
    private ServiceHost _dataHost;

    /// <summary>
    /// Listener Constructor.
    /// </summary>
    /// <param name="provider">The provider whom created the listener.</param>
    /// <param name="port">The port the web services listen on.</param>
    public GenericXmlListener(ITransactProvider provider, string port)
      : base(provider)
    {
      _port = port;
    }

    /// <summary>
    /// Opens the web services, unless they are open.
    /// </summary>
    public override bool Start()
    {
      lock (this)
      {
        if (_alertHost != null)
          return true;

        // Opened on a thread of its own: opening a host may leave a transaction scope on the
        // opening thread (seen under Mono), which the caller's next database command would join.
        bool result = false;
        Thread opener = new Thread(delegate() { result = OpenHosts(); });
        opener.Start();
        opener.Join();
        return result;
      }
    }

    /// <summary>
    /// Closes the web services.
    /// </summary>
    public override bool Stop()
    {
      lock (this)
      {
        CloseHost(ref _alertHost);
        CloseHost(ref _dataHost);
      }
      return true;
    }

    /// <summary>
    /// Removes a source; the web services stay open for the sources left.
    /// </summary>
    public override void RemoveSource(ITransactSource source)
    {
      base.RemoveSource(source);
      if (Sources.Count > 0 && Provider.Server.Running)
        Start();
    }

    private bool OpenHosts()
    {
      try
      {
        _alertHost = OpenHost(typeof(GenericXmlAlertWebService), typeof(IGenericXmlAlertWebService));
        _dataHost = OpenHost(typeof(GenericXmlDataWebService), typeof(IGenericXmlDataWebService));
        return true;
      }
      catch (Exception e)
      {
        TransactLogger.LogException(string.Format("Failed to open the Generic XML web services on port {0}", _port), e);
        CloseHost(ref _alertHost);
        CloseHost(ref _dataHost);
        return false;
      }
    }

    // http://<host>:<port>/<service class name>
    private ServiceHost OpenHost(Type serviceType, Type contractType)
    {
      Uri address = new Uri("http://" + TransactGlobals.TransactSOAPServiceHost + ":" + _port + "/" + serviceType.Name);
      BasicHttpBinding binding = new BasicHttpBinding();
      binding.MaxReceivedMessageSize = MaxMessageSize;
      binding.ReaderQuotas.MaxArrayLength = MaxMessageSize;

      ServiceHost host = new ServiceHost(serviceType, address);
      host.AddServiceEndpoint(contractType, binding, address);
      // callers are told why a call is refused (the fault's reason)
      ServiceDebugBehavior debugBehavior = host.Description.Behaviors.Find<ServiceDebugBehavior>();
      if (debugBehavior == null)
      {
        debugBehavior = new ServiceDebugBehavior();
        host.Description.Behaviors.Add(debugBehavior);
      }
      debugBehavior.IncludeExceptionDetailInFaults = true;
      host.Open();
      return host;
    }

    private static void CloseHost(ref ServiceHost host)
    {
      if (host == null)
        return;
      try
      {
        host.Close();
      }
      catch (Exception e)
      {
        TransactLogger.LogException(e);
        host.Abort();
      }
      host = null;
    }
  }
}
