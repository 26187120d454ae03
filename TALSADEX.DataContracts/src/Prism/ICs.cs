/*
 * Wraps a list of inspection-characteristic items under the single member ItemList.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts.Prism
{
    [DataContract]
    public class ICs
    {
        [DataMember]
        public IList<ICsItem> ItemList { get; set; }
    }
}
