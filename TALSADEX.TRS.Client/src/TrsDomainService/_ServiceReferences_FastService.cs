namespace TALSADEX.TRS.Client.TrsDomainService
{
    using System;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class FastServiceClient : System.ServiceModel.ClientBase<IFastService>, IFastService
    {
        public FastServiceClient()
        {
        }

        public FastServiceClient(string endpointConfigurationName) :
                base(endpointConfigurationName)
        {
        }

        public FastServiceClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public FastServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public FastServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        public string GetRetestPolicy(string serverName, string databaseName, string partitionNumber)
        {
            return base.Channel.GetRetestPolicy(serverName, databaseName, partitionNumber);
        }

        public string GetRetestPolicyByDatabaseAndPartition(string databaseName, string partitionNumber)
        {
            return base.Channel.GetRetestPolicyByDatabaseAndPartition(databaseName, partitionNumber);
        }

        public string GetRetestPolicyByPartition(string partitionNumber)
        {
            return base.Channel.GetRetestPolicyByPartition(partitionNumber);
        }

        public string GetTestPositionStatus(string testPositionId)
        {
            return base.Channel.GetTestPositionStatus(testPositionId);
        }

        public string GetTslStatus(string factoryId, string areaId, string testPositionId)
        {
            return base.Channel.GetTslStatus(factoryId, areaId, testPositionId);
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="TrsDomainService.IFastService")]
    public interface IFastService
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFastService/GetRetestPolicy", ReplyAction="http://tempuri.org/IFastService/GetRetestPolicyResponse")]
        string GetRetestPolicy(string serverName, string databaseName, string partitionNumber);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFastService/GetRetestPolicyByDatabaseAndPartition", ReplyAction="http://tempuri.org/IFastService/GetRetestPolicyByDatabaseAndPartitionResponse")]
        string GetRetestPolicyByDatabaseAndPartition(string databaseName, string partitionNumber);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFastService/GetRetestPolicyByPartition", ReplyAction="http://tempuri.org/IFastService/GetRetestPolicyByPartitionResponse")]
        string GetRetestPolicyByPartition(string partitionNumber);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFastService/GetTestPositionStatus", ReplyAction="http://tempuri.org/IFastService/GetTestPositionStatusResponse")]
        string GetTestPositionStatus(string testPositionId);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFastService/GetTslStatus", ReplyAction="http://tempuri.org/IFastService/GetTslStatusResponse")]
        string GetTslStatus(string factoryId, string areaId, string testPositionId);
    }
}
