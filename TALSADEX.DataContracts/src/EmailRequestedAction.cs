/*
 * Request to send an email. Subject and recipient address are required, and Required rejects null,
 * empty or whitespace-only strings for them. Sender address, display name, body and template id
 * are optional.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts
{
    [DataContract]
    public class EmailRequestedAction : RequestedAction
    {
        [DataMember, Required(ErrorMessage = "Email Subject is required")]
        public string Subject { get; set; }
        [DataMember]
        public string FromAddress { get; set; }
        [DataMember]
        public string FromDisplayName { get; set; }
        [DataMember, Required(ErrorMessage = "To Email Address is required")]
        public string ToAddress { get; set; }
        [DataMember]
        public string MessageBody { get; set; }
        [DataMember]
        public int EmailTemplateId { get; set; }
    }
}
