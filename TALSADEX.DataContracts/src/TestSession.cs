/*
 * One test run of a serial-numbered part by an operator, with work order, operation number,
 * result, processing mode, times and equipment. Each member is serialized under a two-letter name
 * and omitted when it holds its default, so a session with only a few fields set stays small on
 * the wire.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts
{
    [DataContract]
    public class TestSession
    {
        [DataMember(Name="ID", EmitDefaultValue=false)]
        public long Id { get; set; }

        [DataMember(Name = "SD", EmitDefaultValue = false)]
        public string SessionId { get; set; }

        [DataMember(Name = "PD", EmitDefaultValue = false)]
        public int ProfileId { get; set; }

        /// <summary>
        /// Required fails on null, empty or whitespace-only strings, so this and the next two
        /// members must hold real text.
        /// </summary>
        [DataMember(Name = "OD", EmitDefaultValue = false)]
        [Required(ErrorMessage = "Operator ID Must be Provided")]
        public string OperatorId { get; set; }

        [DataMember(Name = "PN", EmitDefaultValue = false)]
        [Required(ErrorMessage = "Part Number is Required")]
        public string PartNumber { get; set; }

        [DataMember(Name = "SN", EmitDefaultValue = false)]
        [Required(ErrorMessage = "Serial Number is Required")]
        public string SerialNumber { get; set; }

        [DataMember(Name = "WO", EmitDefaultValue = false)]
        public string WorkOrder { get; set; }

        /// <summary>
        /// An int cannot be null, so this Range does the required test: the default 0 fails with
        /// this message, and any positive value passes.
        /// </summary>
        [DataMember(Name = "ON", EmitDefaultValue = false)]
        [Range(1, int.MaxValue, ErrorMessage = "Operation Number is Required")]
        public int OperationNumber { get; set; }

        [DataMember(Name = "OC", EmitDefaultValue = false)]
        public string OriginatingClient { get; set; }

        /// <summary>
        /// Only values 1 and 2 pass; the default 0 fails, so a result must be set before
        /// validation.
        /// </summary>
        [DataMember(Name = "TR", EmitDefaultValue = false)]
        [Range(1, 2, ErrorMessage = "Please Provide Valid Test Result")]
        public TestResult TestResult { get; set; }

        [DataMember(Name = "PM", EmitDefaultValue = false)]
        [Range(1, 2, ErrorMessage = "Please Provide Valid Processing Mode Manual or Automatic")]
        public ProcessingMode ProcessingMode { get; set; }

        [DataMember(Name = "ST", EmitDefaultValue = false)]
        public DateTime? StartTime { get; set; }

        [DataMember(Name = "ET", EmitDefaultValue = false)]
        public DateTime? EndTime { get; set; }

        [DataMember(Name = "ED", EmitDefaultValue = false)]
        public string EquipmentId { get; set; }

        [DataMember(Name = "TS", EmitDefaultValue = false)]
        public string TestStationId { get; set; }

    }
}
