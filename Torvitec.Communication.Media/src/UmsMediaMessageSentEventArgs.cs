/*
 * Reports the bytes of a sent message to MessageSent handlers, with an exception when the send
 * failed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Torvitec.Communication.Media
{
    public class UmsMediaMessageSentEventArgs : EventArgs
    {
        /// <summary>
        /// Passes a null exception, so events made this way report Faulted as false.
        /// </summary>
        public UmsMediaMessageSentEventArgs(byte[] data) : this(data, null) { }

        public UmsMediaMessageSentEventArgs(byte[] data, Exception ex)
        {
            Exception = ex;
            Data = data;
        }

        public bool Faulted
        {
            get { return Exception != null; }
        }

        public Exception Exception { get; private set; }

        public ICollection<byte> Data { get; private set; }
    }
}
