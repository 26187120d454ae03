/*
 * Retest rules for one database and partition, serialized under the explicit member names given in
 * each attribute, so the wire format stays fixed if properties are renamed. Counts and flags are
 * always written, even at zero or false.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts
{
    [DataContract]
    public class FastRetestPolicy
    {
        /// <summary>
        /// Required rejects a null, empty or whitespace-only name during validation; the serializer
        /// itself does not check it.
        /// </summary>
        [DataMember(Name = "DatabaseName", EmitDefaultValue = true), System.ComponentModel.DataAnnotations.Required]
        public string DatabaseName { get; set; }
        [DataMember(Name = "Partition", EmitDefaultValue = true), System.ComponentModel.DataAnnotations.Required]
        public string Partition { get; set; }
        [DataMember(Name="retests",EmitDefaultValue=true)]
        public int Retests { get; set; }
        [DataMember(Name="isPartialAllowed", EmitDefaultValue=true)]
        public bool IsPartialAllowed { get; set; }
        [DataMember(Name="isFinalFullRequired", EmitDefaultValue=true)]
        public bool IsFinalFullRequired { get; set; }
        [DataMember(Name="retestMode", EmitDefaultValue=true)]
        public string RetestMode { get; set; }
        [DataMember(Name="initialRetestsInDynamic",EmitDefaultValue=true)]
        public int InitialRetestsInDynamic { get; set; }
        [DataMember(Name = "totalRetestsNeededInDynamic", EmitDefaultValue = true)]
        public int TotalRetestsNeededInDynamic { get; set; }
        [DataMember(Name = "retestsNeededToClearAttributeFailure", EmitDefaultValue = true)]
        public int RetestsNeededToClearAttributeFailure { get; set; }
        [DataMember(Name = "retestsRequiredToClearCNF", EmitDefaultValue = true)]
        public int RetestsRequiredToClearCNF { get; set; }
        [DataMember(Name = "retestsRequiredToClearOE", EmitDefaultValue = true)]
        public int RetestsRequiredToClearOE { get; set; }
        [DataMember(Name = "retestsRequiredToClearTPP", EmitDefaultValue = true)]
        public int RetestsRequiredToClearTPP { get; set; }
        /// <summary>
        /// With EmitDefaultValue false a null list is left out of the output, unlike the other
        /// members; an empty list is still written.
        /// </summary>
        [DataMember(Name = "pcodes", EmitDefaultValue = false)]
        public List<string> PCodes { get; set; }
    }
}
