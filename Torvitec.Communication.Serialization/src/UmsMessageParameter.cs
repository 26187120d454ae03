/*
 * Data contract for one named message parameter, serialized in the order Name, Value, ValueType,
 * Units.
 */
namespace Torvitec.Communication.Serialization
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class UmsMessageParameter
    {
        [DataMember(Order = 0)] public string Name { get; set; }

        /// <summary>
        /// Typed as Object, so any value can be stored here.
        /// </summary>
        [DataMember(Order = 1)] public Object Value { get; set; }

        [DataMember(Order = 2)] public string ValueType { get; set; }

        [DataMember(Order = 3)] public string Units { get; set; }
    }
}
