/*
 * Lists the four UMS message kinds; data contract attributes fix each member's serialized name.
 */
using System.Runtime.Serialization;

namespace Torvitec.Communication
{
    /// <summary>
    /// The UMS message type.
    /// </summary>
    [DataContract]
    public enum UmsMessageType
    {
        /// <summary>
        /// The serialized text follows these Value strings, not member names.
        /// </summary>
        [EnumMember(Value = "Command")]
        Command,

        [EnumMember(Value = "Response")]
        Response,

        [EnumMember(Value = "Status")]
        Status,

        [EnumMember(Value = "Query")]
        Query,
    }
}
