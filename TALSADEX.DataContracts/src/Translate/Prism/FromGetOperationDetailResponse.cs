/*
 * Converts operation-details replies in both directions between the core OperationDetailResponse
 * model and the GetOperationDetailsResponse data contract. Either direction returns null for null
 * input. Nested inspection-characteristic items are converted one by one through FromICsItem, and
 * the result and error text move between flat contract fields and a nested core GenericResponse.
 */
using System.Linq;

namespace TALSADEX.DataContracts.Translate.Prism
{
    public static class FromGetOperationDetailResponse
    {
        /// <summary>
        /// On the way out, Result and ErrorMessage become null when GenericResponse is null. The
        /// ICs wrapper is always created, so a null core list gives a non-null wrapper whose
        /// ItemList is null.
        /// </summary>
        public static DataContracts.Prism.GetOperationDetailsResponse ToOperationDetailsResponse(Core.Models.Prism.OperationDetailResponse from)
        {
            if(from == null)
                return null;

            return new DataContracts.Prism.GetOperationDetailsResponse
            {
                CID = from.CID,
                CustomerSN = from.CustomerSN,
                MaterialNumber = from.MaterialNumber,
                RequireCustomerSN = from.RequireCustomerSN,
                RequireUniqueID = from.RequireUniqueID,
                RoutingNumber = from.RoutingNumber,
                UniqueID = from.UniqueID,
                Result = from.GenericResponse?.Result,
                ErrorMessage = from.GenericResponse?.ErrorMessage,
                ICs = new DataContracts.Prism.ICs
                {
                    ItemList = FromICsItem.ToICsItemList(from.ICs)
                }
            };
        }

        /// <summary>
        /// An extension method, so a contract instance can call it directly. Result and
        /// ErrorMessage are handed to FromGenericResponse.ToGenericResponse with false as the third
        /// argument to build the nested response.
        /// </summary>
        public static Core.Models.Prism.OperationDetailResponse ToOperationDetailsResponse(this DataContracts.Prism.GetOperationDetailsResponse from)
        {
            if(from == null)
                return null;

            // ICs becomes null if the wrapper or its ItemList is null; ToList copies the IList
            // into a List for FromICsItem. So a round trip turns a null core ICs into a wrapper
            // with a null list and then back into null.
            return new Core.Models.Prism.OperationDetailResponse
            {
                CID = from.CID,
                CustomerSN = from.CustomerSN,
                MaterialNumber = from.MaterialNumber,
                RequireCustomerSN = from.RequireCustomerSN,
                RequireUniqueID = from.RequireUniqueID,
                RoutingNumber = from.RoutingNumber,
                UniqueID = from.UniqueID,
                GenericResponse = FromGenericResponse.ToGenericResponse(from.Result, from.ErrorMessage, false),
                ICs = FromICsItem.ToICsItemList(from.ICs?.ItemList?.ToList())
            };
        }
    }
}
