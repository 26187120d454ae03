/*
 * Abstract base of every action: an id, a profile id held as a string, required and unrecordable
 * flags, and a TestSession that can only be set at construction.
 */
using TALSADEX.Core.Models.Actions;

namespace TALSADEX.Core.Models
{
    public abstract class RequestedAction
    {
        public long Id { get; set; }
        public string ProfileId { get; set; }

        public TestSession TestSession { get; }

        public bool IsUnrecordable { get; set; }

        public bool IsRequired { get; set; }

        protected RequestedAction(TestSession testSession)
        {
            this.TestSession = testSession;
        }

        /// <summary>
        /// Without a given session, builds a default one: "0" for ids and numbers, operation 1, a
        /// fixed client name, automatic mode, a Fail result, both times set to now and a fresh Guid
        /// as SessionId, so TestSession is not left null.
        /// </summary>
        protected RequestedAction() : this(new TestSession
        {
            PartNumber = "0",
            SerialNumber = "0",
            OperatorId = "0",
            OperationNumber = 1,
            OriginatingClient = "TRS GUI Manual",
            EquipmentId = "0",
            TestStationId = "0",
            WorkOrder = "0",
            SessionId = System.Guid.NewGuid().ToString(),
            ProfileId = 0,
            ProcessingMode = ProcessingMode.Automatic,
            TestResult = TestResult.Fail,
            StartTime = System.DateTime.Now,
            EndTime = System.DateTime.Now,
        })
        {
        }
    }
}
