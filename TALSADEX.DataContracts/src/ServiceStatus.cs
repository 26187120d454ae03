/*
 * Service status reply made of a message and a dictionary of named statistic values, both strings.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts
{
    [DataContract]
    public class ServiceStatus
    {
        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public Dictionary<string, string> StatValues { get; set; }
    }
}
