/*
 * Request to verify a serial number and part number pair in PRISM under given operator
 * credentials; both numbers must be non-blank strings to pass validation.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts
{
    [DataContract]
    public class PrismVerifySNPNAction : RequestedAction
    {
        [DataMember]
        public string OperatorUsername { get; set; }
        [DataMember]
        public string OperatorPassword { get; set; }
        [DataMember, Required(ErrorMessage = "Serial Number for PRISM Verification is required")]
        public string SerialNumber { get; set; }
        [DataMember, Required(ErrorMessage = "Part Number for PRISM Verification is required")]
        public string PartNumber { get; set; }
    }
}
