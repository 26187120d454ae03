/*
 * Request for a PRISM operation carrying operator credentials, a behavior, an action, and lists of
 * characteristics and as-builds items. KnownType entries let the serializer handle the nested
 * Prism types and both enums.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts
{
    [DataContract, KnownType(typeof(RequestedAction)), KnownType(typeof(Prism.Characteristic)),
     KnownType(typeof(Prism.AsBuildsItem)), KnownType(typeof(PrismBehavior)), KnownType(typeof(PrismAction))]
    public class PrismRequestedAction : RequestedAction
    {
        [DataMember]
        public string OperatorUsername { get; set; }
        [DataMember]
        public string OperatorPassword { get; set; }
        /// <summary>
        /// EnumDataType validation fails for any value not defined in the enum, such as a value
        /// cast from an out-of-range number.
        /// </summary>
        [DataMember, EnumDataType(typeof(PrismBehavior))]
        public PrismBehavior Behavior { get; set; }
        [DataMember, EnumDataType(typeof(PrismAction))]
        public PrismAction PrismAction { get; set; }
        [DataMember]
        public List<Prism.Characteristic> Characteristics { get; set; }
        [DataMember]
        public List<Prism.AsBuildsItem> AsBuildsItems { get; set; }
    }
}
