/*
 * Wire shape of one inspection-characteristic entry, with every value held as a string.
 */
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts.Prism
{
    [DataContract]
    public class ICsItem
    {
        [DataMember]
        public string CodeGroup { get; set; }

        /// <summary>
        /// The contract spells EquipmentID and TestStationID with a capital D, while the core model
        /// uses Id; FromICsItem maps between the two spellings.
        /// </summary>
        [DataMember]
        public string EquipmentID { get; set; }

        [DataMember]
        public string InspectionCharacteristicConfirmationNumber { get; set; }

        [DataMember]
        public string QuantityToBeInspected { get; set; }

        [DataMember]
        public string RoutingCounter { get; set; }

        [DataMember]
        public string ShortText { get; set; }

        [DataMember]
        public string TestStationID { get; set; }
    }
}
