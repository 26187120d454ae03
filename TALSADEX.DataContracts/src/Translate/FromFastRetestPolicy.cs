/*
 * Copies fast retest policy settings between the core model and the wire message field by field,
 * with one static method per direction. The two sides differ only in the retest mode, which
 * travels as upper-cased text and is parsed back ignoring case, and in the code list, which is
 * copied into a fresh list each time.
 */
using System.Collections.Generic;

namespace TALSADEX.DataContracts.Translate
{
    /// <summary>
    /// Converts retest policies in both directions; the result list of codes is never null.
    /// </summary>
    public static class FromFastRetestPolicy
    {
        /// <summary>
        /// Core to wire: a null policy returns null, and the retest mode is written as its enum
        /// name in upper case, so a member named Abc goes out as ABC.
        /// </summary>
        public static FastRetestPolicy ToFastRetestPolicy(TALSADEX.Core.Models.FastRetestPolicy from)
        {
            if (from == null) return null;
            var am = new FastRetestPolicy
            {
                DatabaseName = from.DatabaseName,
                Partition = from.Partition,
                Retests = from.Retests,
                IsPartialAllowed = from.IsPartialAllowed,
                IsFinalFullRequired = from.IsFinalFullRequired,
                RetestMode = from.RetestMode.ToString().ToUpper(),
                InitialRetestsInDynamic = from.InitialRetestsInDynamic,
                TotalRetestsNeededInDynamic = from.TotalRetestsNeededInDynamic,
                RetestsNeededToClearAttributeFailure = from.RetestsNeededToClearAttributeFailure,
                RetestsRequiredToClearCNF = from.RetestsRequiredToClearCNF,
                RetestsRequiredToClearOE = from.RetestsRequiredToClearOE,
                RetestsRequiredToClearTPP = from.RetestsRequiredToClearTPP,
                PCodes = new List<string>()
            };
            // The list is copied, so later changes to the source do not reach the result.
            if (from.PCodes != null) am.PCodes.AddRange(from.PCodes);
            return am;
        }

        /// <summary>
        /// Wire to core, called as an extension on the message: because parsing ignores case, the
        /// upper-cased text from the other direction maps back to the same member, while null or
        /// unrecognised text falls back to the enum's default value instead of throwing.
        /// </summary>
        public static TALSADEX.Core.Models.FastRetestPolicy ToFastRetestPolicy(this FastRetestPolicy from)
        {
            if (from == null) return null;
            var am = new TALSADEX.Core.Models.FastRetestPolicy
            {
                DatabaseName = from.DatabaseName,
                Partition = from.Partition,
                Retests = from.Retests,
                IsPartialAllowed = from.IsPartialAllowed,
                IsFinalFullRequired = from.IsFinalFullRequired,
                RetestMode = System.Enum.TryParse(from.RetestMode,true, out Core.Models.RetestMode ret) ? ret : default(Core.Models.RetestMode),
                InitialRetestsInDynamic = from.InitialRetestsInDynamic,
                TotalRetestsNeededInDynamic = from.TotalRetestsNeededInDynamic,
                RetestsNeededToClearAttributeFailure = from.RetestsNeededToClearAttributeFailure,
                RetestsRequiredToClearCNF = from.RetestsRequiredToClearCNF,
                RetestsRequiredToClearOE = from.RetestsRequiredToClearOE,
                RetestsRequiredToClearTPP = from.RetestsRequiredToClearTPP,
                PCodes = new List<string>()
            };
            // A null source list still yields an empty list, so callers can enumerate the codes
            // without a null check.
            if (from.PCodes != null) am.PCodes.AddRange(from.PCodes);
            return am;
        }
    }
}
