/*
 * Carries the bytes a media received, and the identifier of their sender, to BytesReceived
 * handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Torvitec.Communication.Media
{
    public class UmsMediaBytesReceivedEventArgs : EventArgs
    {
        private readonly ReadOnlyCollection<byte> _data;
        private readonly string _senderId;
        
        public UmsMediaBytesReceivedEventArgs(byte[] data, string senderId)
        {
            // Wraps the array without copying it, so later writes to the array show through Data;
            // a null array throws ArgumentNullException.
            _data = new ReadOnlyCollection<byte>(data);
            _senderId = senderId;
        }

        public ICollection<byte> Data
        {
            get { return _data; }
        }

        public string SenderId
        {
            get { return _senderId; }
        }

    }
}
