/*
 * Wire shape of a startable-operations reply: identifiers for the unit and order, requirement
 * flags, inspection characteristics, the operations and a result with an error message.
 * FromGetStartableOperationsResponse converts it to and from the core StartableOperationResponse.
 */
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts.Prism
{
    [DataContract]
    public class GetStartableOperationsResponse
    {
        [DataMember]
        public string CID { get; set; }

        [DataMember]
        public string CustomerSN { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// The ICs wrapper holds its items in ItemList.
        /// </summary>
        [DataMember]
        public ICs ICs { get; set; }

        [DataMember]
        public string MaterialNumber { get; set; }

        /// <summary>
        /// Despite the plural name, this is a single Operation whose ItemList carries every
        /// operation entry.
        /// </summary>
        [DataMember]
        public Operation Operations { get; set; }

        [DataMember]
        public string OrderNumber { get; set; }

        [DataMember]
        public string RequireCustomerSN { get; set; }

        [DataMember]
        public string RequireUniqueID { get; set; }

        [DataMember]
        public string Result { get; set; }

        [DataMember]
        public string SerialNumber { get; set; }

        [DataMember]
        public string UniqueID { get; set; }
    }
}
