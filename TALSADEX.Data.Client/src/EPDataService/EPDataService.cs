namespace TALSADEX.Data.Client.EPDataService
{
    using System.Runtime.Serialization;
    using System;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DataFault", Namespace="http://epts.data.corp.example")]
    [System.SerializableAttribute()]
    public class DataFault : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MessageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.Dictionary<string, string> ValidationErrorsField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message {
            get {
                return this.MessageField;
            }
            set {
                if ((object.ReferenceEquals(this.MessageField, value) != true)) {
                    this.MessageField = value;
                    this.RaisePropertyChanged("Message");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.Dictionary<string, string> ValidationErrors {
            get {
                return this.ValidationErrorsField;
            }
            set {
                if ((object.ReferenceEquals(this.ValidationErrorsField, value) != true)) {
                    this.ValidationErrorsField = value;
                    this.RaisePropertyChanged("ValidationErrors");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GenericFault", Namespace="http://epts.data.corp.example")]
    [System.SerializableAttribute()]
    public class GenericFault : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MessageField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message {
            get {
                return this.MessageField;
            }
            set {
                if ((object.ReferenceEquals(this.MessageField, value) != true)) {
                    this.MessageField = value;
                    this.RaisePropertyChanged("Message");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

namespace TALSADEX.Data.Client.EPDataService
{
    using System.ServiceModel;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://epts.data.corp.example", ConfigurationName="EPDataService.EPDataService")]
    public interface EPDataService
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://epts.data.corp.example/EPDataService/GetProfiles", ReplyAction="http://epts.data.corp.example/EPDataService/GetProfilesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALSADEX.Data.Client.EPDataService.DataFault), Action="http://epts.data.corp.example/EPDataService/GetProfilesDataFaultFault", Name="DataFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALSADEX.Data.Client.EPDataService.GenericFault), Action="http://epts.data.corp.example/EPDataService/GetProfilesGenericFaultFault", Name="GenericFault")]
        System.Collections.Generic.List<TALSADEX.DataContracts.Profile> GetProfiles();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://epts.data.corp.example/EPDataService/GetProfileById", ReplyAction="http://epts.data.corp.example/EPDataService/GetProfileByIdResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALSADEX.Data.Client.EPDataService.DataFault), Action="http://epts.data.corp.example/EPDataService/GetProfileByIdDataFaultFault", Name="DataFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALSADEX.Data.Client.EPDataService.GenericFault), Action="http://epts.data.corp.example/EPDataService/GetProfileByIdGenericFaultFault", Name="GenericFault")]
        TALSADEX.DataContracts.Profile GetProfileById(long id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://epts.data.corp.example/EPDataService/AddProfile", ReplyAction="http://epts.data.corp.example/EPDataService/AddProfileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALSADEX.Data.Client.EPDataService.DataFault), Action="http://epts.data.corp.example/EPDataService/AddProfileDataFaultFault", Name="DataFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALSADEX.Data.Client.EPDataService.GenericFault), Action="http://epts.data.corp.example/EPDataService/AddProfileGenericFaultFault", Name="GenericFault")]
        long AddProfile(TALSADEX.DataContracts.Profile profile);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://epts.data.corp.example/EPDataService/DeleteProfile", ReplyAction="http://epts.data.corp.example/EPDataService/DeleteProfileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALSADEX.Data.Client.EPDataService.DataFault), Action="http://epts.data.corp.example/EPDataService/DeleteProfileDataFaultFault", Name="DataFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALSADEX.Data.Client.EPDataService.GenericFault), Action="http://epts.data.corp.example/EPDataService/DeleteProfileGenericFaultFault", Name="GenericFault")]
        bool DeleteProfile(long id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://epts.data.corp.example/EPDataService/UpdateProfile", ReplyAction="http://epts.data.corp.example/EPDataService/UpdateProfileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALSADEX.Data.Client.EPDataService.DataFault), Action="http://epts.data.corp.example/EPDataService/UpdateProfileDataFaultFault", Name="DataFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALSADEX.Data.Client.EPDataService.GenericFault), Action="http://epts.data.corp.example/EPDataService/UpdateProfileGenericFaultFault", Name="GenericFault")]
        bool UpdateProfile(TALSADEX.DataContracts.Profile profile);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://epts.data.corp.example/EPDataService/GetLookupList", ReplyAction="http://epts.data.corp.example/EPDataService/GetLookupListResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALSADEX.Data.Client.EPDataService.GenericFault), Action="http://epts.data.corp.example/EPDataService/GetLookupListGenericFaultFault", Name="GenericFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALSADEX.Data.Client.EPDataService.DataFault), Action="http://epts.data.corp.example/EPDataService/GetLookupListDataFaultFault", Name="DataFault")]
        System.Collections.Generic.List<TALSADEX.DataContracts.Lookup> GetLookupList(TALSADEX.DataContracts.LookupType lookupType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://epts.data.corp.example/EPDataService/AddActionResult", ReplyAction="http://epts.data.corp.example/EPDataService/AddActionResultResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALSADEX.Data.Client.EPDataService.GenericFault), Action="http://epts.data.corp.example/EPDataService/AddActionResultGenericFaultFault", Name="GenericFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALSADEX.Data.Client.EPDataService.DataFault), Action="http://epts.data.corp.example/EPDataService/AddActionResultDataFaultFault", Name="DataFault")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TALSADEX.DataContracts.PrismRequestedAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TALSADEX.DataContracts.PrismVerifySNPNAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TALSADEX.DataContracts.DragonRequestedAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TALSADEX.DataContracts.ConverterRequestedAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TALSADEX.DataContracts.BarcodeRequestedAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TALSADEX.DataContracts.BarcodeToFileAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TALSADEX.DataContracts.BarcodeToScreenAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TALSADEX.DataContracts.RssBarcode))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TALSADEX.DataContracts.EmailRequestedAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TALSADEX.DataContracts.DigitalInstructionsAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TALSADEX.DataContracts.SaveTextReportAction))]
        long AddActionResult(TALSADEX.DataContracts.ActionResult actionResult);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://epts.data.corp.example/EPDataService/GetFailedActions", ReplyAction="http://epts.data.corp.example/EPDataService/GetFailedActionsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALSADEX.Data.Client.EPDataService.GenericFault), Action="http://epts.data.corp.example/EPDataService/GetFailedActionsGenericFaultFault", Name="GenericFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALSADEX.Data.Client.EPDataService.DataFault), Action="http://epts.data.corp.example/EPDataService/GetFailedActionsDataFaultFault", Name="DataFault")]
        System.Collections.Generic.List<TALSADEX.DataContracts.ActionResult> GetFailedActions(System.Nullable<System.DateTime> startDate, System.Nullable<System.DateTime> endDate);

        [System.ServiceModel.OperationContractAttribute(Action = "http://epts.data.corp.example/EPDataService/GetFastRetestPolicy", ReplyAction = "http://epts.data.corp.example/EPDataService/GetFastRetestPolicyResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALSADEX.Data.Client.EPDataService.GenericFault), Action = "http://epts.data.corp.example/EPDataService/GetFastRetestPolicyGenericFaultFault", Name = "GenericFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALSADEX.Data.Client.EPDataService.DataFault), Action = "http://epts.data.corp.example/EPDataService/GetFastRetestPolicyDataFaultFault", Name = "DataFault")]
        TALSADEX.DataContracts.FastRetestPolicy GetFastRetestPolicy(string databaseName, string partition);

        [System.ServiceModel.OperationContractAttribute(Action = "http://epts.data.corp.example/EPDataService/AddOrUpdateFastRetestPolicy", ReplyAction = "http://epts.data.corp.example/EPDataService/AddOrUpdateFastRetestPolicyResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALSADEX.Data.Client.EPDataService.GenericFault), Action = "http://epts.data.corp.example/EPDataService/AddOrUpdateFastRetestPolicyGenericFaultFault", Name = "GenericFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALSADEX.Data.Client.EPDataService.DataFault), Action = "http://epts.data.corp.example/EPDataService/AddOrUpdateFastRetestPolicyDataFaultFault", Name = "DataFault")]
        long AddOrUpdateFastRetestPolicy(TALSADEX.DataContracts.FastRetestPolicy fastRetestPolicy);

        [System.ServiceModel.OperationContractAttribute(Action = "http://epts.data.corp.example/EPDataService/SavePluginData", ReplyAction = "http://epts.data.corp.example/EPDataService/SavePluginDataResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALSADEX.Data.Client.EPDataService.GenericFault), Action = "http://epts.data.corp.example/EPDataService/SavePluginDataGenericFaultFault", Name = "GenericFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALSADEX.Data.Client.EPDataService.DataFault), Action = "http://epts.data.corp.example/EPDataService/SavePluginDataDataFaultFault", Name = "DataFault")]
        bool SavePluginData(string serialNumber, string partNumber, string data);

        [System.ServiceModel.OperationContractAttribute(Action = "http://epts.data.corp.example/EPDataService/GetPluginData", ReplyAction = "http://epts.data.corp.example/EPDataService/GetPluginDataResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALSADEX.Data.Client.EPDataService.GenericFault), Action = "http://epts.data.corp.example/EPDataService/GetPluginDataGenericFaultFault", Name = "GenericFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(TALSADEX.Data.Client.EPDataService.DataFault), Action = "http://epts.data.corp.example/EPDataService/GetPluginDataDataFaultFault", Name = "DataFault")]
        string GetPluginData(string serialNumber, string partNumber);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class EPDataServiceClient : System.ServiceModel.ClientBase<TALSADEX.Data.Client.EPDataService.EPDataService>, TALSADEX.Data.Client.EPDataService.EPDataService {
        
        public EPDataServiceClient() {
        }
        
        public EPDataServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public EPDataServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public EPDataServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public EPDataServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.Collections.Generic.List<TALSADEX.DataContracts.Profile> GetProfiles() {
            return base.Channel.GetProfiles();
        }
        
        public TALSADEX.DataContracts.Profile GetProfileById(long id) {
            return base.Channel.GetProfileById(id);
        }
        
        public long AddProfile(TALSADEX.DataContracts.Profile profile) {
            return base.Channel.AddProfile(profile);
        }
        
        public bool DeleteProfile(long id) {
            return base.Channel.DeleteProfile(id);
        }
        
        public bool UpdateProfile(TALSADEX.DataContracts.Profile profile) {
            return base.Channel.UpdateProfile(profile);
        }
        
        public System.Collections.Generic.List<TALSADEX.DataContracts.Lookup> GetLookupList(TALSADEX.DataContracts.LookupType lookupType) {
            return base.Channel.GetLookupList(lookupType);
        }
        
        public long AddActionResult(TALSADEX.DataContracts.ActionResult actionResult) {
            return base.Channel.AddActionResult(actionResult);
        }
        
        public System.Collections.Generic.List<TALSADEX.DataContracts.ActionResult> GetFailedActions(System.Nullable<System.DateTime> startDate, System.Nullable<System.DateTime> endDate) {
            return base.Channel.GetFailedActions(startDate, endDate);
        }

        public TALSADEX.DataContracts.FastRetestPolicy GetFastRetestPolicy(string databaseName, string partition)
        {
            return base.Channel.GetFastRetestPolicy(databaseName, partition);
        }

        public long AddOrUpdateFastRetestPolicy(TALSADEX.DataContracts.FastRetestPolicy fastRetestPolicy)
        {
            return base.Channel.AddOrUpdateFastRetestPolicy(fastRetestPolicy);
        }

        public bool SavePluginData(string serialNumber, string partNumber, string data)
        {
            return base.Channel.SavePluginData(serialNumber, partNumber, data);
        }

        public string GetPluginData(string serialNumber, string partNumber)
        {
            return base.Channel.GetPluginData(serialNumber, partNumber);
        }
    }
}

namespace TALSADEX.Data.Client.EPDataService {
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://epts.data.corp.example", ConfigurationName="EPDataService.EPStatus")]
    public interface EPStatus {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://epts.data.corp.example/EPStatus/IsAlive", ReplyAction="http://epts.data.corp.example/EPStatus/IsAliveResponse")]
        bool IsAlive();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://epts.data.corp.example/EPStatus/GetServiceStatus", ReplyAction="http://epts.data.corp.example/EPStatus/GetServiceStatusResponse")]
        TALSADEX.DataContracts.ServiceStatus GetServiceStatus();
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class EPStatusClient : System.ServiceModel.ClientBase<EPStatus>, EPStatus {
        
        public EPStatusClient() {
        }
        
        public EPStatusClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public EPStatusClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public EPStatusClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public EPStatusClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public bool IsAlive() {
            return base.Channel.IsAlive();
        }
        
        public TALSADEX.DataContracts.ServiceStatus GetServiceStatus() {
            return base.Channel.GetServiceStatus();
        }
    }
}
