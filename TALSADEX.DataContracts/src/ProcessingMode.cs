/*
 * Manual or automatic processing mode; plain EnumMember attributes serialize each member under its
 * own name.
 */
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts
{
    [DataContract]
    public enum ProcessingMode
    {
        [EnumMember]
        Undefined = 0,

        [EnumMember]
        Manual = 1,

        [EnumMember]
        Automatic = 2
    }
}
