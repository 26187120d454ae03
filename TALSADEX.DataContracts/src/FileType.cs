/*
 * Names file formats for data-contract serialization, where each member travels as the string
 * given in its EnumMember attribute rather than as its number.
 */
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts
{
    [DataContract]
    public enum FileType
    {
        /// <summary>
        /// Undefined is zero, so an unset FileType field reads as Undefined.
        /// </summary>
        [EnumMember(Value = "Undefined")] 
        Undefined = 0,

        [EnumMember(Value = "Pdel")] 
        Pdel = 1,

        [EnumMember(Value = "Csv")] 
        Csv = 2,

        [EnumMember(Value = "Xml")] 
        Xml = 3,

        [EnumMember(Value = "Txt")] 
        Txt = 4,

        [EnumMember(Value = "Xsl")] 
        Xsl = 5
    }
}
