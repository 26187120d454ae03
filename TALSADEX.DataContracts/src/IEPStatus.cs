/*
 * Declares a WCF service contract named EPStatus with two operations: a liveness check returning a
 * bool, and a call returning a ServiceStatus.
 */
using System.Net.Security;
using System.ServiceModel;

namespace TALSADEX.DataContracts
{
    /// <summary>
    /// ProtectionLevel.None means the contract asks for neither signing nor encryption of its
    /// messages.
    /// </summary>
    [ServiceContract(Namespace = "http://epts.data.example", Name = "EPStatus", SessionMode = SessionMode.Allowed, ProtectionLevel = ProtectionLevel.None)]
    public interface IEPStatus
    {
        [OperationContract]
        bool IsAlive();

        [OperationContract]
        ServiceStatus GetServiceStatus();
    }
}
