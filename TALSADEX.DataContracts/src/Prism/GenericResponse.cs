/*
 * Pairs a textual result and an error message with a separate boolean result flag for replies.
 */
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts.Prism
{
    [DataContract]
    public class GenericResponse
    {
        [DataMember]
        public string Result { get; set; }

        /// <summary>
        /// If the payload lacks this member, it keeps the bool default of false.
        /// </summary>
        [DataMember]
        public bool ResultBoolean { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }
    }
}
