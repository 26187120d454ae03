/*
 * Wire shape of an operation-details reply, carrying identifiers, requirement flags, inspection
 * characteristics and a result with an error message. FromGetOperationDetailResponse maps it to
 * and from the core OperationDetailResponse model.
 */
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts.Prism
{
    [DataContract]
    public class GetOperationDetailsResponse
    {
        [DataMember]
        public string CID { get; set; }

        [DataMember]
        public string CustomerSN { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// This is a wrapper whose ItemList holds the items, so both the wrapper and its list can
        /// be null.
        /// </summary>
        [DataMember]
        public ICs ICs { get; set; }

        [DataMember]
        public string MaterialNumber { get; set; }

        /// <summary>
        /// The requirement flags are strings, not bools, so they are passed through unchanged.
        /// </summary>
        [DataMember]
        public string RequireCustomerSN { get; set; }

        [DataMember]
        public string RequireUniqueID { get; set; }

        [DataMember]
        public string Result { get; set; }

        [DataMember]
        public string RoutingNumber { get; set; }
        
        [DataMember]
        public string UniqueID { get; set; }
    }
}
