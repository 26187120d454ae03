/*
 * Contract for a disposable serializer that turns messages into bytes and back. It can also take
 * input in chunks and report finished messages through an event, and it builds new messages,
 * responses and parameters.
 */
namespace Torvitec.Communication.Serialization
{
    using System;
    using System.Collections.Generic;

    public interface IUmsSerializer : IDisposable
    {
        byte[] Serialize(IUmsMessage message);

        IUmsMessage Deserialize(ICollection<byte> source);

        /// <summary>
        /// The Try forms report success as a bool and hand back their result through an out
        /// parameter.
        /// </summary>
        bool TrySerialize(IUmsMessage message, out ICollection<byte> target);

        bool TryDeserialize(ICollection<byte> source, out IUmsMessage message);

        /// <summary>
        /// Adds one piece of input; UmsMessageCompleted is the event that reports a finished
        /// message.
        /// </summary>
        void AddChunk(ICollection<byte> chunk);

        event EventHandler<UmsMessageCompletedEventArgs> UmsMessageCompleted;

        bool SupportsChunking { get; }

        string SerializerType { get; }

        IUmsMessage CreateMessage(string name, UmsMessageType messageType, string senderId);

        IUmsMessage CreateResponse(string name, IUmsMessage message, string senderId);

        IUmsMessageParameter CreateParameter(string name, string type, string units, Object value);
    }
}
