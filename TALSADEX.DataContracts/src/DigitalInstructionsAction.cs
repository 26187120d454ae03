/*
 * Request to show a page of a document in a window, with a minimum viewing time in seconds and a
 * button label; validation requires the page number and the document location.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts
{
    [DataContract]
    public class DigitalInstructionsAction : RequestedAction
    {
        [DataMember]
        public string WindowTitle { get; set; }

        [DataMember, Required(ErrorMessage = "Page Number is required")]
        public int PageNumber { get; set; }

        [DataMember]
        public int MinViewTimeSec { get; set; }

        [DataMember]
        public string ButtonLabel { get; set; }
        [DataMember, Required(ErrorMessage = "Document Location is required")]
        public string DocumentLocation { get; set; }
    }
}
