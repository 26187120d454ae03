/*
 * A named profile with a description, optional operator, part and operation numbers as nullable
 * longs, a work order, the originating client, a processing mode and the list of RequestedAction
 * items it holds.
 */
using System;
using System.Collections.Generic;

namespace TALSADEX.Core.Models
{
    public class Profile
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Int64? OperatorId { get; set; }
        public Int64? PartNumber { get; set; }
        public Int64? OperationNumber { get; set; }
        public string WorkOrder { get; set; }
        public string OriginatingClient { get; set; }
        public ProcessingMode ProcessingMode { get; set; }
        public List<RequestedAction> ProfileActions { get; set; }
    }
}
