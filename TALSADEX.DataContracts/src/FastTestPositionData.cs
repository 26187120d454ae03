/*
 * Description of a test station position: names, host, address, program, problem, status and type,
 * plus units per test and user. Members are serialized under camelCase names, and the Translate
 * classes map it to and from the Core model.
 */
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts
{
    [DataContract]
    public class FastTestPositionData
    {
        [DataMember(Name = "comment", EmitDefaultValue = true)]
        public string Comment { get; set; }
        [DataMember(Name = "commonName", EmitDefaultValue = true)]
        public string CommonName { get; set; }
        [DataMember(Name = "factory", EmitDefaultValue = true)]
        public string Factory { get; set; }
        [DataMember(Name = "hostName", EmitDefaultValue = true)]
        public string HostName { get; set; }
        [DataMember(Name = "ipAddress", EmitDefaultValue = true)]
        public string IpAddress { get; set; }
        [DataMember(Name = "problemType", EmitDefaultValue = true)]
        public string ProblemType { get; set; }
        [DataMember(Name = "program", EmitDefaultValue = true)]
        public string Program { get; set; }
        [DataMember(Name = "stationId", EmitDefaultValue = true)]
        public string StationId { get; set; }
        [DataMember(Name = "stationStatus", EmitDefaultValue = true)]
        public string StationStatus { get; set; }
        [DataMember(Name = "stationType", EmitDefaultValue = true)]
        public string StationType { get; set; }
        /// <summary>
        /// EmitDefaultValue false leaves this out when it is 0, and leaves UserId out when it is
        /// null; the string members above are written even when null.
        /// </summary>
        [DataMember(Name = "unitsPerTest", EmitDefaultValue = false)]
        public int UnitsPerTest { get; set; }
        [DataMember(Name = "userId", EmitDefaultValue = false)]
        public string UserId { get; set; }
    }
}
