/*
 * Maps operation items and lists of them both ways between the core model and the data contract.
 * All seven fields share names and string values, so each conversion is a straight copy. Overloads
 * are chosen by parameter type.
 */
using System.Collections.Generic;
using System.Linq;

namespace TALSADEX.DataContracts.Translate.Prism
{
    public static class FromOperationItem
    {
        /// <summary>
        /// Returns null for a null item, otherwise a new contract item holding the same seven
        /// values.
        /// </summary>
        public static DataContracts.Prism.OperationItem ToOperationItem(Core.Models.Prism.OperationItem from)
        {
            if(from == null)
                return null;

            return new DataContracts.Prism.OperationItem
            {
                OperationDescription = from.OperationDescription,
                OperationNumber = from.OperationNumber,
                OrderNumber = from.OrderNumber,
                RoutingCounter = from.RoutingCounter,
                RoutingNumber = from.RoutingNumber,
                SequenceNumber = from.SequenceNumber,
                Startable = from.Startable
            };
        }

        /// <summary>
        /// Reverse of the overload above, building a core item from a contract item.
        /// </summary>
        public static Core.Models.Prism.OperationItem ToOperationItem(DataContracts.Prism.OperationItem from)
        {
            if(from == null)
                return null;

            return new Core.Models.Prism.OperationItem
            {
                OperationDescription = from.OperationDescription,
                OperationNumber = from.OperationNumber,
                OrderNumber = from.OrderNumber,
                RoutingCounter = from.RoutingCounter,
                RoutingNumber = from.RoutingNumber,
                SequenceNumber = from.SequenceNumber,
                Startable = from.Startable
            };
        }

        /// <summary>
        /// A null list returns null; otherwise each element is mapped in order, nulls stay null,
        /// and a new list is returned. For example, three items with one null give a list of three
        /// with the same null slot.
        /// </summary>
        public static List<DataContracts.Prism.OperationItem> ToOperationItemList(List<Core.Models.Prism.OperationItem> from)
        {
            if(from == null)
                return null;

            return from.Select(ToOperationItem).ToList();
        }

        /// <summary>
        /// Declared as an extension method on the contract list, but
        /// FromGetStartableOperationsResponse calls it as an ordinary static method; the result is
        /// the same either way.
        /// </summary>
        public static List<Core.Models.Prism.OperationItem> ToOperationItemList(this List<DataContracts.Prism.OperationItem> from)
        {
            if(from == null)
                return null;

            return from.Select(ToOperationItem).ToList();
        }
    }
}
