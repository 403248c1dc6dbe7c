/*
 * Implements the Transact server's administration service contract: licence strings, connection
 * settings, masters, retention, sources, configurations, providers, stream-capture helpers, events
 * and event groups. Every public method except GetId first checks the caller's token with
 * ValidateToken and throws a FaultException<WSTransactFault> with state Token on a mismatch. It
 * then reads or changes data held in the static TransactGlobals, in PluginConfigurationXML or in
 * the TransactServer singleton, casting the singleton to IInternalTransactServer for the members
 * that interface exposes. Results are copied into WS* transfer objects such as WSTransactSource,
 * WSTransactProvider and WSTransactEvent before they are returned. Creating, resuming and updating
 * sources consult ValidateCLC, which compares the number of running sources with the
 * licence-derived limit, so a source is suspended or a resume refused once that limit is reached.
 */
using System;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Text;

using VideoOS.Transact;
using VideoOS.Transact.StreamInput;
using VideoOS.Transact.Util;
using VideoOS.Transact.Version;
using VideoOS.Transact.Webservice;

using VideoOS.dotNet;

namespace VideoOS.Transact.TransactService
{
	/// <summary>
	/// An instance holds no data of its own besides the logging flag; the data it reads and changes
	/// lives in TransactGlobals, PluginConfigurationXML or the TransactServer singleton, so
	/// separate instances see the same data.
	/// </summary>
	public class TransactAdminWebService : ITransactAdminWebService
    {
        /// <summary>
        /// When false, the per-call debug lines inside the _logWebservice guards are skipped; the
        /// "token invalid" lines sit outside those guards and are written regardless.
        /// </summary>
        private bool _logWebservice = true;

        public TransactAdminWebService()
        {
            // Reads the LogWebservice value under TransactGlobals._RegistryKey, passing "true" as
            // the default, and lowercases it before comparing. Only the exact text false in any
            // letter case turns logging off: "False" becomes "false" and disables it, while "0",
            // "no" or " false" leave logging on.
            string logwebservice = RegistryTools.ReadRegistryValue(TransactGlobals._RegistryKey, "LogWebservice", "true").ToLower();
            if (logwebservice.Equals("false"))
            {
                _logWebservice = false;
            }
        }

        #region Admin Related

        /// <summary>
        /// Gets the unique id of the Transact server (used in SOAP communication).
        /// </summary>
        public Guid GetId()
        {
            // Unlike every other operation here, GetId takes no token. The Guid it returns is the
            // same TransactGlobals.TransactId that ValidateToken hashes to build the expected
            // token.
            if (_logWebservice)
            {
                TransactLogger.LogDebug("AdminWebService.GetId: ID=" + TransactGlobals.TransactId.ToString());
            }
            return TransactGlobals.TransactId;
        }

        /// <summary>
        /// Returns the string produced by Check.getMac, the same value GetMaxRunningSources and
        /// ValidateCLC pass to CLCLicenseCheck when VersionConstants.CLCCheckStyle is set.
        /// </summary>
        public string GetMac(string token)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetMac: token=" + token);
            }
            // This guard opens nearly every method: a mismatch is logged whatever _logWebservice
            // says and reported to the client as a WSTransactFault with state Token carrying the
            // rejected token, so nothing below it runs.
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.GetMac: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }

            Check check = new Check();
            string mac = check.getMac();

            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetMac: MAC=" + mac);
            }
            return mac;
        }

        /// <summary>
        /// Returns TransactGlobals.TransactLicense as stored; GetInstallationMode interprets that
        /// string in SetSLC, GetMaxRunningSources and ValidateCLC.
        /// </summary>
        public string GetSLC(string token)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetSLC: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.GetSLC: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }

            string slc = TransactGlobals.TransactLicense;

            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetSLC: SLC=" + slc);
            }
            return slc;
        }
        /// <summary>
        /// Validates a new licence string before storing it. GetInstallationMode classifies it:
        /// None becomes a fault with state Undefined and the text "Failure validating SLC",
        /// Undefined becomes a BadParameter fault, and any other mode is written to
        /// TransactGlobals.TransactLicense. The stored mode then decides the source limit computed
        /// by GetMaxRunningSources and ValidateCLC.
        /// </summary>
        public bool SetSLC(string token, string slc)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.SetSLC: token=" + token + ", slc=" + slc);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.SetSLC: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }

            // Both rejections leave the stored licence untouched, because the assignment to
            // TransactGlobals.TransactLicense comes only after these checks.
            InstallationMode mode = TransactGlobals.GetInstallationMode(slc);
            if (mode == InstallationMode.None)
            {
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Undefined, "Failure validating SLC"));
            }
            else if (mode == InstallationMode.Undefined)
            {
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.BadParameter, "Invalid SLC"));
            }

            // The method only returns true; every failure reaches the caller as a fault instead.
            TransactGlobals.TransactLicense = slc;

            return true;
        }

        /// <summary>
        /// Returns TransactGlobals.TransactCLCLicense, the key GetMaxRunningSources and ValidateCLC
        /// hand to the Check methods when the licence mode is neither Undefined nor Customer.
        /// </summary>
        public string GetCLK(string token)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetCLK: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.GetCLK: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }

            string clk = TransactGlobals.TransactCLCLicense;

            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetCLK: CLK=" + clk);
            }
            return clk;
        }
        /// <summary>
        /// Unlike SetSLC, the new key is stored without any check here; its effect shows only
        /// later, through the limit that GetMaxRunningSources and ValidateCLC compute from it.
        /// </summary>
        public bool SetCLK(string token, string clk)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.SetCLK: token=" + token + ", clk=" + clk);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.SetCLK: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }

            TransactGlobals.TransactCLCLicense = clk;

            return true;
        }

        /// <summary>
        /// Computes the limit on running sources with the same steps as ValidateCLC, so the two
        /// must be changed together. Undefined or Customer licence modes give 1; otherwise the
        /// value comes from Check, either CLCLicenseCheck fed with the string from getMac when
        /// VersionConstants.CLCCheckStyle is set, or LicensCheck given only the CLC key and
        /// VersionConstants.SerialCode.
        /// </summary>
        public int GetMaxRunningSources(string token)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetMaxRunningSources: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.GetMaxRunningSources: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }

            // Starts at 0, but every branch below assigns it, so 0 comes back only when a Check
            // method itself returns 0.
            int result = 0;

            InstallationMode mode = TransactGlobals.GetInstallationMode(TransactGlobals.TransactLicense);
            if (mode == InstallationMode.Undefined || mode == InstallationMode.Customer)
            {
                result = 1;
            }
            else
            {
                Check check = new Check();
                if (VersionConstants.CLCCheckStyle)
                {
                    string mac = check.getMac();
                    result = check.CLCLicenseCheck(mac, TransactGlobals.TransactCLCLicense, VersionConstants.SerialCode);
                }
                else
                {
                    result = check.LicensCheck(TransactGlobals.TransactCLCLicense, VersionConstants.SerialCode);
                }
            }
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetMaxRunningSources: max=" + result);
            }
            return result;
        }

        /// <summary>
        /// Builds a WSTransactConnectionData from seven TransactGlobals values in constructor
        /// order: service name, id, host, port, protocol, outside host and outside port.
        /// SetConnectionData writes the same fields back.
        /// </summary>
        public WSTransactConnectionData GetConnectionData(string token)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetConnectionData: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.GetConnectionData: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }

			WSTransactConnectionData data = new WSTransactConnectionData(TransactGlobals.TransactSOAPServiceName, TransactGlobals.TransactId, TransactGlobals.TransactSOAPServiceHost, TransactGlobals.TransactSOAPServicePort, TransactGlobals.WebserviceProtocol, TransactGlobals.TransactSOAPServiceOutsideHost, TransactGlobals.TransactSOAPServiceOutsidePort);
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetConnectionData: serviceName=" + data.ServiceName + " id=" + data.Id + " host=" + data.Host + " port=" + data.Port + " protocol=" + data.Protocol + " outhost=" + data.OutsideHost + " outport=" + data.OutsidePort);
            }
            return data;
        }

        /// <summary>
        /// Persists the settings through PluginConfigurationXML.UpdateSOAPData for whatever id the
        /// caller sends, which may belong to another server; only when that id equals this server's
        /// TransactId are the in-memory TransactGlobals updated as well. Returns true once both
        /// steps finish.
        /// </summary>
        public bool SetConnectionData(string token, WSTransactConnectionData connectionData)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.SetConnectionData: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.SetConnectionData: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }
            PluginConfigurationXML.UpdateSOAPData(connectionData.Id, connectionData.ServiceName, connectionData.Host, connectionData.Port, connectionData.Protocol, connectionData.OutsideHost, connectionData.OutsidePort);

            // If current id update local.
            if (connectionData.Id == TransactGlobals.TransactId)
            {
                // These are the fields GetConnectionData reads, so a following GetConnectionData
                // reports the new values without a restart; the id itself is not reassigned
                // because it already matches.
                TransactGlobals.TransactSOAPServiceName = connectionData.ServiceName;
                TransactGlobals.TransactSOAPServiceHost = connectionData.Host;
                TransactGlobals.TransactSOAPServicePort = connectionData.Port;
                TransactGlobals.WebserviceProtocol = connectionData.Protocol;
                TransactGlobals.TransactSOAPServiceOutsideHost = connectionData.OutsideHost;
                TransactGlobals.TransactSOAPServiceOutsidePort = connectionData.OutsidePort;
            }
            return true;
        }

        /// <summary>
        /// Removes the stored settings for the id through PluginConfigurationXML.RemoveSOAPData and
        /// returns its result; unlike SetConnectionData it leaves TransactGlobals unchanged, even
        /// when the id is this server's own.
        /// </summary>
        public bool RemoveConnectionData(string token, Guid id)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.RemoveConnectionData: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.RemoveConnectionData: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }
            return PluginConfigurationXML.RemoveSOAPData(id);
        }

        /// <summary>
        /// Copies the server's masters into a new list with AddRange, so the list a caller receives
        /// is a separate list from the collection the server returned, though it holds the same
        /// element objects.
        /// </summary>
        public List<WSTransactConnectionData> GetMasters(string token)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetMasters: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.GetMasters: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }

            List<WSTransactConnectionData> list = new List<WSTransactConnectionData>();
            list.AddRange(((IInternalTransactServer) TransactServer.GetInstance()).GetMasters());

            return list;
        }

        /// <summary>
        /// Passes the transfer object straight to IInternalTransactServer.InsertMaster and returns
        /// its result; no field of data is checked here.
        /// </summary>
        public bool CreateMaster(string token, WSTransactConnectionData data)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.CreateMaster: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.CreateMaster: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }

            return ((IInternalTransactServer)TransactServer.GetInstance()).InsertMaster(data);
        }

        /// <summary>
        /// Passes the transfer object straight to IInternalTransactServer.DeleteMaster and returns
        /// its result; which master is matched is decided by the server.
        /// </summary>
        public bool DeleteMaster(string token, WSTransactConnectionData data)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.DeleteMaster: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.DeleteMaster: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }

            return ((IInternalTransactServer)TransactServer.GetInstance()).DeleteMaster(data);
        }

        /// <summary>
        /// Reads the server-wide retention value; each source also carries its own
        /// DaysToKeepTransactions, which GetSources and the other source listings report.
        /// </summary>
        public int GetDaysToKeepTransactions(string token)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetDaysToKeepTransactions: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.GetDaysToKeepTransactions: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }

            return ((IInternalTransactServer) TransactServer.GetInstance()).DaysToKeepTransactions;
        }

        /// <summary>
        /// Any int, including zero or a negative value, is handed to the server's setter unchanged,
        /// since no range is enforced here; the method returns true once the setter returns.
        /// </summary>
        public bool SetDaysToKeepTransactions(string token, int days)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.SetDaysToKeepTransactions: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.SetDaysToKeepTransactions: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }

            ((IInternalTransactServer) TransactServer.GetInstance()).DaysToKeepTransactions = days;
            return true;
        }

        #endregion Admin Related

        #region Configuration Related

        /// <summary>
        /// Maps every source of the singleton to a WSTransactSource carrying id, name and its own
        /// retention days; the event group field is set to Guid.Empty here, and only
        /// GetSourcesForGroup fills it.
        /// </summary>
        public List<WSTransactSource> GetSources(string token)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetSources: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.GetSources: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }

            List<WSTransactSource> retVal = new List<WSTransactSource>();
            // The loop variable is typed as the class TransactSource, so foreach casts each
            // element as it enumerates and an element of another ITransactSource type would throw
            // InvalidCastException.
            foreach (TransactSource source in TransactServer.GetInstance().Sources)
            {
                retVal.Add(new WSTransactSource(source.Id, source.Name, source.DaysToKeepTransactions, Guid.Empty));
            }
            return retVal;
        }

        /// <summary>
        /// Scans the sources linearly for a matching id instead of calling GetById, and returns
        /// null when no source matches.
        /// </summary>
        public WSTransactSource GetSource(string token, Guid sourceId)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetSource: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.GetSource: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }
            foreach (TransactSource source in TransactServer.GetInstance().Sources)
            {
                if (source.Id == sourceId)
                {
                    return new WSTransactSource(source.Id, source.Name, source.DaysToKeepTransactions, Guid.Empty);
                }
            }
            return null;
        }

        /// <summary>
        /// Looks the source up with GetById, asks the server for its state and translates the
        /// internal SourceState to the contract's WSTransactSourceState. Running, Disabled and
        /// Suspended map one to one; Undefined and any other value become Undefined.
        /// </summary>
        public WSTransactSourceState GetSourceState(string token, Guid sourceId)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetSourceState: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.GetSourceState: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }
            TransactServer server = TransactServer.GetInstance();
            ITransactSource source = server.Sources.GetById(sourceId);
            SourceState status = server.GetSourceState(source);
            switch (status)
            {
                case SourceState.Running:
                    return WSTransactSourceState.Running;
                case SourceState.Disabled:
                    return WSTransactSourceState.Disabled;
                case SourceState.Suspended:
                    return WSTransactSourceState.Suspended;
                case SourceState.Undefined:
                default:
                    return WSTransactSourceState.Undefined;
            }
        }

        /// <summary>
        /// No licence check is made here, since ValidateCLC counts only Running sources and a
        /// suspended one is not among them.
        /// </summary>
        public bool SuspendSource(string token, Guid sourceId)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.SuspendSource: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.SuspendSource: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }
            TransactServer server = TransactServer.GetInstance();

            ITransactSource source = server.Sources.GetById(sourceId);
            return server.SuspendSource(source);
        }

        /// <summary>
        /// Resuming is refused once the running count has reached the limit: with a limit of 2 and
        /// two Running sources, ValidateCLC returns false and the caller gets a WSTransactFault
        /// with state CLC and an empty message before the source is even looked up.
        /// </summary>
        public bool ResumeSource(string token, Guid sourceId)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.ResumeSource: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.ResumeSource: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }
            if (!ValidateCLC())
            {
                TransactLogger.LogDebug("WebService.ResumeSource: CLC max");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.CLC, ""));
            }

            TransactServer server = TransactServer.GetInstance();

            ITransactSource source = server.Sources.GetById(sourceId);
            return server.ResumeSource(source);
        }

        /// <summary>
        /// Creates a source linked to a single event configuration: the one id is wrapped in a list
        /// because InsertSource takes a list, the same call CreateSource2 makes with a
        /// caller-supplied list of group ids.
        /// </summary>
        public Guid CreateSource(string token, Guid providerId, string name, Guid configurationId, int daysToKeepTransactions, Guid eventConfigurationId, List<WSTransactProperty> properties)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.CreateSource: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.CreateSource: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }
	        // Copies each WSTransactProperty into a Properties collection through its indexer, in
	        // list order; a null properties list makes the foreach throw NullReferenceException
	        // before anything is inserted.
	        Properties props = new Properties();
	        foreach (WSTransactProperty prop in properties)
	        {
		        props[prop.Key] = prop.Value;
	        }
            // The limit check runs before InsertSource, so the count covers only sources that
            // existed before this call. With a limit of 3 and three Running sources it returns
            // false and the new source is suspended right after insertion; with two Running it
            // returns true and the source is left as InsertSource set it up.
            bool validCLC = ValidateCLC();

			TransactLogger.LogDebug("Admin Insert Source start");
            TransactServer server = TransactServer.GetInstance();
            List<Guid> eventconfigurations = new List<Guid>();
            eventconfigurations.Add(eventConfigurationId);
		    Guid sourceId = ((IInternalTransactServer) server).InsertSource(providerId, name, configurationId, daysToKeepTransactions, eventconfigurations, props);
            if (!validCLC)
            {
                // The new source is fetched back by the id InsertSource returned, because
                // SuspendSource takes the source object rather than its id.
                ITransactSource source = server.Sources.GetById(sourceId);
                server.SuspendSource(source);
            }
            return sourceId;
        }

        /// <summary>
        /// Same steps as CreateSource except that the caller supplies the full list of event group
        /// ids, passed on unchanged; its log lines use the CreateSource name, so both calls look
        /// alike in the log.
        /// </summary>
        public Guid CreateSource2(string token, Guid providerId, string name, Guid configurationId, int daysToKeepTransactions, List<Guid> eventGroupIds, List<WSTransactProperty> properties)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.CreateSource: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.CreateSource: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }
            Properties props = new Properties();
            foreach (WSTransactProperty prop in properties)
            {
                props[prop.Key] = prop.Value;
            }
            bool validCLC = ValidateCLC();

            TransactLogger.LogDebug("Admin Insert Source start");
            TransactServer server = TransactServer.GetInstance();
            Guid sourceId = ((IInternalTransactServer)server).InsertSource(providerId, name, configurationId, daysToKeepTransactions, eventGroupIds, props);
            if (!validCLC)
            {
                ITransactSource source = server.Sources.GetById(sourceId);
                server.SuspendSource(source);
            }
            return sourceId;
        }

        /// <summary>
        /// Records the source's state, applies the new settings through
        /// IInternalTransactServer.UpdateSource, and then suspends the source again when it was
        /// Suspended beforehand and the running count is at or above the limit.
        /// </summary>
        public bool UpdateSource(string token, Guid sourceId, string name, Guid configurationId, int daysToKeepTransactions, Guid eventConfigurationId, List<WSTransactProperty> properties)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.UpdateSource: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.UpdateSource: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }
            Properties props = new Properties();
            foreach (WSTransactProperty prop in properties)
            {
                props[prop.Key] = prop.Value;
            }
            TransactServer server = TransactServer.GetInstance();

            ITransactSource source = server.Sources.GetById(sourceId);
            // Captured before UpdateSource runs, because the check below needs the state the
            // source had prior to the update, not the state afterwards.
            SourceState state = server.GetSourceState(source);

	        List<Guid> eventconfigurations = new List<Guid>();
	        eventconfigurations.Add(eventConfigurationId);

            bool res = ((IInternalTransactServer) server).UpdateSource(sourceId, name, configurationId, daysToKeepTransactions, eventconfigurations, props);
            // ValidateCLC is evaluated after the update and before the state test, so it counts
            // every Running source, this one included if the update left it running. Example:
            // limit 1, this source was Suspended and is Running after the update, count 1 is not
            // below 1, so it is suspended again. A source that was Running beforehand is never
            // suspended here.
            if (!ValidateCLC() && state == SourceState.Suspended)
            {
                // Looked up again by id rather than reusing the earlier reference, so
                // SuspendSource receives whatever object the collection holds after the update.
                server.SuspendSource(server.Sources.GetById(sourceId));
            }
            return res;
        }

        /// <summary>
        /// Same flow as UpdateSource, with the caller's list of event group ids passed as is
        /// instead of a one-element list.
        /// </summary>
        public bool UpdateSource2(string token, Guid sourceId, string name, Guid configurationId, int daysToKeepTransactions, List<Guid> eventGroupIds, List<WSTransactProperty> properties)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.UpdateSource: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.UpdateSource: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }
            Properties props = new Properties();
            foreach (WSTransactProperty prop in properties)
            {
                props[prop.Key] = prop.Value;
            }
            TransactServer server = TransactServer.GetInstance();

            ITransactSource source = server.Sources.GetById(sourceId);
            SourceState state = server.GetSourceState(source);

            bool res = ((IInternalTransactServer)server).UpdateSource(sourceId, name, configurationId, daysToKeepTransactions, eventGroupIds, props);
            if (!ValidateCLC() && state == SourceState.Suspended)
            {
                server.SuspendSource(server.Sources.GetById(sourceId));
            }
            return res;
        }

        /// <summary>
        /// Deletes by id through IInternalTransactServer.DeleteSource and returns its result; this
        /// method makes no state or limit check and does not suspend the source first.
        /// </summary>
        public bool DeleteSource(string token, Guid sourceId)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.DeleteSource: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.DeleteSource: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }
            TransactServer server = TransactServer.GetInstance();

            return ((IInternalTransactServer) server).DeleteSource(sourceId);
        }

        /// <summary>
        /// Copies each key of the source's Properties, read through AllKeys and the string indexer,
        /// into a WSTransactProperty list in the order AllKeys yields them.
        /// </summary>
        public List<WSTransactProperty> GetPropertiesForSource(string token, Guid sourceId)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetPropertiesForSource: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.GetPropertiesForSource: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }
            ITransactSource source = TransactServer.GetInstance().Sources.GetById(sourceId);

            List<WSTransactProperty> props = new List<WSTransactProperty>();
            foreach (string key in source.Properties.AllKeys)
            {
                props.Add(new WSTransactProperty(key, source.Properties[key]));
            }
            return props;
        }

        /// <summary>
        /// Replaces the source's properties through IInternalTransactSource.SetProperties and
        /// returns true once that call returns. The as-cast yields null when the found source does
        /// not implement IInternalTransactSource, and the SetProperties call then throws
        /// NullReferenceException.
        /// </summary>
        public bool SetPropertiesForSource(string token, Guid sourceId, List<WSTransactProperty> properties)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.SetPropertiesForSource: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.SetPropertiesForSource: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }

            IInternalTransactSource source = TransactServer.GetInstance().Sources.GetById(sourceId) as IInternalTransactSource;

            Properties props = new Properties();
            foreach (WSTransactProperty prop in properties)
            {
                props[prop.Key] = prop.Value;
            }
            source.SetProperties(props);
            return true;
        }

        /// <summary>
        /// Creates a configuration under the given provider from the name and the rebuilt
        /// Properties, and returns the Guid that InsertConfiguration assigns.
        /// </summary>
        public Guid CreateConfiguration(string token, Guid providerId, string name, List<WSTransactProperty> properties)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.CreateConfiguration: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.CreateConfiguration: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }
            Properties props = new Properties();
            foreach (WSTransactProperty prop in properties)
            {
                props[prop.Key] = prop.Value;
            }
            TransactServer server = TransactServer.GetInstance();

            return ((IInternalTransactServer) server).InsertConfiguration(providerId, name, props);
        }

        /// <summary>
        /// Rebuilds a Properties collection from the list and passes it with the new name to
        /// IInternalTransactServer.UpdateConfiguration, returning its result.
        /// </summary>
        public bool UpdateConfiguration(string token, Guid configurationId, string name, List<WSTransactProperty> properties)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.UpdateConfiguration: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.UpdateConfiguration: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }
            Properties props = new Properties();
            foreach (WSTransactProperty prop in properties)
            {
                props[prop.Key] = prop.Value;
            }
            TransactServer server = TransactServer.GetInstance();

            return ((IInternalTransactServer) server).UpdateConfiguration(configurationId, name, props);
        }

        /// <summary>
        /// Calls the lower-case deleteConfiguration member of IInternalTransactServer and returns
        /// its result; whether sources still using the configuration are affected is decided there.
        /// </summary>
        public bool DeleteConfiguration(string token, Guid configurationId)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.DeleteConfiguration: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.DeleteConfiguration: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }

            return ((IInternalTransactServer) TransactServer.GetInstance()).deleteConfiguration(configurationId);
        }

        /// <summary>
        /// Despite the method name, the id is a source id: the source is found with GetById and its
        /// Configuration reported. A source without a configuration gives a WSTransactConfiguration
        /// with Guid.Empty and an empty name rather than null.
        /// </summary>
        public WSTransactConfiguration GetConfiguration(string token, Guid sourceId)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetConfiguration: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.GetConfiguration: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }
            ITransactSource source = TransactServer.GetInstance().Sources.GetById(sourceId);
            if (source.Configuration != null)
            {
                return new WSTransactConfiguration(source.Configuration.Id, source.Configuration.Name);
            }
            else
            {
                return new WSTransactConfiguration(Guid.Empty, "");
            }
        }

        /// <summary>
        /// Finds the provider through IndexOf and the positional indexer, then the configuration
        /// inside that provider's Configurations the same way, and copies its Properties key by
        /// key. The configuration is only found if it belongs to the given provider.
        /// </summary>
        public List<WSTransactProperty> GetPropertiesForConfiguration(string token, Guid providerId, Guid configurationId)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetPropertiesForConfiguration: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.GetPropertiesForConfiguration: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }

            TransactServer server = TransactServer.GetInstance();
            ITransactProvider provider = server.Providers[server.Providers.IndexOf(providerId)];
            ITransactSourceConfiguration config = provider.Configurations[provider.Configurations.IndexOf(configurationId)];

            List<WSTransactProperty> props = new List<WSTransactProperty>();
            foreach (string key in config.Properties.AllKeys)
            {
                props.Add(new WSTransactProperty(key, config.Properties[key]));
            }
            return props;
        }

        /// <summary>
        /// Unlike the other methods here, properties are added with Properties.Add instead of the
        /// indexer, so how a repeated key is handled is left to Add. The collection goes to
        /// InsertConfigDetails, and true is returned once that call returns.
        /// </summary>
        public bool SetPropertiesForConfiguration(string token, Guid configurationId, List<WSTransactProperty> properties)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.SetPropertiesForConfiguration: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.SetPropertiesForConfiguration: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }

            Properties props = new Properties();
            foreach (WSTransactProperty prop in properties)
            {
                props.Add(prop.Key,prop.Value);
            }

            ((IInternalTransactServer) TransactServer.GetInstance()).InsertConfigDetails(configurationId, props);
            return true;
        }

        /// <summary>
        /// Asks the server for the sources that use the configuration; the local named
        /// configurations holds those sources, and each becomes a WSTransactSource with Guid.Empty
        /// as its event group.
        /// </summary>
        public List<WSTransactSource> GetSourcesForConfiguration(string token, Guid configurationId)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetSourcesForConfiguration: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.GetSourcesForConfiguration: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }

            List<WSTransactSource> retVal = new List<WSTransactSource>();
            ITransactSources configurations = TransactServer.GetInstance().GetSourcesForConfiguration(configurationId);
            foreach (ITransactSource source in configurations)
            {
                retVal.Add(new WSTransactSource(source.Id, source.Name, source.DaysToKeepTransactions, Guid.Empty));
            }
            return retVal;
        }

        #endregion Configuration Related

        #region Provider Related

        /// <summary>
        /// Lists every provider as id, name and description; the loop variable is typed
        /// TransactProviderBase, so each element is cast to that class as it is enumerated.
        /// </summary>
        public List<WSTransactProvider> GetProviders(string token)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetProviders: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.GetProviders: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }

            List<WSTransactProvider> list = new List<WSTransactProvider>();
            foreach (TransactProviderBase pb in TransactServer.GetInstance().Providers)
            {
                list.Add(new WSTransactProvider(pb.Id, pb.Name, pb.Description));
            }
            return list;
        }

        /// <summary>
        /// Looks the provider up with the Guid indexer of Providers, whereas the other provider
        /// methods here use IndexOf followed by the positional indexer.
        /// </summary>
        public WSTransactProvider GetProvider(string token, Guid providerId)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetProvider: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.GetProvider: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }
            ITransactProvider pb = TransactServer.GetInstance().Providers[providerId];
            return new WSTransactProvider(pb.Id, pb.Name, pb.Description);
        }

        /// <summary>
        /// Reads the provider through the source's own Provider reference, so no lookup in
        /// Providers takes place.
        /// </summary>
        public WSTransactProvider GetProviderForSource(string token, Guid sourceId)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetProviderForSource: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.GetProviderForSource: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }
            ITransactSource source = TransactServer.GetInstance().Sources.GetById(sourceId);
            return new WSTransactProvider(source.Provider.Id, source.Provider.Name, source.Provider.Description);
        }

        /// <summary>
        /// Filters all sources by Provider.Id rather than asking the provider, so the result
        /// follows the order of the server's source collection.
        /// </summary>
        public List<WSTransactSource> GetSourcesForProvider(string token, Guid providerId)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetSourcesForProvider: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.GetSourcesForProvider: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }
            List<WSTransactSource> list = new List<WSTransactSource>();
            foreach (ITransactSource source in TransactServer.GetInstance().Sources)
            {
                if (source.Provider.Id == providerId)
                {
                    list.Add(new WSTransactSource(source.Id, source.Name, source.DaysToKeepTransactions, Guid.Empty));
                }
            }
            return list;
        }

        /// <summary>
        /// Returns id and name of each configuration the provider holds; their properties are
        /// fetched separately through GetPropertiesForConfiguration.
        /// </summary>
        public List<WSTransactConfiguration> GetConfigurationsForProvider(string token, Guid providerId)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetConfigurationsForProvider: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.GetConfigurationsForProvider: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }
            List<WSTransactConfiguration> list = new List<WSTransactConfiguration>();
            TransactServer server = TransactServer.GetInstance();
            ITransactProvider provider = server.Providers[server.Providers.IndexOf(providerId)];
            ITransactSourceConfigurations configurations = provider.Configurations;
            foreach (ITransactSourceConfiguration configuration in configurations)
            {
                list.Add(new WSTransactConfiguration(configuration.Id, configuration.Name));
            }
            return list;
        }

        /// <summary>
        /// Capture is only handled for providers whose runtime type derives from
        /// StreamInputProvider; IsSubclassOf is false for StreamInputProvider itself, so an
        /// instance of exactly that class also gets false. For a matching provider, the source
        /// found through IndexOf and the positional indexer is handed to StartCapture and its
        /// result returned.
        /// </summary>
        public bool StartCapture(string token, Guid providerId, Guid sourceId)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.StartCapture: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.StartCapture: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }

            TransactServer server = TransactServer.GetInstance();
            ITransactProvider provider = server.Providers[server.Providers.IndexOf(providerId)];
            if (provider.GetType().IsSubclassOf(typeof (StreamInputProvider)))
            {
                ITransactSource source = server.Sources[server.Sources.IndexOf(sourceId)];
                return ((StreamInputProvider) provider).StartCapture(source);
            }
            return false;
        }

        /// <summary>
        /// Stops capturing on a stream-input provider and returns the bytes it hands back; for any
        /// other provider the result is null rather than an empty array.
        /// </summary>
        public byte[] StopCapture(string token, Guid providerId)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.StopCapture: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.StopCapture: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }

            TransactServer server = TransactServer.GetInstance();
            ITransactProvider provider = server.Providers[server.Providers.IndexOf(providerId)];
            if (provider.GetType().IsSubclassOf(typeof (StreamInputProvider)))
            {
                return ((StreamInputProvider) provider).StopCapture();
            }
            return null;
        }

        /// <summary>
        /// Returns the provider's capture count, or 0 for providers that are not
        /// StreamInputProvider subclasses, so those cannot be told apart from a provider with
        /// nothing captured.
        /// </summary>
        public int GetCaptureCount(string token, Guid providerId)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetCaptureCount: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.GetCaptureCount: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }

            TransactServer server = TransactServer.GetInstance();
            ITransactProvider provider = server.Providers[server.Providers.IndexOf(providerId)];
            if (provider.GetType().IsSubclassOf(typeof (StreamInputProvider)))
            {
                return ((StreamInputProvider) provider).GetCaptureCount();
            }
            return 0;
        }

        /// <summary>
        /// Lets a stream-input provider turn the source's Properties into a NameValueCollection
        /// with MakePropertiesNameValue and returns its entries as WSTransactProperty pairs; other
        /// providers give an empty list rather than null.
        /// </summary>
        public List<WSTransactProperty> GetNameValueCollectionForSource(string token, Guid providerId, Guid sourceId)
        {
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetNameValueCollectionForSource: token=" + token);
            }
            if (!ValidateToken(token))
            {
                TransactLogger.LogDebug("WebService.GetNameValueCollectionForSource: token invalid");
                throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
            }
            List<WSTransactProperty> list = new List<WSTransactProperty>();

            TransactServer server = TransactServer.GetInstance();
            ITransactProvider provider = server.Providers[server.Providers.IndexOf(providerId)];
            if (provider.GetType().IsSubclassOf(typeof (StreamInputProvider)))
            {
                ITransactSource source = server.Sources[server.Sources.IndexOf(sourceId)];
                NameValueCollection nvc = ((StreamInputProvider) provider).MakePropertiesNameValue(source.Properties);

                foreach (string key in nvc.AllKeys)
                {
                    list.Add(new WSTransactProperty(key, nvc[key]));
                }
            }
            return list;
        }
    	#endregion Provider Related

    	#region Event Related
		
    	/// <summary>
    	/// Lists every event with its SearchType converted to its enum name by ToString, the text
    	/// CreateEvent and UpdateEvent parse back with Enum.Parse. The resulting count is logged
    	/// only when logging is on.
    	/// </summary>
    	public List<WSTransactEvent> GetEvents(string token)
    	{
			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.GetEvents: token=" + token);
			}
			if (!ValidateToken(token))
			{
				TransactLogger.LogDebug("WebService.GetEvents: token invalid");
				throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
			}
    		List<WSTransactEvent> retVal = new List<WSTransactEvent>();
    		foreach (ITransactEvent transactEvent in TransactServer.GetInstance().Events)
    		{
				retVal.Add(new WSTransactEvent(transactEvent.Id, transactEvent.Name, transactEvent.SearchString, transactEvent.SearchType.ToString(), transactEvent.EventString, transactEvent.CaseSensitive));
    		}
            if (_logWebservice)
            {
                TransactLogger.LogDebug("WebService.GetEvents: eventcount=" + retVal.Count);
            }
			return retVal;
    	}
		
		/// <summary>
		/// Uses Events.Find and returns null when no event has the id.
		/// </summary>
		public WSTransactEvent GetEvent(string token, Guid id)
		{
			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.GetEvent: token=" + token);
			}
			if (!ValidateToken(token))
			{
				TransactLogger.LogDebug("WebService.GetEvent: token invalid");
				throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
			}
			WSTransactEvent wsEvent = null;
        	ITransactEvent transactEvent = TransactServer.GetInstance().Events.Find(id);
			if (transactEvent != null)
			{
				wsEvent = new WSTransactEvent(transactEvent.Id, transactEvent.Name, transactEvent.SearchString, transactEvent.SearchType.ToString(), transactEvent.EventString, transactEvent.CaseSensitive);
			}
			return wsEvent;
		}

		/// <summary>
		/// Parses SearchType back into SearchTypes with Enum.Parse, which in this overload is
		/// case-sensitive and throws ArgumentException for text matching no member; only after that
		/// does InsertEvent run, so a bad search type creates nothing. The Id on eventObj is not
		/// passed on, and the server's new Guid is returned.
		/// </summary>
		public Guid CreateEvent(string token, WSTransactEvent eventObj)
		{
			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.CreateEvent: token=" + token);
			}
			if (!ValidateToken(token))
			{
				TransactLogger.LogDebug("WebService.CreateEvent: token invalid");
				throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
			}
			SearchTypes searchType = (SearchTypes)Enum.Parse(typeof(SearchTypes), eventObj.SearchType);
			Guid newId = ((IInternalTransactServer)TransactServer.GetInstance()).InsertEvent(eventObj.Name, eventObj.SearchString, searchType, eventObj.EventString, eventObj.CaseSensitive);
			return newId;
		}
		
		/// <summary>
		/// The event to change is picked by eventObj.Id; the search type is parsed as in
		/// CreateEvent before any change is made, and the server's bool result is returned.
		/// </summary>
		public bool UpdateEvent(string token, WSTransactEvent eventObj)
		{
			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.UpdateEvent: token=" + token);
			}
			if (!ValidateToken(token))
			{
				TransactLogger.LogDebug("WebService.UpdateEvent: token invalid");
				throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
			}
			SearchTypes searchType = (SearchTypes)Enum.Parse(typeof(SearchTypes), eventObj.SearchType);
			bool search = ((IInternalTransactServer)TransactServer.GetInstance()).UpdateEvent(eventObj.Id, eventObj.Name, eventObj.SearchString, searchType, eventObj.EventString, eventObj.CaseSensitive);
			return search;
		}
		
		/// <summary>
		/// Deletes the event by id through IInternalTransactServer.DeleteEvent and returns its
		/// result.
		/// </summary>
		public bool DeleteEvent(string token, Guid id)
		{
			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.DeleteEvent: token=" + token);
			}
			if (!ValidateToken(token))
			{
				TransactLogger.LogDebug("WebService.DeleteEvent: token invalid");
				throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
			}
			return ((IInternalTransactServer)TransactServer.GetInstance()).DeleteEvent(id);
		}
		
		/// <summary>
		/// Event groups are the server's EventConfigurations; each becomes a WSTransactEventGroup
		/// with CommType sent as its enum name, which CreateEventGroup and UpdateEventGroup read
		/// back from the Protocol field.
		/// </summary>
		public List<WSTransactEventGroup> GetEventGroups(string token)
		{
			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.GetEventGroups: token=" + token);
			}
			if (!ValidateToken(token))
			{
				TransactLogger.LogDebug("WebService.GetEventGroups: token invalid");
				throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
			}
    		List<WSTransactEventGroup> retVal = new List<WSTransactEventGroup>();
    		foreach (ITransactEventConfiguration transactEventConfiguration in TransactServer.GetInstance().EventConfigurations)
    		{
				retVal.Add(new WSTransactEventGroup(transactEventConfiguration.Id, transactEventConfiguration.Name, transactEventConfiguration.Host, transactEventConfiguration.Port, transactEventConfiguration.CommType.ToString(), transactEventConfiguration.EventGroupCombinationMatchDefinition, transactEventConfiguration.EventGroupCombinationMatchEventString));
    		}
			return retVal;
		}
		
		/// <summary>
		/// Returns null when EventConfigurations.Find finds no group with the id.
		/// </summary>
		public WSTransactEventGroup GetEventGroup(string token, Guid id)
		{
			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.GetEventGroup: token=" + token);
			}
			if (!ValidateToken(token))
			{
				TransactLogger.LogDebug("WebService.GetEventGroup: token invalid");
				throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
			}
			WSTransactEventGroup wsEventGroup = null;
        	ITransactEventConfiguration transactEventConfiguration = TransactServer.GetInstance().EventConfigurations.Find(id);
			if (transactEventConfiguration != null)
			{
				wsEventGroup = new WSTransactEventGroup(transactEventConfiguration.Id, transactEventConfiguration.Name, transactEventConfiguration.Host, transactEventConfiguration.Port, transactEventConfiguration.CommType.ToString(), transactEventConfiguration.EventGroupCombinationMatchDefinition, transactEventConfiguration.EventGroupCombinationMatchEventString);
			}
			return wsEventGroup;
		}

		/// <summary>
		/// Parses Protocol into CommTypes first, so an undefined name throws before anything is
		/// inserted. The supplied events are copied into a new TransactEvents collection, keeping
		/// each event's own Id and passing SearchType as the text received, and the group is
		/// inserted with them; the new group's Guid is returned.
		/// </summary>
		public Guid CreateEventGroup(string token, WSTransactEventGroup eventGroupObj, IList<WSTransactEvent> events)
		{
			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.CreateEventGroup: token=" + token);
			}
			if (!ValidateToken(token))
			{
				TransactLogger.LogDebug("WebService.CreateEventGroup: token invalid");
				throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
			}
			CommTypes commType = (CommTypes)Enum.Parse(typeof(CommTypes), eventGroupObj.Protocol);
			ITransactEvents transactEvents = new TransactEvents();
			foreach (WSTransactEvent transactEvent in events)
			{
				transactEvents.Add(new TransactEvent(transactEvent.Id, transactEvent.Name, transactEvent.SearchString, transactEvent.SearchType, transactEvent.EventString, transactEvent.CaseSensitive));
			}
			Guid newId = ((IInternalTransactServer)TransactServer.GetInstance()).InsertEventConfiguration(eventGroupObj.Name, eventGroupObj.Host, eventGroupObj.Port, commType, transactEvents, eventGroupObj.EventGroupCombinationMatchDefinition, eventGroupObj.EventGroupCombinationMatchEventString);
			return newId;
		}
		
		/// <summary>
		/// Builds the parsed protocol and the event collection the same way as CreateEventGroup and
		/// replaces the group picked by eventGroupObj.Id, returning the server's result.
		/// </summary>
		public bool UpdateEventGroup(string token, WSTransactEventGroup eventGroupObj, IList<WSTransactEvent> events)
		{
			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.UpdateEventGroup: token=" + token);
			}
			if (!ValidateToken(token))
			{
				TransactLogger.LogDebug("WebService.UpdateEventGroup: token invalid");
				throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
			}
			CommTypes commType = (CommTypes)Enum.Parse(typeof(CommTypes), eventGroupObj.Protocol);
			ITransactEvents transactEvents = new TransactEvents();
			foreach (WSTransactEvent transactEvent in events)
			{
				transactEvents.Add(new TransactEvent(transactEvent.Id, transactEvent.Name, transactEvent.SearchString, transactEvent.SearchType, transactEvent.EventString, transactEvent.CaseSensitive));
			}
			bool search = ((IInternalTransactServer)TransactServer.GetInstance()).UpdateEventConfiguration(eventGroupObj.Id, eventGroupObj.Name, eventGroupObj.Host, eventGroupObj.Port, commType, transactEvents, eventGroupObj.EventGroupCombinationMatchDefinition, eventGroupObj.EventGroupCombinationMatchEventString);
			return search;
		}
		
		/// <summary>
		/// Deletes the event group by id through DeleteEventConfiguration and returns its result.
		/// </summary>
		public bool DeleteEventGroup(string token, Guid id)
		{
			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.DeleteEventGroup: token=" + token);
			}
			if (!ValidateToken(token))
			{
				TransactLogger.LogDebug("WebService.DeleteEventGroup: token invalid");
				throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
			}
			return ((IInternalTransactServer)TransactServer.GetInstance()).DeleteEventConfiguration(id);
		}
		
		/// <summary>
		/// Reads the events held by one group and converts each the same way as GetEvents, search
		/// type included as its enum name.
		/// </summary>
		public List<WSTransactEvent> GetEventsForGroup(string token, Guid groupID)
		{
			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.GetEventsForGroup: token=" + token);
			}
			if (!ValidateToken(token))
			{
				TransactLogger.LogDebug("WebService.GetEventsForGroup: token invalid");
				throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
			}
        	ITransactEventConfiguration transactEventConfiguration = TransactServer.GetInstance().EventConfigurations.Find(groupID);
    		List<WSTransactEvent> retVal = new List<WSTransactEvent>();
    		foreach (ITransactEvent transactEvent in transactEventConfiguration.Events)
    		{
				retVal.Add(new WSTransactEvent(transactEvent.Id, transactEvent.Name, transactEvent.SearchString, transactEvent.SearchType.ToString(), transactEvent.EventString, transactEvent.CaseSensitive));
    		}
			return retVal;
		}
		
		/// <summary>
		/// Scans every group and every event inside it; a group is added once for each of its
		/// entries whose Id equals eventID. Example: groups A {e1, e2} and B {e2} with eventID e2
		/// give [A, B]; a group listing e2 twice would appear twice.
		/// </summary>
		public List<WSTransactEventGroup> GetGroupsForEvent(string token, Guid eventID)
		{
			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.GetGroupsForEvent: token=" + token + " eventID=" + eventID.ToString());
			}
			if (!ValidateToken(token))
			{
				TransactLogger.LogDebug("WebService.GetGroupsForEvent: token invalid");
				throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
			}
    		List<WSTransactEventGroup> retVal = new List<WSTransactEventGroup>();
    		foreach (ITransactEventConfiguration transactEventConfiguration in TransactServer.GetInstance().EventConfigurations)
    		{
        		foreach (ITransactEvent transactEvent in transactEventConfiguration.Events)
				{
					if (transactEvent.Id == eventID)
					{
						retVal.Add(new WSTransactEventGroup(transactEventConfiguration.Id, transactEventConfiguration.Name, transactEventConfiguration.Host, transactEventConfiguration.Port, transactEventConfiguration.CommType.ToString(), transactEventConfiguration.EventGroupCombinationMatchDefinition, transactEventConfiguration.EventGroupCombinationMatchEventString));
					}
				}
    		}
			return retVal;
		}
		
		/// <summary>
		/// Scans all sources and their EventConfigurations, skipping sources whose list is null,
		/// and adds a source once per matching group entry. This is the only method that fills the
		/// event group field of WSTransactSource, with the matched group id instead of Guid.Empty.
		/// </summary>
		public List<WSTransactSource> GetSourcesForGroup(string token, Guid groupID)
		{
			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.GetSourcesForGroup: token=" + token + " groupID=" + groupID.ToString());
			}
			if (!ValidateToken(token))
			{
				TransactLogger.LogDebug("WebService.GetSourcesForGroup: token invalid");
				throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
			}
    		List<WSTransactSource> retVal = new List<WSTransactSource>();
    		foreach (ITransactSource transactSource in TransactServer.GetInstance().Sources)
			{
				if (transactSource.EventConfigurations != null)
				{
					foreach (ITransactEventConfiguration configuration in transactSource.EventConfigurations)
					{
						if (configuration.Id.Equals(groupID))
						{
							retVal.Add(new WSTransactSource(transactSource.Id, transactSource.Name, transactSource.DaysToKeepTransactions, configuration.Id));
						}
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Returns the list from TransactServer.GetEventGroupIdsForSource directly, without copying
		/// it into a new list as GetMasters does.
		/// </summary>
		public List<Guid> GetEventGroupIdsForSource(string token, Guid sourceId)
		{
			if (_logWebservice)
			{
				TransactLogger.LogDebug("WebService.GetEventGroupIdsForSource: token=" + token + " sourceId=" + sourceId.ToString());
			}
			if (!ValidateToken(token))
			{
				TransactLogger.LogDebug("WebService.GetEventGroupIdsForSource: token invalid");
				throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
			}

			List<Guid> retVal = TransactServer.GetInstance().GetEventGroupIdsForSource(sourceId);
			return retVal;
		}
		#endregion Event Related

    	/// <summary>
    	/// Sits outside the regions and writes no debug lines, not even for an invalid token, but
    	/// applies the same token check; the event id, target host, port and transport go to the
    	/// server's SendGenericEvent and its result is returned.
    	/// </summary>
    	public bool SendGenericEvent(string token, Guid eventId, string host, int port, CommTypes commType)
    	{
    		if (!ValidateToken(token))
			{
				throw new FaultException<WSTransactFault>(new WSTransactFault(WSTransactFaultState.Token, token));
			}
    		return ((IInternalTransactServer) TransactServer.GetInstance()).SendGenericEvent(eventId, host, port, commType);
    	}

        #region Helpers

        /// <summary>
        /// The expected token is derived from this server's id alone: TransactId is formatted by
        /// Guid.ToString in its default 36-character hyphenated form, encoded as UTF-8 (36 bytes),
        /// hashed with MD5 into 16 bytes and Base64-encoded into 24 characters ending in "==". The
        /// comparison is an exact, case-sensitive string match, so a token in other case, without
        /// padding or with surrounding whitespace is rejected, as is null.
        /// </summary>
        private bool ValidateToken(string token)
        {
            string key = TransactGlobals.TransactId.ToString();
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] bytes = UTF8Encoding.UTF8.GetBytes(key);
            byte[] hash = md5.ComputeHash(bytes);
            // Clear releases the hash object's resources; the hash array keeps its bytes because
            // ComputeHash already returned them.
            md5.Clear();
            key = Convert.ToBase64String(hash);
            if (key == token)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only while the number of Running sources is below the limit. The limit is
        /// computed exactly as in GetMaxRunningSources: 1 for Undefined or Customer modes,
        /// otherwise the result of the Check licence call.
        /// </summary>
        private bool ValidateCLC()
        {
            int currentMax = 0;
            InstallationMode mode = TransactGlobals.GetInstallationMode(TransactGlobals.TransactLicense);
            if (mode == InstallationMode.Undefined || mode == InstallationMode.Customer)
            {
                currentMax = 1;
            }
            else
            {
                Check check = new Check();
                if (VersionConstants.CLCCheckStyle)
                {
                    string mac = check.getMac();
                    currentMax = check.CLCLicenseCheck(mac, TransactGlobals.TransactCLCLicense, VersionConstants.SerialCode);
                }
                else
                {
                    currentMax = check.LicensCheck(TransactGlobals.TransactCLCLicense, VersionConstants.SerialCode);
                }
            }

            // Counts only sources the server reports as Running; Suspended, Disabled and Undefined
            // ones do not count. Example: limit 4 with three Running and two Suspended gives count
            // 3, 3 < 4, true; a fourth Running source makes 4 >= 4, false.
            int count = 0;
            TransactServer server = TransactServer.GetInstance();
            foreach (ITransactSource source in server.Sources)
            {
                SourceState state = server.GetSourceState(source);
                if (state == SourceState.Running)
                {
                    count++;
                }
            }

            // A limit of 0 or below makes this false for every count, so no source can be resumed
            // and each newly created source is suspended.
            if (count >= currentMax)
            {
                return false;
            }
            return true;
        }

        #endregion Helpers

    }
}
