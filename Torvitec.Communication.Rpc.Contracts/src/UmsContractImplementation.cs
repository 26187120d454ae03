/*
 * Base class for contract handlers; InheritedExport makes every subclass a MEF export under this
 * type. Subclasses supply the lifecycle and emergency-stop members, while this class owns the busy
 * flag and the four events. A subclass sets IsBusy to report work, and it calls the protected
 * On... raisers to publish ETOC, status and emergency power-off notifications.
 */
using System;
using System.ComponentModel.Composition;

namespace Torvitec.Communication.Rpc
{
    [InheritedExport(typeof(UmsContractImplementation))]
    public abstract class UmsContractImplementation : IUmsContractHandler
    {
        private bool _isBusy;

        public abstract void Abort();

        public abstract void EmergencyStop(int level, bool state, string senderName);

        public abstract void Initialize();

        public abstract void Dispose();

        public abstract void Start();

        public abstract void Stop();

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            // Only a real change raises BusyChanged, so setting true twice raises the event once.
            // The field is updated before the event, so handlers that read IsBusy see the new
            // value.
            protected set
            {
                if (value != _isBusy)
                {
                    _isBusy = value;
                    OnBusyChanged(new ServicerBusyChangedEventArgs(value));
                }
            }
        }

        /// <summary>
        /// Raised when the busy state is changed.
        /// </summary>
        public event EventHandler<ServicerBusyChangedEventArgs> BusyChanged;

        /// <summary>
        /// Raised when the ETOC value is updated.
        /// </summary>
        public event EventHandler<EtocUpdatedEventArgs> EtocUpdated;

        /// <summary>
        /// Raised when Servicer calls NotifyStatus
        /// </summary>
        public event EventHandler<NotifyStatusEventArgs> NotifyStatus;

        public event EventHandler<UmsEmergencyPowerOffEventArgs> EpoDetected;

        #region event raisers
        protected virtual void OnBusyChanged(ServicerBusyChangedEventArgs e)
        {
            // Copying the delegate to a local before the null check stops an unsubscribe that
            // happens between the check and the call from causing a null invocation.
            EventHandler<ServicerBusyChangedEventArgs> handler = BusyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// The raisers are virtual, so a subclass may override them to intercept, alter or suppress
        /// an event before subscribers see it.
        /// </summary>
        protected virtual void OnEtocUpdated(EtocUpdatedEventArgs e)
        {
            EventHandler<EtocUpdatedEventArgs> handler = EtocUpdated;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnNotifyStatus(NotifyStatusEventArgs e)
        {
            EventHandler<NotifyStatusEventArgs> handler = NotifyStatus;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnEpoDetected(UmsEmergencyPowerOffEventArgs e)
        {
            EventHandler<UmsEmergencyPowerOffEventArgs> handler = EpoDetected;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        /// <summary>
        /// Virtual, so a subclass may override how the name is stored or computed.
        /// </summary>
        public virtual string Name { get; set; }

        protected UmsContractImplementation()
        {
        }
    }
}
