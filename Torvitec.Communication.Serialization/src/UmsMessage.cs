/*
 * Data contract for one message. The DataMember Order values set the order in which a
 * data-contract serializer writes the members, from Name at 1 up to ParameterCount at 8, with
 * Parameters at 100 written last.
 */
namespace Torvitec.Communication.Serialization
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class UmsMessage
    {
        [DataMember(Order = 1)] public string Name { get; set; }

        [DataMember(Order = 2)] public string SenderId { get; set; }

        [DataMember(Order = 3)] public string SenderName { get; set; }

        [DataMember(Order = 4)] public string Timestamp { get; set; }

        [DataMember(Order = 5)] public string MessageId { get; set; }

        [DataMember(Order = 6)] public int ETOC { get; set; }

        [DataMember(Order = 7)] public UmsMessageType MessageType { get; set; }

        /// <summary>
        /// Set on its own; nothing in this class keeps it equal to Parameters.Count.
        /// </summary>
        [DataMember(Order = 8)] public int ParameterCount{ get; set; }

        [DataMember(Order = 100)] public ICollection<UmsMessageParameter> Parameters { get; private set; }

        public UmsMessage()
        {
            // The setter is private, so callers add to this list instead of replacing it.
            Parameters = new List<UmsMessageParameter>();
        }
    }
}
