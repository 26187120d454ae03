/*
 * Reply listing a unit's startable operations: identifiers, order and serial number, inspection
 * characteristics, OperationItem entries and a GenericResponse status; it carries the same fields
 * as OperationDetailResponse except RoutingNumber, plus Operations, OrderNumber and SerialNumber.
 */
using System.Collections.Generic;

namespace TALSADEX.Core.Models.Prism
{
    public class StartableOperationResponse
    {
        public string CID { get; set; }
        public string CustomerSN { get; set; }
        public GenericResponse GenericResponse { get; set; }
        public List<ICsItem> ICs { get; set; }
        public string MaterialNumber { get; set; }
        public List<OperationItem> Operations { get; set; }
        public string OrderNumber { get; set; }
        public string RequireCustomerSN { get; set; }
        public string RequireUniqueID { get; set; }
        public string SerialNumber { get; set; }
        public string UniqueID { get; set; }
    }
}
