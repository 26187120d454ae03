/*
 * Holds one inspection characteristic as text fields: its result, defect code and description,
 * short and long text, extra information, and where it was tested.
 */
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts.Prism
{
    [DataContract]
    public class Characteristic
    {
        /// <summary>
        /// Result is free text rather than the TestResult enum, so its values are not constrained
        /// by this type.
        /// </summary>
        [DataMember]
        public string Result { get; set; }

        [DataMember]
        public string DefectCode { get; set; }

        [DataMember]
        public string DefectDescription { get; set; }

        [DataMember]
        public string ShortText { get; set; }

        [DataMember]
        public string LongText { get; set; }

        [DataMember]
        public string AdditionalInformation { get; set; }

        [DataMember]
        public string TestPosition { get; set; }

        [DataMember]
        public string TestStationId { get; set; }

        [DataMember]
        public string EquipmentId { get; set; }
    }
}
