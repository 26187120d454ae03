/*
 * Retest policy for one database and partition: a retest count, flags for partial tests and for
 * requiring a final full test, a static or dynamic RetestMode with its dynamic counts, and the
 * retests needed to clear attribute, CNF, OE and TPP failures, plus a list of PCodes.
 */
using System.Collections.Generic;

namespace TALSADEX.Core.Models
{
    public class FastRetestPolicy
    {
        public string DatabaseName { get; set; }
        public string Partition { get; set; }
        public int Retests { get; set; }
        public bool IsPartialAllowed { get; set; }
        public bool IsFinalFullRequired { get; set; }
        /// <summary>
        /// Reads as Undefined unless set, since that is the enum's first member.
        /// </summary>
        public RetestMode RetestMode { get; set; }
        public int InitialRetestsInDynamic { get; set; }
        public int TotalRetestsNeededInDynamic { get; set; }
        public int RetestsNeededToClearAttributeFailure { get; set; }
        public int RetestsRequiredToClearCNF { get; set; }
        public int RetestsRequiredToClearOE { get; set; }
        public int RetestsRequiredToClearTPP { get; set; }
        public List<string> PCodes { get; set; }
    }
}
