/*
 * Converts Characteristic between the core model and the data contract, either one at a time or as
 * lists. Each single conversion copies nine fields as is, including Result with no cast, so both
 * classes must declare those fields with assignable types. The list methods pass each element to
 * the single overload chosen by element type and return a new list in source order, or null when
 * the list is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALSADEX.Core.Models.Prism;

namespace TALSADEX.DataContracts.Translate.Prism
{
    public static class FromCharacteristic // convert back and forth
    {
        //Convert from core model to data contract
        public static TALSADEX.DataContracts.Prism.Characteristic ToCharacteristic(TALSADEX.Core.Models.Prism.Characteristic from)
        {
            // cannot translate a null object
            if (from == null)
            {
                return null;
            }

            TALSADEX.DataContracts.Prism.Characteristic toCharacteristic = new TALSADEX.DataContracts.Prism.Characteristic()
            {
                AdditionalInformation = from.AdditionalInformation,
                DefectCode = from.DefectCode,
                DefectDescription = from.DefectDescription,
                EquipmentId = from.EquipmentId,
                LongText = from.LongText,
                Result = from.Result,
                ShortText = from.ShortText,
                TestPosition = from.TestPosition,
                TestStationId = from.TestStationId
            };

            return toCharacteristic;
        }

        //Convert from data contract to core model
        public static TALSADEX.Core.Models.Prism.Characteristic ToCharacteristic(TALSADEX.DataContracts.Prism.Characteristic from)
        {
            // A null characteristic maps to null instead of throwing.
            if (from == null)
            {
                return null;
            }

            TALSADEX.Core.Models.Prism.Characteristic toCharacteristic = new TALSADEX.Core.Models.Prism.Characteristic()
            {
                AdditionalInformation = from.AdditionalInformation,
                DefectCode = from.DefectCode,
                DefectDescription = from.DefectDescription,
                EquipmentId = from.EquipmentId,
                LongText = from.LongText,
                Result = from.Result,
                ShortText = from.ShortText,
                TestPosition = from.TestPosition,
                TestStationId = from.TestStationId
            };

            return toCharacteristic;
        }

        /// <summary>
        /// Extension on the core list, so it is reachable as list.ToCharacteristicList(), while the
        /// contract-to-core list method is not an extension and must be called on the class.
        /// </summary>
        public static List<TALSADEX.DataContracts.Prism.Characteristic> ToCharacteristicList(this List<TALSADEX.Core.Models.Prism.Characteristic> from)
        {
            if (from == null)
            {
                return null;
            }

            // Null elements pass through as null entries, and an empty list yields a new empty
            // list.
            return (from tr in @from
                select ToCharacteristic(tr)).ToList();
        }

        public static List<TALSADEX.Core.Models.Prism.Characteristic> ToCharacteristicList(List<TALSADEX.DataContracts.Prism.Characteristic> from)
        {
            if (from == null)
            {
                return null;
            }

            // Same element-wise mapping in the contract-to-core direction.
            return (from tr in @from
                select ToCharacteristic(tr)).ToList();
        }
    }
}
