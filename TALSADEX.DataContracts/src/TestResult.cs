/*
 * Test outcome values for data contracts; each EnumMember serializes under its member name, and
 * Undefined is zero.
 */
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts
{
    [DataContract]
    public enum TestResult
    {
        [EnumMember]
        Undefined = 0,

        [EnumMember]
        Pass = 1,

        [EnumMember]
        Fail = 2,

        [EnumMember]
        Rejected = 3
    }
}
