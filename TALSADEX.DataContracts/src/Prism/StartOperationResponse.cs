/*
 * Wire shape of the reply to starting an operation: an error message, start flags for the primary
 * and secondary user, the primary username, and a warning code with its message.
 */
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts.Prism
{
    [DataContract]
    public class StartOperationResponse
    {
        [DataMember]
        public string ErrorMessage { get; set; }

        [DataMember]
        public string PrimaryStartFlag { get; set; }

        [DataMember]
        public string PrimaryUsername { get; set; }

        [DataMember]
        public string SecondaryStartFlag { get; set; }

        /// <summary>
        /// The warning fields are separate from ErrorMessage, so a reply can carry a warning
        /// without an error.
        /// </summary>
        [DataMember]
        public string WarningCode { get; set; }

        [DataMember]
        public string WarningMessage { get; set; }
    }
}
