/*
 * Maps inspection-characteristic items and lists of them both ways between the core model and the
 * data contract. Overloads are picked by parameter type, so the same names serve both directions.
 * Each list method delegates to the single-item overload for its element type.
 */
using System.Collections.Generic;
using System.Linq;

namespace TALSADEX.DataContracts.Translate.Prism
{
    public static class FromICsItem
    {
        /// <summary>
        /// Copies every field. Only the Id and ID spellings differ between the two types, so
        /// TestStationId goes to TestStationID and EquipmentId to EquipmentID.
        /// </summary>
        public static DataContracts.Prism.ICsItem ToICsItem(Core.Models.Prism.ICsItem from)
        {
            if(from == null)
                return null;

            return new DataContracts.Prism.ICsItem
            {
                InspectionCharacteristicConfirmationNumber = from.InspectionCharacteristicConfirmationNumber,
                QuantityToBeInspected = from.QuantityToBeInspected,
                ShortText = from.ShortText,
                TestStationID = from.TestStationId,
                CodeGroup = from.CodeGroup,
                EquipmentID = from.EquipmentId,
                RoutingCounter = from.RoutingCounter
            };
        }

        /// <summary>
        /// Reverse of the overload above, mapping TestStationID back to TestStationId and
        /// EquipmentID back to EquipmentId.
        /// </summary>
        public static Core.Models.Prism.ICsItem ToICsItem(DataContracts.Prism.ICsItem from)
        {
            if(from == null)
                return null;

            return new Core.Models.Prism.ICsItem
            {
                InspectionCharacteristicConfirmationNumber = from.InspectionCharacteristicConfirmationNumber,
                QuantityToBeInspected = from.QuantityToBeInspected,
                ShortText = from.ShortText,
                TestStationId = from.TestStationID,
                CodeGroup = from.CodeGroup,
                EquipmentId = from.EquipmentID,
                RoutingCounter = from.RoutingCounter
            };
        }

        /// <summary>
        /// A null list gives null and an empty list gives a new empty list. A null element maps to
        /// a null element, because ToICsItem returns null for it, so order and count are kept.
        /// </summary>
        public static List<DataContracts.Prism.ICsItem> ToICsItemList(List<Core.Models.Prism.ICsItem> from)
        {
            if(from == null)
                return null;

            // The method group ToICsItem binds to the overload that takes a core item, matching
            // the element type.
            return from.Select(ToICsItem).ToList();
        }

        /// <summary>
        /// Works like the overload above, but binds the method group to the overload that takes a
        /// contract item.
        /// </summary>
        public static List<Core.Models.Prism.ICsItem> ToICsItemList(List<DataContracts.Prism.ICsItem> from)
        {
            if(from == null)
                return null;

            return from.Select(ToICsItem).ToList();
        }
    }
}
