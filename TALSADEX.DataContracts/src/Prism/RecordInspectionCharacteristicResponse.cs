/*
 * Result and error message returned after recording an inspection characteristic.
 */
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts.Prism
{
    [DataContract]
    public class RecordInspectionCharacteristicResponse
    {
        [DataMember]
        public string ErrorMessage { get; set; }

        [DataMember]
        public string Result { get; set; }
    }
}
