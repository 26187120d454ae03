/*
 * Maps profiles and lists of profiles between the core model and the wire message, copying the
 * identifying and work-order fields one by one. The list methods reuse the single-item methods
 * through Select, so each list is mapped entry by entry in the same order.
 */
using System.Collections.Generic;
using System.Linq;

namespace TALSADEX.DataContracts.Translate
{
    /// <summary>
    /// Converts profiles; the step lists are always dropped, in either direction.
    /// </summary>
    public static class FromProfile
    {
        public static List<Profile> ToProfileList(List<TALSADEX.Core.Models.Profile> from)
        {
            // A null list returns null; null entries map to null entries.
            if (from == null) return null;

            // The element type of the input selects the core-to-wire overload of ToProfile for
            // this method group.
            return from.Select(ToProfile).ToList();
        }

        public static List<TALSADEX.Core.Models.Profile> ToProfileList(List<Profile> from)
        {
            if (from == null) return null;

            // Here the wire-to-core overload is chosen; the result is a new list, so adding or
            // removing items later does not affect the input.
            return from.Select(ToProfile).ToList();
        }

        public static Profile ToProfile(TALSADEX.Core.Models.Profile from)
        {
            if (from == null) return null;
            // ProcessingMode is cast by its numeric value, so both enums must keep matching
            // numbers; a value with no counterpart is carried over unchecked.
            var am = new Profile
            {
                Id = from.Id,
                Name = from.Name,
                Description = from.Description,
                OperationNumber = from.OperationNumber,
                OperatorId = from.OperatorId,
                OriginatingClient = from.OriginatingClient,
                PartNumber = from.PartNumber,
                ProcessingMode = (ProcessingMode)from.ProcessingMode,
                ProfileActions = null,
                WorkOrder = from.WorkOrder
            };
            return am;
        }

        /// <summary>
        /// The reverse direction likewise leaves out the steps that came over the wire.
        /// </summary>
        public static TALSADEX.Core.Models.Profile ToProfile(Profile from)
        {
            if (from == null) return null;
            // The same numeric cast of ProcessingMode applies in this direction, with the same
            // need for matching enum numbers.
            var am = new TALSADEX.Core.Models.Profile()
            {
                Id = from.Id,
                Name = from.Name,
                Description = from.Description,
                OperationNumber = from.OperationNumber,
                OperatorId = from.OperatorId,
                OriginatingClient = from.OriginatingClient,
                PartNumber = from.PartNumber,
                ProcessingMode = (TALSADEX.Core.Models.ProcessingMode)from.ProcessingMode,
                ProfileActions = null,
                WorkOrder = from.WorkOrder
            };
            return am;
        }
    }
}
