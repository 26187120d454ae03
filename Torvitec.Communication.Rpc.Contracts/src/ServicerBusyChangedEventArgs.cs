/*
 * Carries the new busy state for BusyChanged, and is a data contract so that BusyStatus can be
 * serialized.
 */
using System;
using System.Runtime.Serialization;



namespace Torvitec.Communication.Rpc
{
    [DataContract]
    public class ServicerBusyChangedEventArgs : EventArgs
    {
        [DataMember(Order = 0)]
        public bool BusyStatus { get; private set; }

        public ServicerBusyChangedEventArgs(bool busyStatus)
        {
            BusyStatus = busyStatus;
        }
    }
}
