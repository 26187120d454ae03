/*
 * Describes one built unit, identified by part, serial and order number, together with the items
 * recorded as built into it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts.Prism
{
    [DataContract]
    public class AsBuilds
    {
        [DataMember]
        public string PartNumber { get; set; }

        [DataMember]
        public string SerialNumber { get; set; }

        [DataMember]
        public string OrderNumber { get; set; }

        /// <summary>
        /// There is no initializer, so this list stays null until it is set or deserialized.
        /// </summary>
        [DataMember]
        public List<AsBuildsItem> AsBuildsItems { get; set; }
    }
}
