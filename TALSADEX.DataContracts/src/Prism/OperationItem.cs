/*
 * Wire shape of one routing operation, with every value carried as text.
 */
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts.Prism
{
    [DataContract]
    public class OperationItem
    {
        [DataMember]
        public string OperationDescription { get; set; }

        [DataMember]
        public string OperationNumber { get; set; }

        [DataMember]
        public string OrderNumber { get; set; }

        [DataMember]
        public string RoutingCounter { get; set; }

        [DataMember]
        public string RoutingNumber { get; set; }

        [DataMember]
        public string SequenceNumber { get; set; }

        /// <summary>
        /// Startable is a string, so any flag meaning is left to whoever reads it.
        /// </summary>
        [DataMember]
        public string Startable { get; set; }
    }
}
