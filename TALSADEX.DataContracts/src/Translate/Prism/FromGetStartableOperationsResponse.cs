/*
 * Converts startable-operations replies in both directions between the core
 * StartableOperationResponse and the GetStartableOperationsResponse contract. Either direction
 * returns null for null input. Inspection characteristics go through FromICsItem and operations
 * through FromOperationItem, item by item. The core side keeps Result and ErrorMessage inside a
 * GenericResponse, while the contract holds them as flat fields.
 */
using System.Linq;

namespace TALSADEX.DataContracts.Translate.Prism
{
    public static class FromGetStartableOperationsResponse
    {
        /// <summary>
        /// Requires from.GenericResponse to be non-null, because Result and ErrorMessage are read
        /// from it directly.
        /// </summary>
        public static DataContracts.Prism.GetStartableOperationsResponse ToStartableOperationResponse(Core.Models.Prism.StartableOperationResponse from)
        {
            if(from == null)
                return null;

            // The ICs and Operations wrappers are always created. When a core list is null, the
            // matching wrapper's ItemList is set to null, which also replaces the empty list made
            // by the Operation constructor.
            return new DataContracts.Prism.GetStartableOperationsResponse
            {
                MaterialNumber = from.MaterialNumber,
                CID = from.CID,
                CustomerSN = from.CustomerSN,
                ErrorMessage = from.GenericResponse.ErrorMessage,
                OrderNumber = from.OrderNumber,
                RequireCustomerSN = from.RequireCustomerSN,
                RequireUniqueID = from.RequireUniqueID,
                Result = from.GenericResponse.Result,
                SerialNumber = from.SerialNumber,
                UniqueID = from.UniqueID,
                ICs = new DataContracts.Prism.ICs
                {
                    ItemList = FromICsItem.ToICsItemList(from.ICs)
                },
                Operations = new DataContracts.Prism.Operation
                {
                    ItemList = FromOperationItem.ToOperationItemList(from.Operations)
                }
            };
        }

        /// <summary>
        /// Extension method for the contract type. GenericResponse is rebuilt by
        /// FromGenericResponse.ToGenericResponse from the flat Result and ErrorMessage with false
        /// as its third argument.
        /// </summary>
        public static Core.Models.Prism.StartableOperationResponse ToStartableOperationResponse(this DataContracts.Prism.GetStartableOperationsResponse from)
        {
            if(from == null)
                return null;

            // Each nested list becomes null when either its wrapper or its ItemList is null.
            // Otherwise it is copied with ToList and converted element by element.
            return new Core.Models.Prism.StartableOperationResponse
            {
                MaterialNumber = from.MaterialNumber,
                CID = from.CID,
                CustomerSN = from.CustomerSN,
                OrderNumber = from.OrderNumber,
                RequireCustomerSN = from.RequireCustomerSN,
                RequireUniqueID = from.RequireUniqueID,
                SerialNumber = from.SerialNumber,
                UniqueID = from.UniqueID,
                GenericResponse = FromGenericResponse.ToGenericResponse(from.Result, from.ErrorMessage, false),
                ICs = FromICsItem.ToICsItemList(from.ICs?.ItemList?.ToList()),
                Operations = FromOperationItem.ToOperationItemList(from.Operations?.ItemList?.ToList())
            };      
        }
    }
}
