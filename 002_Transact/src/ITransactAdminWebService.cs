[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(ConfigurationName="ITransactAdminWebService")]
public interface ITransactAdminWebService {

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetEventGroupIdsForSource", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetEventGroupIdsForSourceResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetEventGroupIdsForSourceWSTransactFaultFa" +
        "ult", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    System.Guid[] GetEventGroupIdsForSource(string token, System.Guid sourceId);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/SendGenericEvent", ReplyAction="http://tempuri.org/ITransactAdminWebService/SendGenericEventResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/SendGenericEventWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    bool SendGenericEvent(string token, System.Guid eventId, string host, int port, VideoOS.Transact.CommTypes commType);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/UpdateConfiguration", ReplyAction="http://tempuri.org/ITransactAdminWebService/UpdateConfigurationResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/UpdateConfigurationWSTransactFaultFau" +
        "lt", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    bool UpdateConfiguration(string token, System.Guid configurationId, string name, VideoOS.Transact.Webservice.WSTransactProperty[] properties);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/DeleteConfiguration", ReplyAction="http://tempuri.org/ITransactAdminWebService/DeleteConfigurationResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/DeleteConfigurationWSTransactFaultFaul" +
        "t", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    bool DeleteConfiguration(string token, System.Guid configurationId);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetConfiguration", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetConfigurationResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetConfigurationWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    VideoOS.Transact.Webservice.WSTransactConfiguration GetConfiguration(string token, System.Guid sourceId);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetPropertiesForConfiguration", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetPropertiesForConfigurationResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetPropertiesForConfigurationWSTransa" +
        "ctFaultFault", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    VideoOS.Transact.Webservice.WSTransactProperty[] GetPropertiesForConfiguration(string token, System.Guid providerId, System.Guid configurationId);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/SetPropertiesForConfiguration", ReplyAction="http://tempuri.org/ITransactAdminWebService/SetPropertiesForConfigurationRespon" +
        "se")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/SetPropertiesForConfigurationWSTransac" +
        "tFaultFault", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    bool SetPropertiesForConfiguration(string token, System.Guid configurationId, VideoOS.Transact.Webservice.WSTransactProperty[] properties);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetSourcesForConfiguration", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetSourcesForConfigurationResponse" +
        "")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetSourcesForConfigurationWSTrans" +
        "actFaultFault", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    VideoOS.Transact.Webservice.WSTransactSource[] GetSourcesForConfiguration(string token, System.Guid configurationId);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetProviders", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetProvidersResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetProvidersWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    VideoOS.Transact.Webservice.WSTransactProvider[] GetProviders(string token);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetProvider", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetProviderResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetProviderWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    VideoOS.Transact.Webservice.WSTransactProvider GetProvider(string token, System.Guid providerId);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetProviderForSource", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetProviderForSourceResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetProviderForSourceWSTransactFaul" +
        "tFault", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    VideoOS.Transact.Webservice.WSTransactProvider GetProviderForSource(string token, System.Guid sourceId);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetSourcesForProvider", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetSourcesForProviderResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetSourcesForProviderWSTransactFa" +
        "ultFault", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    VideoOS.Transact.Webservice.WSTransactSource[] GetSourcesForProvider(string token, System.Guid providerId);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetConfigurationsForProvider", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetConfigurationsForProviderRespo" +
        "nse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetConfigurationsForProviderWSTra" +
        "nsactFaultFault", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    VideoOS.Transact.Webservice.WSTransactConfiguration[] GetConfigurationsForProvider(string token, System.Guid providerId);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/StartCapture", ReplyAction="http://tempuri.org/ITransactAdminWebService/StartCaptureResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/StartCaptureWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    bool StartCapture(string token, System.Guid providerId, System.Guid sourceId);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/StopCapture", ReplyAction="http://tempuri.org/ITransactAdminWebService/StopCaptureResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/StopCaptureWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    byte[] StopCapture(string token, System.Guid providerId);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetCaptureCount", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetCaptureCountResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetCaptureCountWSTransactFaultFaul" +
        "t", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    int GetCaptureCount(string token, System.Guid providerId);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetNameValueCollectionForSource", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetNameValueCollectionForSourceRespons" +
        "e")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetNameValueCollectionForSourceWSTran" +
        "sactFaultFault", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    VideoOS.Transact.Webservice.WSTransactProperty[] GetNameValueCollectionForSource(string token, System.Guid providerId, System.Guid sourceId);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetEvents", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetEventsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetEventsWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    VideoOS.Transact.Webservice.WSTransactEvent[] GetEvents(string token);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetEvent", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetEventResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetEventWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    VideoOS.Transact.Webservice.WSTransactEvent GetEvent(string token, System.Guid id);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/CreateEvent", ReplyAction="http://tempuri.org/ITransactAdminWebService/CreateEventResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/CreateEventWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    System.Guid CreateEvent(string token, VideoOS.Transact.Webservice.WSTransactEvent eventObj);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/UpdateEvent", ReplyAction="http://tempuri.org/ITransactAdminWebService/UpdateEventResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/UpdateEventWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    bool UpdateEvent(string token, VideoOS.Transact.Webservice.WSTransactEvent eventObj);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/DeleteEvent", ReplyAction="http://tempuri.org/ITransactAdminWebService/DeleteEventResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/DeleteEventWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    bool DeleteEvent(string token, System.Guid id);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetEventGroups", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetEventGroupsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetEventGroupsWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    VideoOS.Transact.Webservice.WSTransactEventGroup[] GetEventGroups(string token);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetEventGroup", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetEventGroupResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetEventGroupWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    VideoOS.Transact.Webservice.WSTransactEventGroup GetEventGroup(string token, System.Guid id);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/CreateEventGroup", ReplyAction="http://tempuri.org/ITransactAdminWebService/CreateEventGroupResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/CreateEventGroupWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    System.Guid CreateEventGroup(string token, VideoOS.Transact.Webservice.WSTransactEventGroup eventGroupObj, VideoOS.Transact.Webservice.WSTransactEvent[] events);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/UpdateEventGroup", ReplyAction="http://tempuri.org/ITransactAdminWebService/UpdateEventGroupResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/UpdateEventGroupWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    bool UpdateEventGroup(string token, VideoOS.Transact.Webservice.WSTransactEventGroup eventGroupObj, VideoOS.Transact.Webservice.WSTransactEvent[] events);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/DeleteEventGroup", ReplyAction="http://tempuri.org/ITransactAdminWebService/DeleteEventGroupResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/DeleteEventGroupWSTransactFaultFaul" +
        "t", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    bool DeleteEventGroup(string token, System.Guid id);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetEventsForGroup", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetEventsForGroupResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetEventsForGroupWSTransactFaultFaul" +
        "t", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    VideoOS.Transact.Webservice.WSTransactEvent[] GetEventsForGroup(string token, System.Guid groupID);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetGroupsForEvent", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetGroupsForEventResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetGroupsForEventWSTransactFaultFaul" +
        "t", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    VideoOS.Transact.Webservice.WSTransactEventGroup[] GetGroupsForEvent(string token, System.Guid eventID);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetSourcesForGroup", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetSourcesForGroupResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetSourcesForGroupWSTransactFaultF" +
        "ault", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    VideoOS.Transact.Webservice.WSTransactSource[] GetSourcesForGroup(string token, System.Guid groupID);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetId", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetIdResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetIdWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    System.Guid GetId();

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetMac", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetMacResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetMacWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    string GetMac(string token);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetSLC", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetSLCResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetSLCWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    string GetSLC(string token);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/SetSLC", ReplyAction="http://tempuri.org/ITransactAdminWebService/SetSLCResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/SetSLCWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    bool SetSLC(string token, string slc);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetCLK", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetCLKResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetCLKWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    string GetCLK(string token);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/SetCLK", ReplyAction="http://tempuri.org/ITransactAdminWebService/SetCLKResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/SetCLKWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    bool SetCLK(string token, string clk);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetMaxRunningSources", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetMaxRunningSourcesResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetMaxRunningSourcesWSTransactFaul" +
        "tFault", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    int GetMaxRunningSources(string token);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetConnectionData", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetConnectionDataResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetConnectionDataWSTransactFaultF" +
        "ault", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    VideoOS.Transact.Webservice.WSTransactConnectionData GetConnectionData(string token);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/SetConnectionData", ReplyAction="http://tempuri.org/ITransactAdminWebService/SetConnectionDataResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/SetConnectionDataWSTransactFaul" +
        "tFault", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    bool SetConnectionData(string token, VideoOS.Transact.Webservice.WSTransactConnectionData connectionData);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/RemoveConnectionData", ReplyAction="http://tempuri.org/ITransactAdminWebService/RemoveConnectionDataResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/RemoveConnectionDataWSTransactFaul" +
        "tFault", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    bool RemoveConnectionData(string token, System.Guid id);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetMasters", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetMastersResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetMastersWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    VideoOS.Transact.Webservice.WSTransactConnectionData[] GetMasters(string token);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/CreateMaster", ReplyAction="http://tempuri.org/ITransactAdminWebService/CreateMasterResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/CreateMasterWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    bool CreateMaster(string token, VideoOS.Transact.Webservice.WSTransactConnectionData data);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/DeleteMaster", ReplyAction="http://tempuri.org/ITransactAdminWebService/DeleteMasterResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/DeleteMasterWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    bool DeleteMaster(string token, VideoOS.Transact.Webservice.WSTransactConnectionData data);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetDaysToKeepTransactions", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetDaysToKeepTransactionsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetDaysToKeepTransactionsWSTransa" +
        "ctFaultFault", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    int GetDaysToKeepTransactions(string token);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/SetDaysToKeepTransactions", ReplyAction="http://tempuri.org/ITransactAdminWebService/SetDaysToKeepTransactionsResponse" +
        "")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/SetDaysToKeepTransactionsWSTrans" +
        "actFaultFault", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    bool SetDaysToKeepTransactions(string token, int days);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetSources", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetSourcesResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetSourcesWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    VideoOS.Transact.Webservice.WSTransactSource[] GetSources(string token);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetSource", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetSourceResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetSourceWSTransactFaultFault" +
        "", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    VideoOS.Transact.Webservice.WSTransactSource GetSource(string token, System.Guid sourceId);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetSourceState", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetSourceStateResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetSourceStateWSTransactFaultFaul" +
        "t", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    VideoOS.Transact.Webservice.WSTransactSourceState GetSourceState(string token, System.Guid sourceId);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/SuspendSource", ReplyAction="http://tempuri.org/ITransactAdminWebService/SuspendSourceResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/SuspendSourceWSTransactFaultFa" +
        "ult", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    bool SuspendSource(string token, System.Guid sourceId);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/ResumeSource", ReplyAction="http://tempuri.org/ITransactAdminWebService/ResumeSourceResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/ResumeSourceWSTransactFaultFau" +
        "lt", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    bool ResumeSource(string token, System.Guid sourceId);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/CreateSource", ReplyAction="http://tempuri.org/ITransactAdminWebService/CreateSourceResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/CreateSourceWSTransactFaultFaul" +
        "t", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    System.Guid CreateSource(string token, System.Guid providerId, string name, System.Guid configurationId, int daysToKeepTransactions, System.Guid eventConfigurationId, VideoOS.Transact.Webservice.WSTransactProperty[] properties);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/CreateSource2", ReplyAction="http://tempuri.org/ITransactAdminWebService/CreateSource2Response")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/CreateSource2WSTransactFault" +
        "Fault", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    System.Guid CreateSource2(string token, System.Guid providerId, string name, System.Guid configurationId, int daysToKeepTransactions, System.Guid[] eventGroupIds, VideoOS.Transact.Webservice.WSTransactProperty[] properties);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/UpdateSource", ReplyAction="http://tempuri.org/ITransactAdminWebService/UpdateSourceResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/UpdateSourceWSTransactFaultF" +
        "ault", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    bool UpdateSource(string token, System.Guid sourceId, string name, System.Guid configurationId, int daysToKeepTransactions, System.Guid eventConfigurationId, VideoOS.Transact.Webservice.WSTransactProperty[] properties);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/UpdateSource2", ReplyAction="http://tempuri.org/ITransactAdminWebService/UpdateSource2Response")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/UpdateSource2WSTransactFaultFa" +
        "ult", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    bool UpdateSource2(string token, System.Guid sourceId, string name, System.Guid configurationId, int daysToKeepTransactions, System.Guid[] eventGroupIds, VideoOS.Transact.Webservice.WSTransactProperty[] properties);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/DeleteSource", ReplyAction="http://tempuri.org/ITransactAdminWebService/DeleteSourceResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/DeleteSourceWSTransactFaultFaul" +
        "t", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    bool DeleteSource(string token, System.Guid sourceId);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/GetPropertiesForSource", ReplyAction="http://tempuri.org/ITransactAdminWebService/GetPropertiesForSourceResponse" +
        "")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/GetPropertiesForSourceWSTrans" +
        "actFaultFault", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    VideoOS.Transact.Webservice.WSTransactProperty[] GetPropertiesForSource(string token, System.Guid sourceId);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/SetPropertiesForSource", ReplyAction="http://tempuri.org/ITransactAdminWebService/SetPropertiesForSourceResponse" +
        "")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/SetPropertiesForSourceWSTrans" +
        "actFaultFault", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    bool SetPropertiesForSource(string token, System.Guid sourceId, VideoOS.Transact.Webservice.WSTransactProperty[] properties);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITransactAdminWebService/CreateConfiguration", ReplyAction="http://tempuri.org/ITransactAdminWebService/CreateConfigurationResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(VideoOS.Transact.Webservice.WSTransactFault), Action="http://tempuri.org/ITransactAdminWebService/CreateConfigurationWSTransactFau" +
        "ltFault", Name="WSTransactFault", Namespace="http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
    System.Guid CreateConfiguration(string token, System.Guid providerId, string name, VideoOS.Transact.Webservice.WSTransactProperty[] properties);
}
