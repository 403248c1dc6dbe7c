using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Resources;
using System.Reflection;
using System.ServiceModel;
using System.Windows.Forms;
using System.Security.Cryptography;

using VideoOS.Transact.Util;
using VideoOS.Transact.Webservice;

namespace VideoOS.Transact.AdminClientsUtil
{
    //The data class of the Transact Administration Tool
    public class DataModel
    {

        //A reference to a strongly typed Web Service client proxy object
        EndpointAddress _webServiceAddress;
        TransactAdminWebServiceClient _webServiceClient;

        public bool _stop;

        //A token string issued by the webservice
        string _token;

        //A reference to the local Resource Manager object
        ResourceManager _resourceManager;

        /// <summary>
        /// Constructor for the Transact DataModel object
        /// </summary>
        public DataModel()
        {
            _resourceManager = new ResourceManager("AdminClientsUtil.resources.resources", Assembly.GetExecutingAssembly());

            //A token string to use in all Transact commands
            _token = TransactGlobals.TransactId.ToString();
            // The token is the MD5 hash of the text form of TransactGlobals.TransactId, encoded as
            // Base64. MD5 always gives 16 bytes, so the token is always a 24-character Base64
            // string ending in "==". The server must derive the same value from the same id, or
            // every call fails with a Token fault.
            MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider();
            byte[] bytes = Encoding.UTF8.GetBytes(_token);
            byte[] hash = md5Provider.ComputeHash(bytes);
            //clean up
            md5Provider.Clear();
            //Convert the hash bytes into a Base64 string
            _token = Convert.ToBase64String(hash);
        }

        public bool Connect() 
        {
            return Connect(TransactGlobals.TransactSOAPServiceHost, TransactGlobals.TransactSOAPServicePort, TransactGlobals.WebserviceProtocol, TransactGlobals.TransactSOAPAdminServiceName);
        }

        //Connect to the webservice using the specified host, port, and service name
        //Test the connection by calling the webservice
        public bool Connect(string host, string port, string protocol, string serviceName)
        {
            //Set webservice endpoint and client, and test to see if connection can be made
            string address = host + ":" + port + "/" + serviceName;
            // The protocol match is case-sensitive and exact. Any value other than "Net.Tcp",
            // including "net.tcp", falls through to basic HTTP.
            if (protocol.Equals("Net.Tcp"))
            {
                if (!host.ToLower().StartsWith("net.tcp"))
                    address = "Net.Tcp://" + address;
                _webServiceAddress = new EndpointAddress(address);
                System.ServiceModel.NetTcpBinding netTcpBinding = new System.ServiceModel.NetTcpBinding();
                // 2097152 bytes is 2 × 1024 × 1024. Replies or strings larger than this are
                // rejected by WCF and reach the caller as a communication failure.
                netTcpBinding.MaxReceivedMessageSize = 2097152; // 2MB
                netTcpBinding.ReaderQuotas.MaxStringContentLength = 2097152; // 2MB
                _webServiceClient = new TransactAdminWebServiceClient(netTcpBinding, _webServiceAddress);
            }
            else 
            {
                if (!host.ToLower().StartsWith("http"))
                    address = "http://" + address;
                _webServiceAddress = new EndpointAddress(address);
                BasicHttpBinding basicHttpBinding = new BasicHttpBinding();
                basicHttpBinding.MaxReceivedMessageSize = 2097152; // 2MB
                basicHttpBinding.ReaderQuotas.MaxStringContentLength = 2097152; // 2MB
                _webServiceClient = new TransactAdminWebServiceClient(basicHttpBinding, _webServiceAddress);
            }
            // The connection is tested silently, so a failed connect only returns false and shows
            // no message box. The new client has already replaced the previous one, even when the
            // test fails.
            return IsConnected(true);
        }

        /// <summary>
        /// This builds a client for a master server from its stored connection data, using the same
        /// address rules as Connect. It does not touch this object's own client or test the
        /// connection. The caller owns the returned client and must open and close it.
        /// </summary>
        public TransactAdminWebServiceClient GetMasterWebServiceClient(WSTransactConnectionData masterData, out string  address)
        {
            //Set webservice endpoint and client
            address = masterData.Host + ":" + masterData.Port + "/" + masterData.ServiceName;
            // Protocol and Host must be non-null, or this throws a NullReferenceException. Nothing
            // here catches it.
            if (masterData.Protocol.Equals("Net.Tcp"))
            {
                if (!masterData.Host.ToLower().StartsWith("net.tcp"))
                    address = "Net.Tcp://" + address;
                EndpointAddress masterWebServiceAddress = new EndpointAddress(address);
                System.ServiceModel.NetTcpBinding netTcpBinding = new System.ServiceModel.NetTcpBinding();
                netTcpBinding.MaxReceivedMessageSize = 2097152; // 2MB
                TransactAdminWebServiceClient masterWebServiceClient = new TransactAdminWebServiceClient(netTcpBinding, masterWebServiceAddress);
                return masterWebServiceClient;
            }
            else
            {
                if (!masterData.Host.ToLower().StartsWith("http"))
                    address = "http://" + address;
                EndpointAddress masterWebServiceAddress = new EndpointAddress(address);
                BasicHttpBinding basicHttpBinding = new BasicHttpBinding();
                basicHttpBinding.MaxReceivedMessageSize = 2097152; // 2MB
                TransactAdminWebServiceClient masterWebServiceClient = new TransactAdminWebServiceClient(basicHttpBinding, masterWebServiceAddress);
                return masterWebServiceClient;
            }
        }


        // ************* CONNECTION / MASTER FUNCTIONALITY ********************

        //Query the Web Service for the record GUID 
        //Return whether or not the Web Service responded
        public bool IsConnected(bool silent)
        {
            try
            {
                _webServiceClient.GetId();
                return true;
            }
            catch (Exception exception)
            {
                if (!silent)
                    HandleSOAPException(exception);
            }
            return false;
            
        }

        //Get the globally unique identifier
        public Guid GetId()
        {
            try
            {
                return _webServiceClient.GetId();
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                // Guid.Empty here means the call failed, not that the server has an empty id.
                return Guid.Empty;
            }
        }

        //Get the MAC address of the Transact server computer
        public string GetMAC()
        {
            try
            {
                return _webServiceClient.GetMac(_token);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return "";
            }
        }

        //Get the site license code string from the service
        public string GetSLC()
        {
            try
            {
                return _webServiceClient.GetSLC(_token);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return "";
            }
        }

        //Set the site license code using the specified string
        //Return false if the code is invalid or licensing fails
        public bool SetSLC(string slc)
        {
            try
            {
                return _webServiceClient.SetSLC(_token, slc);
            }
            catch (FaultException<WSTransactFault> e)
            {
                // Undefined and BadParameter get messages specific to the licence code here. All
                // other fault states use the general handler.
                if (e.Detail.State == WSTransactFaultState.Undefined)
                    MessageBox.Show(_resourceManager.GetString("SLCfailure"), _resourceManager.GetString("ErrorCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                else if (e.Detail.State == WSTransactFaultState.BadParameter)
                    MessageBox.Show(_resourceManager.GetString("SLCInvalid"), _resourceManager.GetString("ErrorCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                else
                    HandleSOAPException(e);
                return false;
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return false;
            }
        }

        //get the count key from the service
        public string GetCLK()
        {
            try
            {
                return _webServiceClient.GetCLK(_token);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return "";
            }
        }

        //set the count key using the specified string
        //return false if the count key is invalid
        public bool SetCLK(string clk)
        {
            try
            {
                return _webServiceClient.SetCLK(_token, clk);
            }
            catch (FaultException<WSTransactFault> e)
            {
                // A CLC fault state gets the maximum-count message. Any other state falls back to
                // the general handler.
                if (e.Detail.State == WSTransactFaultState.CLC)
                    MessageBox.Show(_resourceManager.GetString("CLCMax"), _resourceManager.GetString("ServerCommandFailed"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                else
                    HandleSOAPException(e);
                return false;
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return false;
            }
        }

        //get the maximum number of running sources allowed by this server
        public int GetMaxRunningSources()
        {
            try
            {
                return _webServiceClient.GetMaxRunningSources(_token);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                // 0 on failure reads as "no sources allowed", not as "unknown".
                return 0;
            }
        }

        //Get the connection properties object
        public WSTransactConnectionData GetConnectionData()
        {
            try
            {
                return _webServiceClient.GetConnectionData(_token);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return null;
            }
        }

        //Set the connection properties using the input connection properties object
        public bool SetConnectionData(WSTransactConnectionData connectionData)
        {
            try
            {
                return _webServiceClient.SetConnectionData(_token, connectionData);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return false;
            }
        }

        //Remove the connection properties that have the specified id
        public bool RemoveConnectionData(Guid id)
        {
            try
            {
                return _webServiceClient.RemoveConnectionData(_token, id);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return false;
            }
        }

        //Get an array of all the master connection properties
        public WSTransactConnectionData[] GetMasters()
        {
            try
            {
                return _webServiceClient.GetMasters(_token);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return null;
            }
        }

        //Create a new master using the properties in the provided connection object
        public bool CreateMaster(WSTransactConnectionData connectionData)
        {
            try
            {
                return _webServiceClient.CreateMaster(_token, connectionData);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return false;
            }
        }

        //Delete the master described by the provided connection object
        public bool DeleteMaster(WSTransactConnectionData connectionData)
        {
            try
            {
                return _webServiceClient.DeleteMaster(_token, connectionData);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return false;
            }
        }

        //Get the days to keep transactions property
        public int GetDaysToKeepTransactions()
        {
            try
            {
                return _webServiceClient.GetDaysToKeepTransactions(_token);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                // -1 is never a valid day count, so callers can tell a failure from a real
                // retention setting.
                return -1;
            }
        }

        //Set the days to keep transactions property
        public bool SetDaysToKeepTransactions(int days)
        {
            try
            {
                return _webServiceClient.SetDaysToKeepTransactions(_token, days);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return false;
            }
        }


        // ************* SOURCE FUNCTIONALITY ********************

        //Get all the known sources
        public WSTransactSource[] GetSources()
        {
            try
            {
                return _webServiceClient.GetSources(_token);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return null;
            }
        }

        //Get a specific source
        public WSTransactSource GetSource(Guid sourceId)
        {
            try
            {
                return _webServiceClient.GetSource(_token, sourceId);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return null;
            }
        }

        //Get the ids of the event groups of a specific source
        public Guid[] GetEventGroupIdsForSource(Guid sourceId)
        {
            try
            {
                return _webServiceClient.GetEventGroupIdsForSource(_token, sourceId);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return null;
            }
        }

        //Get state of the source that has the specified id
        public WSTransactSourceState GetSourceState(Guid sourceId)
        {
            try
            {
                return _webServiceClient.GetSourceState(_token, sourceId);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                // Undefined is returned on failure, so it cannot be told apart from a source the
                // server reports as Undefined.
                return WSTransactSourceState.Undefined;
            }
        }

        //suspend the source that has the specified id
        public bool SuspendSource(Guid sourceId)
        {
            try
            {
                return _webServiceClient.SuspendSource(_token, sourceId);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return false;
            }
        }

        //resume the source that has the specified id
        public bool ResumeSource(Guid sourceId)
        {
            try
            {
                return _webServiceClient.ResumeSource(_token, sourceId);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return false;
            }
        }

        //Create a new source based on the passed in variables
        public Guid CreateSource(Guid providerId, string name, Guid configurationId, int daysToKeepTransactions, List<Guid> eventGroupIds, NameValueCollection properties)
        {
            try
            {
                WSTransactProperty[] propertyArray = NameValueCollectionToPropertyArray(properties);
                return _webServiceClient.CreateSource2(_token, providerId, name, configurationId, daysToKeepTransactions, eventGroupIds.ToArray(), propertyArray);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                // Guid.Empty is the failure marker. A successful create returns the server-issued
                // id.
                return Guid.Empty;
            }
        }

        //Update the source using the passed in variables
        public bool UpdateSource(Guid sourceId, string name, Guid configurationId, int daysToKeepTransactions, List<Guid> eventGroupIds, NameValueCollection properties)
        {
            try
            {
                WSTransactProperty[] propertyArray = NameValueCollectionToPropertyArray(properties);
                return _webServiceClient.UpdateSource2(_token, sourceId, name, configurationId, daysToKeepTransactions, eventGroupIds.ToArray(), propertyArray) ;
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return false;
            }
        }

        //Deletes a source using the id
        public bool DeleteSource(Guid sourceId)
        {
            try
            {
                return _webServiceClient.DeleteSource(_token, sourceId);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return false;
            }
        }

        //Get the properites for the specified source object as a name-value collection
        public NameValueCollection GetPropertiesForSource(Guid sourceId)
        {
            try
            {
                // A null array from the server throws in the converter, and that exception is
                // rethrown, not turned into a null result.
                WSTransactProperty[] array = _webServiceClient.GetPropertiesForSource(_token, sourceId);
                return PropertyArrayToNameValueCollection(array);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return null;
            }
        }

        //Set the properies for the specified source using a name-value collection of properties
        public bool SetPropertiesForSource(Guid sourceId, NameValueCollection properties)
        {
            try
            {
                WSTransactProperty[] array = NameValueCollectionToPropertyArray(properties);
                return _webServiceClient.SetPropertiesForSource(_token, sourceId, array);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return false;
            }
        }

        // ************* CONFIG FUNCTIONALITY ********************

        //Creates a new config using the passed in variables
        public Guid CreateConfiguration(Guid providerId, string name,  NameValueCollection properties)
        {
            try
            {
                WSTransactProperty[] propertyArray = NameValueCollectionToPropertyArray(properties);
                return _webServiceClient.CreateConfiguration(_token, providerId, name, propertyArray);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return Guid.Empty;
            }
        }

        //Update the configuration using the passed in variables
        public bool UpdateConfiguration(Guid configurationId, string name, NameValueCollection properties)
        {
            try
            {
                WSTransactProperty[] propertyArray = NameValueCollectionToPropertyArray(properties);
                return _webServiceClient.UpdateConfiguration(_token, configurationId, name, propertyArray);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return false;
            }
        }

        //Deletes a configuration using the id
        public bool DeleteConfiguration(Guid configurationId)
        {
            try
            {
                return _webServiceClient.DeleteConfiguration(_token, configurationId);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return false;
            }
        }

        //Get the configuration for the specified source
        public WSTransactConfiguration GetConfiguration(Guid sourceId)
        {
            try
            {
                return _webServiceClient.GetConfiguration(_token, sourceId);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return null;
            }
        }

        //Get the properties of the specified configuration object as a name-value collection
        public NameValueCollection GetPropertiesForConfiguration(Guid providerId, Guid configurationId)
        {
            try
            {
                // This lookup needs both the provider id and the configuration id, while
                // SetPropertiesForConfiguration needs only the configuration id.
                WSTransactProperty[] array = _webServiceClient.GetPropertiesForConfiguration(_token, providerId, configurationId);
                return PropertyArrayToNameValueCollection(array);
            }
                catch (Exception e)
            {
                HandleSOAPException(e);
                return null;
            }
        }

        //Set the properties for the specified configuration using a name-value collection of properties
        public bool SetPropertiesForConfiguration(Guid configurationId, NameValueCollection properties)
        {
            try
            {
                WSTransactProperty[] array = NameValueCollectionToPropertyArray(properties);
                return _webServiceClient.SetPropertiesForConfiguration(_token, configurationId, array);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return false;
            }
        }

        //Get all the known sources for the configuration
        public WSTransactSource[] GetSourcesForConfiguration(Guid configId)
        {
            try
            {
                return _webServiceClient.GetSourcesForConfiguration(_token, configId);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return null;
            }
        }

        // ************* PROVIDER FUNCTIONALITY ********************

        //Get all the known providers
        public WSTransactProvider[] GetProviders()
        {
            try
            {
                return _webServiceClient.GetProviders(_token);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return null;
            }
        }

        //Get a specific provider
        public WSTransactProvider GetProvider(Guid providerId)
        {
            try
            {
                return _webServiceClient.GetProvider(_token, providerId);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return null;
            }
        }

        //returns the provider that is in charge of the specified source
        public WSTransactProvider GetProviderForSource(Guid sourceId)
        {
            try
            {
                return _webServiceClient.GetProviderForSource(_token, sourceId);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return null;
            }
        }

        //Get all the known sources for the provider
        public WSTransactSource [] GetSourcesForProvider(Guid providerId)
        {
            try
            {
                return _webServiceClient.GetSourcesForProvider(_token, providerId);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return null;
            }
        }

        //Get all the known configurations for the provider
        public WSTransactConfiguration[] GetConfigurationsForProvider(Guid providerId)
        {
            try
            {
                return _webServiceClient.GetConfigurationsForProvider(_token, providerId);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return null;
            }
        }

        //Start the capture process
        public bool StartCapture(Guid providerId, Guid sourceId)
        {
            try
            {
                return _webServiceClient.StartCapture(_token, providerId, sourceId);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return false;
            }
        }

        //Stop the capture process, and get the captured data
        public byte[] StopCapture(Guid providerId)
        {
            try
            {
                return _webServiceClient.StopCapture(_token, providerId);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                // null means the stop failed. An empty array would mean the capture succeeded with
                // no data.
                return null;
            }
        }

        //Get the capture count of the specified provider
        public int GetCaptureCount(Guid providerId)
        {
            try
            {
                return _webServiceClient.GetCaptureCount(_token, providerId);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                // 0 is returned both on failure and when nothing was captured.
                return 0;
            }
        }
        
        //Get the properties for the specified source object for the specified provider as a name-value collection
        public NameValueCollection GetNameValueCollectionForSource(Guid providerId, Guid sourceId)
        {
            try
            {
                WSTransactProperty[] array = _webServiceClient.GetNameValueCollectionForSource(_token, providerId, sourceId);
                return PropertyArrayToNameValueCollection(array);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return null;
            }
        }

        // ******** GLOBAL EVENT FUNCTIONALITY ***********

        //Get all the global events
        public WSTransactEvent[] GetEvents()
        {
            try
            {
                return _webServiceClient.GetEvents(_token);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return null;
            }
        }

        //Get a specific event
        public WSTransactEvent GetEvent(Guid id)
        {
            try
            {
                return _webServiceClient.GetEvent(_token, id);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return null;
            }
        }
        
        //Create an event
        public Guid CreateEvent(WSTransactEvent eventObj)
        {
            try
            {
                return _webServiceClient.CreateEvent(_token, eventObj) ;
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return Guid.Empty;
            }
        }

        //Delete an event
        public bool DeleteEvent(Guid id)
        {
            try
            {
                return _webServiceClient.DeleteEvent(_token, id);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return false;
            }
        }

        //Update an event
        public bool UpdateEvent(WSTransactEvent eventObj)
        {
            try
            {
                return _webServiceClient.UpdateEvent(_token, eventObj);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return false;
            }
        }


        // ******** GLOBAL EVENT GROUP FUNCTIONALITY ***********

        //Get all the global event groups
        public WSTransactEventGroup[] GetEventGroups()
        {
            try
            {
                return _webServiceClient.GetEventGroups(_token);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return null;
            }
        }

        //Get a specific event group
        public WSTransactEventGroup GetEventGroup(Guid id)
        {
            try
            {
                return _webServiceClient.GetEventGroup(_token, id);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return null;
            }
        }

        //Create an event group
        public Guid CreateEventGroup(WSTransactEventGroup eventGroupObj, WSTransactEvent[] events)
        {
            try
            {
                // The group and its events are sent in one request, so the server stores them
                // together.
                return _webServiceClient.CreateEventGroup(_token, eventGroupObj, events);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return Guid.Empty;
            }
        }

        //Update an event group
        public bool UpdateEventGroup(WSTransactEventGroup eventGroupObj, WSTransactEvent[] events)
        {
            try
            {
                // The events array is sent along with the group, the same way as when a group is
                // created.
                return _webServiceClient.UpdateEventGroup(_token, eventGroupObj, events);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return false;
            }
        }

        //Delete an event group
        public bool DeleteEventGroup(Guid id)
        {
            try
            {
                return _webServiceClient.DeleteEventGroup(_token, id);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return false;
            }
        }

        //Get all the events for the event group
        public WSTransactEvent[] GetEventsForGroup(Guid groupID)
        {
            try
            {
                return _webServiceClient.GetEventsForGroup(_token, groupID);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return null;
            }
        }

        //Get all the event groups for the event
        public WSTransactEventGroup[] GetGroupsForEvent(Guid eventID)
        {
            try
            {
                return _webServiceClient.GetGroupsForEvent(_token, eventID);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return null;
            }
        }

        //Get all the sources for the event group
        public WSTransactSource[] GetSourcesForGroup(Guid groupID)
        {
            try
            {
                return _webServiceClient.GetSourcesForGroup(_token, groupID);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return null;
            }
        }

        //Send the event that has the specified id to the host and port using the named protocol
        public bool SendGenericEvent(Guid eventId, string host, int port, string  protocol)
        {
            try
            {
                // protocol must exactly match a CommTypes member name (the match is
                // case-sensitive). Otherwise Enum.Parse throws an ArgumentException, which is
                // rethrown to the caller, not reported in a message box.
                CommTypes type = (CommTypes)Enum.Parse(typeof(CommTypes), protocol);
                return _webServiceClient.SendGenericEvent(_token, eventId, host, port, type);
            }
            catch (Exception e)
            {
                HandleSOAPException(e);
                return false;
            }
        }

        // **** GENERAL HELPER METHODS ****************

        //Handle a SOAP exception using a MessageBox to notify the user of any problems
        private void HandleSOAPException(Exception e)
        {
            string msgBoxText = "";

            //A SOAP timeout reported as a System.TimeoutException object
            if (e is TimeoutException)
            {
                MessageBox.Show(_resourceManager.GetString("TimeOut"), _resourceManager.GetString("ServerCommandFailed"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            //Fault reported by the service as a FaultException<WSTransactFault> object
            else if (e is FaultException<WSTransactFault>)
            {
                // A WSTransactFault whose state is none of Token, BadParameter or Undefined matches
                // none of the branches below. It shows no message and is not rethrown, so the
                // caller only sees the fallback return value.
                FaultException<WSTransactFault> fault = e as FaultException<WSTransactFault>;
                //A bad token fault
                if (fault.Detail.State == WSTransactFaultState.Token)
                {
                    MessageBox.Show(_resourceManager.GetString("InvalidToken"), _resourceManager.GetString("ServerCommandFailed"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                //A bad parameter fault
                else if (fault.Detail.State == WSTransactFaultState.BadParameter)
                {
                    MessageBox.Show(_resourceManager.GetString("BadParameter"), _resourceManager.GetString("ServerCommandFailed"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                //An unknown fault
                else if (fault.Detail.State == WSTransactFaultState.Undefined)
                {
                    MessageBox.Show(_resourceManager.GetString("Undefined"), _resourceManager.GetString("ServerCommandFailed"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }
            //Any other fault reported as a System.ServiceModel.FaultException object
            else if (e is FaultException)
            {
                // The service's own message is appended so the user sees the server-side reason.
                msgBoxText = _resourceManager.GetString("CommunicationException") + " " + e.Message;
                MessageBox.Show(msgBoxText, _resourceManager.GetString("ServerCommandFailed"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            else if (e is CommunicationException)
            {
                //A comms fault reported as a System.ServiceModel.CommunicationException object
                MessageBox.Show(_resourceManager.GetString("NotConnected"), _resourceManager.GetString("ServerCommandFailed"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            else  //if the engine crashed we want to know about this
            {
                // Anything that is not a timeout, fault or communication error goes back to the
                // caller, so programming errors are not hidden behind a message box. This includes
                // a null array passed to the converters or a bad protocol name in
                // SendGenericEvent. Callers of every public method must be ready for these
                // exceptions.
                throw e;
            }
        }

        //Convert an array of properties to a name-value collection
        private NameValueCollection PropertyArrayToNameValueCollection(WSTransactProperty [] properties)
        {
            // If the array repeats a key, the indexer keeps only the last value for it. A null
            // array throws, and that exception goes back to the caller through
            // HandleSOAPException.
            NameValueCollection retValue = new NameValueCollection();
            foreach (WSTransactProperty property in properties)
                retValue[property.Key] = property.Value;
            return retValue;
        }

        //Convert a name-value collection to an array of properties
        private WSTransactProperty [] NameValueCollectionToPropertyArray(NameValueCollection collection)
        {
            // NameValueCollection[key] returns all values stored under one key joined with commas.
            // For example, a key "Port" added with "1" and then "2" is sent as the single property
            // Port = "1,2". Null keys also count in AllKeys, so the array length matches the
            // number of distinct keys.
            WSTransactProperty[] array = new WSTransactProperty[collection.AllKeys.Length];

            for (int i = 0; i < collection.AllKeys.Length; i++)
            {
                WSTransactProperty property = new WSTransactProperty();

                property.Key = collection.GetKey(i);
                // Value lookup is by key, not by index, which is why several values under one key
                // come out joined.
                property.Value = collection[collection.GetKey(i)];

                array[i] = property;
            }
            return array;
        }
    }
}
