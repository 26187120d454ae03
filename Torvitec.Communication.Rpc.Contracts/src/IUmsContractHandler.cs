using System;
using System.ComponentModel.Composition;

namespace Torvitec.Communication.Rpc
{
    /// <summary>
    /// Every implementer becomes a MEF export of this interface, so hosts can discover handlers by
    /// composition.
    /// </summary>
    [InheritedExport(typeof(IUmsContractHandler))]
    public interface IUmsContractHandler
    {
        string Name { get; set; }

        bool IsBusy { get; }

        void Abort();

        /// <summary>
        /// state true signals an emergency stop at the given level; false presumably clears it.
        /// </summary>
        void EmergencyStop(int level, bool state, string senderName);

        void Initialize();

        void Dispose();

        void Start();

        void Stop();

        #region events
        
        /// <summary>
        /// Raised when the busy state is changed.
        /// </summary>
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

        #endregion
    }
}
