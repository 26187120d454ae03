/*
 * Identifies one test run: profile, operator, part and serial number, work order, operation
 * number, station and equipment, plus the originating client, processing mode, verdict and
 * optional start and end times. Each constructor assigns a new Guid string to SessionId, so every
 * session gets its own id unless it is reassigned later.
 */
using System;

namespace TALSADEX.Core.Models
{
    public class TestSession
    {
        public long Id { get; set; }
        public string SessionId { get; set; }
        public int ProfileId { get; set; }
        public string OperatorId { get; set; }
        public string PartNumber { get; set; }
        public string SerialNumber { get; set; }
        public string WorkOrder { get; set; }
        public int OperationNumber { get; set; }
        public string TestStationId { get; set; }
        public string EquipmentId { get; set; }
        public string OriginatingClient { get; set; }
        public TestResult TestResult { get; set; }
        public ProcessingMode ProcessingMode { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }

        public TestSession()
        {
            this.SessionId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Sets the identifying fields only; TestResult and ProcessingMode stay Undefined, both
        /// times stay null, Id stays 0 and OriginatingClient stays null.
        /// </summary>
        public TestSession(int profileId, string operatorId, string partNumber, string serialNumber, string workOrder, int operationNumber, string testStationId, string equipmentId)
        {
            ProfileId = profileId;
            OperatorId = operatorId;
            PartNumber = partNumber;
            SerialNumber = serialNumber;
            WorkOrder = workOrder;
            OperationNumber = operationNumber;
            TestStationId = testStationId;
            EquipmentId = equipmentId;
            this.SessionId = Guid.NewGuid().ToString();
        }
    }
}
