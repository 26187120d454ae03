/*
 * WCF service contract through which a client sends socket updates, a TestStand SequenceContext
 * and the power-on state, and asks the service to show its window. Most operations report success
 * as a bool.
 */
using NationalInstruments.TestStand.Interop.API;
using System.ServiceModel;

namespace PowerMonitorService
{
    [ServiceContract]
    public interface IPowerMonitorService
    {
        [OperationContract]
        bool UpdateSocket(Socket data);
        [OperationContract]
        bool ClearSocketTable();
        [OperationContract]
        bool SetSequenceContext(SequenceContext sequenceContext);
        [OperationContract]
        void ClearSequenceContext();
        [OperationContract]
        void SetPowerOnFlag(bool isOn);
        [OperationContract]
        void ShowUI();
    }
}
