namespace TALSADEX.TRS.Client {
    
    
    public struct AsBuildsItemTS
    {
        public string MaterialNumber;

        public string SerialNumber;

        public string SFC;

        public string BatchNumber;

        public string Quantity;

        public string SpecialChars;
    }

    public struct CharacteristicTS
    {
        public string Result;

        public string DefectCode;

        public string DefectDescription;

        public string ShortText;

        public string LongText;

        public string AdditionalInformation;

        public string TestPosition;

        public string TestStationId;

        public string EquipmentId;
    }
    public struct ScanDataStruct {
        public string Name;

        public string ScannedValue;
        
    }
}


namespace TALSADEX.TRS.Client.TRSClient {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://services.data.example", ConfigurationName="TRSClient.EPStatus")]
    public interface EPStatus {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://services.data.example/EPStatus/IsAlive", ReplyAction="http://services.data.example/EPStatus/IsAliveResponse")]
        bool IsAlive();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://services.data.example/EPStatus/GetServiceStatus", ReplyAction="http://services.data.example/EPStatus/GetServiceStatusResponse")]
        TALSADEX.DataContracts.ServiceStatus GetServiceStatus();
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class EPStatusClient : System.ServiceModel.ClientBase<EPStatus>, EPStatus {
        
        public EPStatusClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="TRSClient.IOperatorInterface", CallbackContract=typeof(IOperatorInterfaceCallback))]
    public interface IOperatorInterface {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IOperatorInterface/Handshake")]
        void Handshake(string caller);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IOperatorInterface/MenuCommand")]
        void MenuCommand(string command);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IOperatorInterfaceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IOperatorInterface/CallMethod")]
        void CallMethod(string methodName, string parameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOperatorInterface/IsSequenceRunning", ReplyAction="http://tempuri.org/IOperatorInterface/IsSequenceRunningResponse")]
        bool IsSequenceRunning();
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class OperatorInterfaceClient : System.ServiceModel.DuplexClientBase<IOperatorInterface>, IOperatorInterface {
        
        public OperatorInterfaceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }
        
        public OperatorInterfaceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public void Handshake(string caller) {
            base.Channel.Handshake(caller);
        }
        
        public void MenuCommand(string command) {
            base.Channel.MenuCommand(command);
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Level", Namespace="http://schemas.datacontract.org/2004/07/log4net.Core")]
    public class Level : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string m_levelDisplayNameField;
        
        private string m_levelNameField;
        
        private int m_levelValueField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string m_levelDisplayName {
            get {
                return this.m_levelDisplayNameField;
            }
            set {
                if ((object.ReferenceEquals(this.m_levelDisplayNameField, value) != true)) {
                    this.m_levelDisplayNameField = value;
                    this.RaisePropertyChanged("m_levelDisplayName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string m_levelName {
            get {
                return this.m_levelNameField;
            }
            set {
                if ((object.ReferenceEquals(this.m_levelNameField, value) != true)) {
                    this.m_levelNameField = value;
                    this.RaisePropertyChanged("m_levelName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int m_levelValue {
            get {
                return this.m_levelValueField;
            }
            set {
                if ((this.m_levelValueField.Equals(value) != true)) {
                    this.m_levelValueField = value;
                    this.RaisePropertyChanged("m_levelValue");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="TRSClient.ITestInfoService", CallbackContract=typeof(ITestInfoServiceCallback))]
    public interface ITestInfoService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITestInfoService/ProcessTestInfo", ReplyAction="http://tempuri.org/ITestInfoService/ProcessTestInfoResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataContracts.PrismRequestedAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataContracts.PrismVerifySNPNAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataContracts.DragonRequestedAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataContracts.ConverterRequestedAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataContracts.BarcodeRequestedAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataContracts.BarcodeToFileAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataContracts.BarcodeToScreenAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataContracts.RssBarcode))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataContracts.EmailRequestedAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataContracts.DigitalInstructionsAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataContracts.SaveTextReportAction))]
        void ProcessTestInfo(DataContracts.RequestedAction requestedAction, string sessionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITestInfoService/ProcessScannedData", ReplyAction="http://tempuri.org/ITestInfoService/ProcessScannedDataResponse")]
        void ProcessScannedData(string barcodeData);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ITestInfoService/SubscribeToDataEntry")]
        void SubscribeToDataEntry(string keyName);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ITestInfoService/UnsubscribeFromDataEntry")]
        void UnsubscribeFromDataEntry(string keyName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITestInfoService/SetParseProfile", ReplyAction="http://tempuri.org/ITestInfoService/SetParseProfileResponse")]
        void SetParseProfile(string parseProfilePath);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITestInfoService/GetStoredScanData", ReplyAction="http://tempuri.org/ITestInfoService/GetStoredScanDataResponse")]
        System.Collections.Generic.Dictionary<string, string> GetStoredScanData();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITestInfoService/IsAlive", ReplyAction="http://tempuri.org/ITestInfoService/IsAliveResponse")]
        bool IsAlive();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITestInfoService/MoveWindowToFront", ReplyAction="http://tempuri.org/ITestInfoService/MoveWindowToFrontResponse")]
        void MoveWindowToFront();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ITestInfoService/ReportMessage")]
        void ReportMessage(string message);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ITestInfoService/LogMessage")]
        void LogMessage(string level, string message);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface ITestInfoServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ITestInfoService/Notify")]
        void Notify();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ITestInfoService/NotifyScan")]
        void NotifyScan(System.Collections.Generic.Dictionary<string, string> data);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ITestInfoService/NotifyAction")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataContracts.PrismRequestedAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataContracts.PrismVerifySNPNAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataContracts.DragonRequestedAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataContracts.ConverterRequestedAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataContracts.BarcodeRequestedAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataContracts.BarcodeToFileAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataContracts.BarcodeToScreenAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataContracts.RssBarcode))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataContracts.EmailRequestedAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataContracts.DigitalInstructionsAction))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DataContracts.SaveTextReportAction))]
        void NotifyAction(DataContracts.ActionResult result);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class TestInfoServiceClient : System.ServiceModel.DuplexClientBase<ITestInfoService>, ITestInfoService {
        
        public TestInfoServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        public TestInfoServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }
        
        public TestInfoServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public TestInfoServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public TestInfoServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public void ProcessTestInfo(TALSADEX.DataContracts.RequestedAction requestedAction, string sessionId) {
            base.Channel.ProcessTestInfo(requestedAction, sessionId);
        }
        
        public void ProcessScannedData(string barcodeData) {
            base.Channel.ProcessScannedData(barcodeData);
        }
        
        public void SubscribeToDataEntry(string keyName) {
            base.Channel.SubscribeToDataEntry(keyName);
        }
        
        public void UnsubscribeFromDataEntry(string keyName) {
            base.Channel.UnsubscribeFromDataEntry(keyName);
        }
        
        public void SetParseProfile(string parseProfilePath) {
            base.Channel.SetParseProfile(parseProfilePath);
        }
        
        public System.Collections.Generic.Dictionary<string, string> GetStoredScanData() {
            return base.Channel.GetStoredScanData();
        }
        
        public bool IsAlive() {
            return base.Channel.IsAlive();
        }
        
        public void MoveWindowToFront() {
            base.Channel.MoveWindowToFront();
        }
        
        public void ReportMessage(string message) {
            base.Channel.ReportMessage(message);
        }
        
        public void LogMessage(string level, string message) {
            base.Channel.LogMessage(level, message);
        }
    }
}
