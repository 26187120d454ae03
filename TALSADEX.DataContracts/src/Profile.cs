/*
 * Named, reusable set of requested actions with optional operator, part and operation numbers,
 * work order, originating client and processing mode. ProfileActions holds RequestedAction
 * references, and RequestedAction's known types let an entry be a subclass such as
 * EmailRequestedAction.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts
{
    [DataContract, KnownType(typeof(Lookup)), KnownType(typeof(RequestedAction))]
    public class Profile
    {
        [DataMember]
        public long Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public long? OperatorId { get; set; }
        [DataMember]
        public long? PartNumber { get; set; }
        [DataMember]
        public long? OperationNumber { get; set; }
        [DataMember]
        public string WorkOrder { get; set; }
        [DataMember]
        public string OriginatingClient { get; set; }
        [DataMember]
        public ProcessingMode ProcessingMode { get; set; }
        [DataMember]
        public List<RequestedAction> ProfileActions { get; set; }
    }
}
