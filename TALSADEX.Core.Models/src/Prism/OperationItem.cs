/*
 * One operation in StartableOperationResponse.Operations: its description, operation, order,
 * routing and sequence numbers, and a Startable flag kept as a string.
 */
namespace TALSADEX.Core.Models.Prism
{
    public class OperationItem
    {
        public string OperationDescription { get; set; }
        public string OperationNumber { get; set; }
        public string OrderNumber { get; set; }
        public string RoutingCounter { get; set; }
        public string RoutingNumber { get; set; }
        public string SequenceNumber { get; set; }
        public string Startable { get; set; }
    }
}
