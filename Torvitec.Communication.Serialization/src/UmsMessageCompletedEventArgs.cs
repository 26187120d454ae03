/*
 * Event data carrying the message given to the constructor; the private setter keeps it fixed
 * afterward.
 */
namespace Torvitec.Communication.Serialization
{
    using System;

    public class UmsMessageCompletedEventArgs : EventArgs
    {
        public UmsMessageCompletedEventArgs(IUmsMessage message)
        {
            Message = message;
        }

        public IUmsMessage Message { get; private set; }
    }
}
