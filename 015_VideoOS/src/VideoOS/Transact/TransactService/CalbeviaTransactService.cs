/*
 * Hosts the transaction server inside a Windows service and exposes it through two WCF hosts, a
 * main web service and an admin web service. OnStart starts the shared server, asks for more start
 * time, then opens the main host and then the admin host. OnStop closes both hosts first and stops
 * the server last. Both hosts are built from the same protocol, host name and port settings and
 * differ only in service type, contract and final path segment. Start and Stop let a console
 * caller drive the same start and stop path. Every start failure is caught and reported, in a
 * message box when interactive and in the event log otherwise, so one failing part does not keep
 * the others from being tried.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using VideoOS.Transact.Util;
using System.Configuration.Install;
using Lormedex.ServiceUtils;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Windows.Forms;

namespace VideoOS.Transact.TransactService
{
    public class CalbeviaTransactService : System.ServiceProcess.ServiceBase
    {
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Obtained once from TransactServer.GetInstance in the constructor, started by OnStart and
        /// stopped by OnStop.
        /// </summary>
        ITransactServer _server;
        /// <summary>
        /// Host for the main web service; null until OpenWebService builds it, and null again after
        /// OnStop closes it.
        /// </summary>
        ServiceHost _serviceHost;
        /// <summary>
        /// Host for the admin web service, with the same lifecycle as _serviceHost but managed by
        /// OpenAdminWebService.
        /// </summary>
        ServiceHost _adminServiceHost;

        public CalbeviaTransactService()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // Must come after InitializeComponent, which sets the name to a placeholder; this
            // assignment replaces it with the configured service name.
            this.ServiceName = TransactGlobals.TransactServiceName;
            _server = TransactServer.GetInstance();
        }

        /// <summary>
        /// Public entry for console mode that reaches the protected OnStart; it passes null because
        /// OnStart never reads its arguments.
        /// </summary>
        public void Start()
        {
            OnStart(null);
        }

        public void Stop()
        {
            OnStop();
        }

        private void ReportStartFailure(string message)
        {
            if (Environment.UserInteractive)
                MessageBox.Show(message);
            else
                EventLog.WriteEntry(message, EventLogEntryType.Error);
        }
        
        private void InitializeComponent()
        {
            // 
            // Service1
            // 
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "Service1";
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        // Set things in motion so your service can do its work.
        protected override void OnStart(string[] args)
        {
            // A null server skips straight to opening the web services.
            if (_server != null)
            {
                try
                {
                    // A failure here is only reported, and the web services below are still
                    // opened.
                    _server.Start();
                }
                catch(Exception ex)
                {
                    ReportStartFailure("Start of Transact Service failed: " + ex.Message);
                }
            }
            try
            {
                // Asks the service control manager for 10000 ms more before the start is treated
                // as hung; any exception is swallowed so the hosts are still opened.
                RequestAdditionalTime(10000);
            }
            catch { }

            OpenWebService();
            OpenAdminWebService();
        }

        
        protected override void OnStop()
        {
            // The hosts close before the server stops, so web calls stop arriving first; nulling
            // each field keeps a second OnStop from closing it again.
            if (_serviceHost != null)
            {
                if (_serviceHost.State == CommunicationState.Faulted)
                    _serviceHost.Abort();
                else
                    _serviceHost.Close();
				_serviceHost = null;
            }
            if (_adminServiceHost != null)
            {
                if (_adminServiceHost.State == CommunicationState.Faulted)
                    _adminServiceHost.Abort();
                else
                    _adminServiceHost.Close();
                _adminServiceHost = null;
            }

            if (_server != null)
            {
                _server.Stop();
            }
        }

        void OpenWebService()
        {
            try
            {
                // Closes a host left from an earlier call before a new one replaces it in the
                // field.
                if (_serviceHost != null)
                    _serviceHost.Close();

                // Create a ServiceHost for the TransactWebService type and 
                // provide the base address.
                Uri address = new Uri(TransactGlobals.WebserviceProtocol + "://" + TransactGlobals.TransactSOAPServiceHost + ":" + TransactGlobals.TransactSOAPServicePort + "/" + TransactGlobals.TransactSOAPServiceName);

                if (TransactGlobals.WebserviceProtocol == "Net.Tcp")
                {
                    NetTcpBinding serviceBinding = new NetTcpBinding();
                    _serviceHost = new ServiceHost(typeof(TransactWebService), address);

                    _serviceHost.AddServiceEndpoint(typeof(ITransactWebService), serviceBinding, address);
                }
                else
                {
                    BasicHttpBinding serviceBinding = new BasicHttpBinding();
                    _serviceHost = new ServiceHost(typeof(TransactWebService), address);

                    _serviceHost.AddServiceEndpoint(typeof(ITransactWebService), serviceBinding, address);
                }

                // The metadata behaviour is found or added for every protocol, but HttpGetEnabled
                // is set only when the protocol is exactly http.
                ServiceMetadataBehavior serviceBehavior = _serviceHost.Description.Behaviors.Find<ServiceMetadataBehavior>();
                if (serviceBehavior == null)
                {

                    serviceBehavior = new ServiceMetadataBehavior();
                    _serviceHost.Description.Behaviors.Add(serviceBehavior);
                }
                // Enable metadata publishing.
                if (TransactGlobals.WebserviceProtocol == "http")
                { 
                    serviceBehavior.HttpGetEnabled = true;

                    Uri mexAddress = new Uri(TransactGlobals.WebserviceProtocol + "://" + TransactGlobals.TransactSOAPServiceHost + ":" + TransactGlobals.TransactSOAPServicePort + "/" + TransactGlobals.TransactSOAPServiceName+"/mex");

                    _serviceHost.AddServiceEndpoint(typeof(IMetadataExchange), new BasicHttpBinding(), mexAddress);

                    // get the debug behaviour and set the help page to true (so developer can go to the .asmx to see docs
                    ServiceDebugBehavior debugBehavior = _serviceHost.Description.Behaviors.Find<ServiceDebugBehavior>();
                    if (debugBehavior == null)
                    {
                        debugBehavior = new ServiceDebugBehavior();
                        _serviceHost.Description.Behaviors.Add(debugBehavior);
                    }
                    // enable the help page
                    debugBehavior.HttpHelpPageEnabled = true;
                    // Makes clients receive server exception details inside faults instead of a
                    // generic fault.
                    debugBehavior.IncludeExceptionDetailInFaults = true;

                }
                _serviceHost.Open();
            }
            catch (Exception ex)
            {
                // Catches failures from address parsing, endpoint setup and Open, such as a port
                // already in use.
                ReportStartFailure("Start of Webservice failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same steps as OpenWebService for the admin contract, at the same host and
        /// port under TransactSOAPAdminServiceName, so only the final path segment separates the
        /// two services.
        /// </summary>
        void OpenAdminWebService()
        {
            try
            {
                if (_adminServiceHost != null)
                    _adminServiceHost.Close();

                // Create a ServiceHost for the TransactAdminWebService type and 
                // provide the base address.
                Uri address = new Uri(TransactGlobals.WebserviceProtocol + "://" + TransactGlobals.TransactSOAPServiceHost + ":" + TransactGlobals.TransactSOAPServicePort + "/" + TransactGlobals.TransactSOAPAdminServiceName);

                if (TransactGlobals.WebserviceProtocol == "Net.Tcp")
                {
                    NetTcpBinding serviceBinding = new NetTcpBinding();
                    _adminServiceHost = new ServiceHost(typeof(TransactAdminWebService), address);

                    _adminServiceHost.AddServiceEndpoint(typeof(ITransactAdminWebService), serviceBinding, address);
                }
                else
                {
                    BasicHttpBinding serviceBinding = new BasicHttpBinding();
                    _adminServiceHost = new ServiceHost(typeof(TransactAdminWebService), address);

                    _adminServiceHost.AddServiceEndpoint(typeof(ITransactAdminWebService), serviceBinding, address);

                }
                // Unlike the main host, this host looks up or adds the metadata behaviour only
                // when the protocol is http.
                if (TransactGlobals.WebserviceProtocol == "http")
                {
                    ServiceMetadataBehavior serviceBehavior = _adminServiceHost.Description.Behaviors.Find<ServiceMetadataBehavior>();
                    if (serviceBehavior == null)
                    {

                        serviceBehavior = new ServiceMetadataBehavior();
                        _adminServiceHost.Description.Behaviors.Add(serviceBehavior);
                    }

                    // Enable metadata publishing.
                    serviceBehavior.HttpGetEnabled = true;

                    Uri mexAddress = new Uri(TransactGlobals.WebserviceProtocol + "://" + TransactGlobals.TransactSOAPServiceHost + ":" + TransactGlobals.TransactSOAPServicePort + "/" + TransactGlobals.TransactSOAPAdminServiceName + "/mex");

                    _adminServiceHost.AddServiceEndpoint(typeof(IMetadataExchange), new BasicHttpBinding(), mexAddress);

                    // get the debug behaviour and set the help page to true (so developer can go to the .asmx to see docs
                    ServiceDebugBehavior debugBehavior = _adminServiceHost.Description.Behaviors.Find<ServiceDebugBehavior>();
                    if (debugBehavior == null)
                    {
                        debugBehavior = new ServiceDebugBehavior();
                        _adminServiceHost.Description.Behaviors.Add(debugBehavior);
                    }
                    // enable the help page
                    debugBehavior.HttpHelpPageEnabled = true;
                    debugBehavior.IncludeExceptionDetailInFaults = true;
                }
                _adminServiceHost.Open();
            }
            catch (Exception ex)
            {
                ReportStartFailure("Start of Admin webservice failed: " + ex.Message);
            }
        }
    }

}
