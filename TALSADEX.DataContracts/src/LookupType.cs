/*
 * Names the kinds of value a lookup can target, such as operator, operation, part or serial
 * number, processing mode or test result. Each member is serialized as its EnumMember string, and
 * Undefined is the zero default.
 */
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts
{
    [DataContract]
    public enum LookupType
    {
        [EnumMember(Value = "Undefined")]
        Undefined = 0,

        [EnumMember(Value = "OperatorId")]
        OperatorId = 1,

        [EnumMember(Value = "OperationNumber")]
        OperationNumber = 2,

        [EnumMember(Value = "PartNumber")]
        PartNumber = 3,

        [EnumMember(Value = "SerialNumber")]
        SerialNumber = 4,

        [EnumMember(Value = "ProcessingMode")]
        ProcessingMode = 5,

        [EnumMember(Value = "TestResult")]
        TestResult = 6
    }
}
