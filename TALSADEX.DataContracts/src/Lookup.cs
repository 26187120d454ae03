/*
 * Id and name pair tagged with a LookupType, so one contract can carry entries of several lookup
 * lists.
 */
using System.Linq;
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts
{
    [DataContract]
    public class Lookup
    {
        [DataMember]
        public long Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public LookupType LookupType { get; set; }
    }
}
