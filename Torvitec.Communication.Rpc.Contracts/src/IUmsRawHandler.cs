using System;

namespace Torvitec.Communication.Rpc
{
    /// <summary>
    /// Handles messages as whole raw messages instead of through mapped contract methods. It is
    /// registered per message name through RegisterForRawMessage.
    /// </summary>
    public interface IUmsRawHandler
    {
        /// <summary>
        /// The handler writes its reply through the ref argument; it may leave it unchanged when
        /// there is nothing to send back.
        /// </summary>
        void Invoke(IUmsMessage message, ref IUmsMessage response);

        bool IsBusy { get; }

        void Abort();

        void EmergencyStop(int level, bool state, string senderName);

        event EventHandler<ServicerBusyChangedEventArgs> BusyChanged;

        /// <summary>
        /// Raised when the ETOC value is updated.
        /// </summary>
        event EventHandler<EtocUpdatedEventArgs> EtocUpdated;

        /// <summary>
        /// Raised when Servicer calls NotifyStatus
        /// </summary>
        event EventHandler<NotifyStatusEventArgs> NotifyStatus;

        event EventHandler<UmsEmergencyPowerOffEventArgs> EpoDetected;
        
    }
}
