using System;
using Syrario.Instruments.eDigital.PlugIn;

namespace Syrario.eDigital
{
    /// <summary>
    /// Provides information about the <c cref="eDigital.NotifyHost">NotifyHost</c> event,
    /// that occurs when hardware status events are detected.
    /// </summary>
    public sealed class eDigitalNotifyHostEventArgs : EventArgs
    {
        /// <summary>
        /// Only the driver assembly creates these. Session is the session that raised the event and
        /// cannot change afterwards.
        /// </summary>
        internal eDigitalNotifyHostEventArgs(eDigital session)
        {
            Session = session;
        }

        /// <summary>
        /// Returns the <c cref="eDigital">eDigital</c> session object that executed
        /// the event.
        /// </summary>
        public eDigital Session
        {
            get;
            private set;
        }
    }
}
