using System;

namespace Torvitec.Communication.Media
{
    /// <summary>
    /// IUmsMedia: a passive interface used to send and receive messages.
    /// </summary>
    public interface IUmsMedia : IDisposable
    {
        //Connection/Gender Properties
        UmsGenderType Gender { get; }
        /// <summary>
        /// The local and remote ports are strings, not numbers, so each transport can choose its
        /// own address form.
        /// </summary>
        string LocalIdentifier { get; }
        string LocalPort { get; }
        string HostIdentifier { get; }
        string HostPort { get; }

        /// <summary>
        /// Returns the simple type name of the class implementing the IUmsMedia interface.
        /// </summary>
        string MediaType { get; }

        /// <summary>
        /// Connect acts as a client or a server according to Gender.
        /// </summary>
        void Connect();
        bool IsConnected();
        void Close();

        /// <summary>
        /// The message is sent as raw bytes, and the outcome is reported through MessageSent, with
        /// a fault flagged there.
        /// </summary>
        void SendMessage(byte[] message);

        /// <summary>
        /// Event fired when a message has been received
        /// </summary>
        event EventHandler<UmsMediaBytesReceivedEventArgs> BytesReceived;

        /// <summary>
        /// Event fired when the media connection connects.
        /// </summary>
        event EventHandler<UmsMediaOpenedEventArgs> Connected;

        /// <summary>
        /// Event fired when the media connection closes
        /// </summary>
        event EventHandler<UmsMediaClosedEventArgs> Closed;

        /// <summary>
        /// This event carries the sent bytes and, on failure, the exception.
        /// </summary>
        event EventHandler<UmsMediaMessageSentEventArgs> MessageSent;
    }
}
