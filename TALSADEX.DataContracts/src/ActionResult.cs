/*
 * Serializable record of one requested action's outcome: start and end times, test result,
 * message, the action itself and an optional text or binary payload.
 */
using System;
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts
{    
    [DataContract, KnownType(typeof(RequestedAction)), KnownType(typeof(TestResult))]
    public class ActionResult
    {
        [DataMember]
        public long Id { get; set; }
        [DataMember]
        public DateTime? StartTime { get; set; }
        [DataMember]
        public DateTime? EndTime { get; set; }
        [DataMember]
        public TestResult Result { get; set; }
        [DataMember]
        public string ResultMessage { get; set; }
        [DataMember]
        public RequestedAction RequestedAction { get; set; }
        [DataMember]
        public string Data { get; set; }
        /// <summary>
        /// Raw payload bytes; the translators turn the Core model's stream into this array and
        /// back.
        /// </summary>
        [DataMember]
        public byte[] DataStream { get; set; }
    }
}
