/*
 * Operation detail reply: material, routing and identifier fields, a list of ICsItem entries, and
 * a GenericResponse holding the result code, flag and error message.
 */
using System.Collections.Generic;

namespace TALSADEX.Core.Models.Prism
{
    public class OperationDetailResponse
    {
        public string CID { get; set; }
        public string CustomerSN { get; set; }
        public List<ICsItem> ICs { get; set; }
        public string MaterialNumber { get; set; }
        /// <summary>
        /// Held as strings, like RequireUniqueID, not as booleans.
        /// </summary>
        public string RequireCustomerSN { get; set; }
        public string RequireUniqueID { get; set; }
        public GenericResponse GenericResponse { get; set; }
        public string RoutingNumber { get; set; }
        public string UniqueID { get; set; }
    }
}
