/*
 * Carries one as-built component entry as plain strings, so no field is parsed or validated here.
 */
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts.Prism
{
    [DataContract]
    public class AsBuildsItem
    {
        [DataMember]
        public string MaterialNumber { get; set; }

        [DataMember]
        public string SerialNumber { get; set; }

        [DataMember]
        public string SFC { get; set; }

        [DataMember]
        public string BatchNumber { get; set; }

        /// <summary>
        /// Quantity is kept as text, so callers must parse it themselves if they need a number.
        /// </summary>
        [DataMember]
        public string Quantity { get; set; }

        [DataMember]
        public string SpecialChars { get; set; }
    }
}
