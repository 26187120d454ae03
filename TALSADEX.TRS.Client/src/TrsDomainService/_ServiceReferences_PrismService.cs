namespace TALSADEX.TRS.Client.TrsDomainService
{
    using System;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class PrismServiceClient : System.ServiceModel.ClientBase<IPrismService>, IPrismService
    {
        public PrismServiceClient()
        {
        }

        public PrismServiceClient(string endpointConfigurationName) :
                base(endpointConfigurationName)
        {
        }

        public PrismServiceClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public PrismServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public PrismServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        public TALSADEX.DataContracts.Prism.GenericResponse VerifySNPN(string partNumber, string serialNumber, string operatorId, string operatorPassword)
        {
            return base.Channel.VerifySNPN(partNumber, serialNumber, operatorId, operatorPassword);
        }

        public System.Collections.Generic.List<TALSADEX.DataContracts.Prism.OperationItem> GetWorkList(string partNumber, string serialNumber, string operatorId, string operatorPassword)
        {
            return base.Channel.GetWorkList(partNumber, serialNumber, operatorId, operatorPassword);
        }

        public TALSADEX.DataContracts.Prism.GetOperationDetailsResponse GetOperationDetails(string partNumber, string serialNumber, string orderNumber, string operatorId, string operatorPassword)
        {
            return base.Channel.GetOperationDetails(partNumber, serialNumber, orderNumber, operatorId, operatorPassword);
        }

        public TALSADEX.DataContracts.Prism.GetStartableOperationsResponse GetStartableOperations(string partNumber, string serialNumber, string operatorId, string operatorPassword)
        {
            return base.Channel.GetStartableOperations(partNumber, serialNumber, operatorId, operatorPassword);
        }

        public TALSADEX.DataContracts.Prism.StartOperationResponse StartOperation(string partNumber, string serialNumber, string orderNumber, int operationNumber, string operatorId, string operatorPassword)
        {
            return base.Channel.StartOperation(partNumber, serialNumber, orderNumber, operationNumber, operatorId, operatorPassword);
        }

        public TALSADEX.DataContracts.Prism.GenericResponse RecordInspectionCharacteristic(string partNumber, string serialNumber, string orderNumber, int operationNumber, System.Collections.Generic.List<TALSADEX.DataContracts.Prism.Characteristic> characteristics, string operatorId, string operatorPassword)
        {
            return base.Channel.RecordInspectionCharacteristic(partNumber, serialNumber, orderNumber, operationNumber, characteristics, operatorId, operatorPassword);
        }

        public TALSADEX.DataContracts.Prism.GenericResponse ConfirmOperation(string partNumber, string serialNumber, string orderNumber, int operationNumber, string operatorId, string operatorPassword)
        {
            return base.Channel.ConfirmOperation(partNumber, serialNumber, orderNumber, operationNumber, operatorId, operatorPassword);
        }

        public TALSADEX.DataContracts.Prism.GenericResponse IncompleteOperation(string partNumber, string serialNumber, string orderNumber, int operationNumber, string operatorId, string operatorPassword)
        {
            return base.Channel.IncompleteOperation(partNumber, serialNumber, orderNumber, operationNumber, operatorId, operatorPassword);
        }

        public TALSADEX.DataContracts.Prism.GenericResponse SaveAsBuilts(string partNumber, string serialNumber, string orderNumber, int operationNumber, System.Collections.Generic.List<TALSADEX.DataContracts.Prism.AsBuildsItem> asBuilds, string operatorId, string operatorPassword)
        {
            return base.Channel.SaveAsBuilts(partNumber, serialNumber, orderNumber, operationNumber, asBuilds, operatorId, operatorPassword);
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://services.data.example", ConfigurationName="TrsDomainService.EPStatus")]
    public interface EPStatus
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://services.data.example/EPStatus/IsAlive", ReplyAction="http://services.data.example/EPStatus/IsAliveResponse")]
        bool IsAlive();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://services.data.example/EPStatus/GetServiceStatus", ReplyAction="http://services.data.example/EPStatus/GetServiceStatusResponse")]
        TALSADEX.DataContracts.ServiceStatus GetServiceStatus();
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class EPStatusClient : System.ServiceModel.ClientBase<EPStatus>, EPStatus
    {
        public EPStatusClient(string endpointConfigurationName) :
                base(endpointConfigurationName)
        {
        }

        public EPStatusClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        public bool IsAlive()
        {
            return base.Channel.IsAlive();
        }

        public TALSADEX.DataContracts.ServiceStatus GetServiceStatus()
        {
            return base.Channel.GetServiceStatus();
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="TrsDomainService.IPrismService")]
    public interface IPrismService
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPrismService/VerifySNPN", ReplyAction="http://tempuri.org/IPrismService/VerifySNPNResponse")]
        TALSADEX.DataContracts.Prism.GenericResponse VerifySNPN(string partNumber, string serialNumber, string operatorId, string operatorPassword);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPrismService/GetWorkList", ReplyAction="http://tempuri.org/IPrismService/GetWorkListResponse")]
        System.Collections.Generic.List<TALSADEX.DataContracts.Prism.OperationItem> GetWorkList(string partNumber, string serialNumber, string operatorId, string operatorPassword);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPrismService/GetOperationDetails", ReplyAction="http://tempuri.org/IPrismService/GetOperationDetailsResponse")]
        TALSADEX.DataContracts.Prism.GetOperationDetailsResponse GetOperationDetails(string partNumber, string serialNumber, string orderNumber, string operatorId, string operatorPassword);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPrismService/GetStartableOperations", ReplyAction="http://tempuri.org/IPrismService/GetStartableOperationsResponse")]
        TALSADEX.DataContracts.Prism.GetStartableOperationsResponse GetStartableOperations(string partNumber, string serialNumber, string operatorId, string operatorPassword);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPrismService/StartOperation", ReplyAction="http://tempuri.org/IPrismService/StartOperationResponse")]
        TALSADEX.DataContracts.Prism.StartOperationResponse StartOperation(string partNumber, string serialNumber, string orderNumber, int operationNumber, string operatorId, string operatorPassword);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPrismService/RecordInspectionCharacteristic", ReplyAction="http://tempuri.org/IPrismService/RecordInspectionCharacteristicResponse")]
        TALSADEX.DataContracts.Prism.GenericResponse RecordInspectionCharacteristic(string partNumber, string serialNumber, string orderNumber, int operationNumber,  System.Collections.Generic.List<TALSADEX.DataContracts.Prism.Characteristic> characteristics, string operatorId, string operatorPassword);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPrismService/ConfirmOperation", ReplyAction="http://tempuri.org/IPrismService/ConfirmOperationResponse")]
        TALSADEX.DataContracts.Prism.GenericResponse ConfirmOperation(string partNumber, string serialNumber, string orderNumber, int operationNumber, string operatorId, string operatorPassword);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPrismService/IncompleteOperation", ReplyAction="http://tempuri.org/IPrismService/IncompleteOperationResponse")]
        TALSADEX.DataContracts.Prism.GenericResponse IncompleteOperation(string partNumber, string serialNumber, string orderNumber, int operationNumber, string operatorId, string operatorPassword);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPrismService/SaveAsBuilts", ReplyAction="http://tempuri.org/IPrismService/SaveAsBuiltsResponse")]
        TALSADEX.DataContracts.Prism.GenericResponse SaveAsBuilts(string partNumber, string serialNumber, string orderNumber, int operationNumber, System.Collections.Generic.List<TALSADEX.DataContracts.Prism.AsBuildsItem> asBuilds, string operatorId, string operatorPassword);
    }
}
