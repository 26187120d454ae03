/*
 * Converts AsBuildsItem between the core model and the data contract, either singly or as whole
 * lists. The list methods run each element through the single-item overload picked by the list's
 * element type and collect the results into a new list in the same order. Six fields are copied as
 * is, and a field not mapped in both single-item methods is lost on a round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALSADEX.Core.Models.Prism;

namespace TALSADEX.DataContracts.Translate.Prism
{
    public static class FromAsBuildsItem // convert back and forth
    {
        //Convert from core model to data contract
        public static TALSADEX.DataContracts.Prism.AsBuildsItem ToAsBuildsItem(TALSADEX.Core.Models.Prism.AsBuildsItem from)
        {
            // cannot translate a null object
            if (from == null)
            {
                return null;
            }

            TALSADEX.DataContracts.Prism.AsBuildsItem toAsBuildsItem = new TALSADEX.DataContracts.Prism.AsBuildsItem()
            {
                SerialNumber = from.SerialNumber,
                BatchNumber = from.BatchNumber,
                MaterialNumber = from.MaterialNumber,
                Quantity = from.Quantity,
                SFC = from.SFC,
                SpecialChars = from.SpecialChars
            };

            return toAsBuildsItem;
        }

        //Convert from data contract to core model
        public static TALSADEX.Core.Models.Prism.AsBuildsItem ToAsBuildsItem(TALSADEX.DataContracts.Prism.AsBuildsItem from)
        {
            // Null input returns null, matching the other direction.
            if (from == null)
            {
                return null;
            }

            TALSADEX.Core.Models.Prism.AsBuildsItem toAsBuildsItem = new TALSADEX.Core.Models.Prism.AsBuildsItem()
            {
                SerialNumber = from.SerialNumber,
                BatchNumber = from.BatchNumber,
                MaterialNumber = from.MaterialNumber,
                Quantity = from.Quantity,
                SFC = from.SFC,
                SpecialChars = from.SpecialChars
            };

            return toAsBuildsItem;
        }

        /// <summary>
        /// Declared as an extension, so a core item list can call ToAsBuildsItemList() directly,
        /// while the reverse overload is a plain static method.
        /// </summary>
        public static List<TALSADEX.DataContracts.Prism.AsBuildsItem> ToAsBuildsItemList(this List<TALSADEX.Core.Models.Prism.AsBuildsItem> from)
        {
            if (from == null)
            {
                return null;
            }

            // A null element maps to null, so a list of three with one null gives three entries,
            // one of them null.
            return (from tr in @from
                    select ToAsBuildsItem(tr)).ToList();
        }

        public static List<TALSADEX.Core.Models.Prism.AsBuildsItem> ToAsBuildsItemList(List<TALSADEX.DataContracts.Prism.AsBuildsItem> from)
        {
            if (from == null)
            {
                return null;
            }

            return (from tr in @from
                    select ToAsBuildsItem(tr)).ToList();
        }
    }
}
