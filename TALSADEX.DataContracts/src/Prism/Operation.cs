/*
 * Wraps a list of operation items under the single member ItemList.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts.Prism
{
    [DataContract]
    public class Operation
    {
        /// <summary>
        /// Code that builds an Operation gets an empty list rather than null.
        /// DataContractSerializer does not run constructors, so after deserialization ItemList
        /// depends only on the payload.
        /// </summary>
        public Operation()
        {
            ItemList = new List<OperationItem>();
        }

        [DataMember]
        public IList<OperationItem> ItemList { get; set; }
    }
}
