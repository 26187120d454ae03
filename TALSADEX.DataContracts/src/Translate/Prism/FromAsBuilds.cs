/*
 * Converts AsBuilds between the core model and the data contract in both directions by copying the
 * three scalar fields and handing the item list to FromAsBuildsItem.ToAsBuildsItemList, whose
 * overloads map each item.
 */
using System;
using System.Linq;
using TALSADEX.Core.Models.Prism;

namespace TALSADEX.DataContracts.Translate.Prism
{
    public static class FromAsBuilds // convert back and forth
    {
        //Convert from core model to data contract
        public static TALSADEX.DataContracts.Prism.AsBuilds ToAsBuilds(TALSADEX.Core.Models.Prism.AsBuilds from)
        {
            // cannot translate a null object
            if (from == null)
            {
                return null;
            }

            // A null AsBuildsItems list stays null here, while an empty list becomes a new empty
            // list.
            TALSADEX.DataContracts.Prism.AsBuilds toAsBuilds = new TALSADEX.DataContracts.Prism.AsBuilds()
            {
                SerialNumber = from.SerialNumber,
                PartNumber = from.PartNumber,
                OrderNumber = from.OrderNumber,
                AsBuildsItems = FromAsBuildsItem.ToAsBuildsItemList(from.AsBuildsItems)
            };

            return toAsBuilds;
        }

        //Convert from data contract to core model
        public static TALSADEX.Core.Models.Prism.AsBuilds ToAsBuilds(TALSADEX.DataContracts.Prism.AsBuilds from)
        {
            if (from == null)
            {
                // As in the other direction, a null input yields null, so a missing AsBuilds is
                // not turned into an empty one.
                return null;
            }

            TALSADEX.Core.Models.Prism.AsBuilds toAsBuilds = new TALSADEX.Core.Models.Prism.AsBuilds()
            {
                SerialNumber = from.SerialNumber,
                PartNumber = from.PartNumber,
                OrderNumber = from.OrderNumber,
                AsBuildsItems = FromAsBuildsItem.ToAsBuildsItemList(from.AsBuildsItems)
            };

            return toAsBuilds;
        }
    }
}
