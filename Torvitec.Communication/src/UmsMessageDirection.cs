using System.Runtime.Serialization;

namespace Torvitec.Communication
{
    /// <summary>
    /// The UMS message direction.
    /// </summary>
    [DataContract]
    public enum UmsMessageDirection
    {
        /// <summary>
        /// The EnumMember value fixes the serialized name, so renaming the member does not change
        /// the wire form.
        /// </summary>
        [EnumMember(Value = "Incoming")]
        Incoming,

        [EnumMember(Value = "Outgoing")]
        Outgoing
    }
}
