/*
 * Converts a TestSession between the core model and the data contract in both directions by
 * copying each property across, with the overload chosen by the static type of the argument. Both
 * ToTestSession methods map the same fifteen properties, so a property added to either class is
 * dropped unless it is mapped in both. ProcessingMode and TestResult go through explicit casts,
 * which for enums match by numeric value rather than by name, so both sides must keep the same
 * numbers.
 */
using System;
using System.Linq;
using TALSADEX.Core.Models;

namespace TALSADEX.DataContracts.Translate
{
    public static class FromTestSession // convert back and forth
    {
        //Convert from core model to data contract
        public static TestSession ToTestSession(TALSADEX.Core.Models.TestSession from)
        {
            // cannot translate a null object
            if (from == null)
            {
                // A null input gives a null result rather than an exception, so callers must check
                // the result before use.
                return null;
            }

            return new TestSession()
                    {
                        Id = from.Id,
                        SessionId = from.SessionId,
                        ProfileId = from.ProfileId,
                        OperatorId = from.OperatorId,
                        EndTime = from.EndTime,
                        StartTime = from.StartTime,
                        OperationNumber = from.OperationNumber,
                        OriginatingClient = from.OriginatingClient,
                        PartNumber = from.PartNumber,
                        SerialNumber = from.SerialNumber,
                        ProcessingMode = (ProcessingMode)from.ProcessingMode,
                        TestResult = (TestResult)from.TestResult,
                        WorkOrder = from.WorkOrder,
                        EquipmentId = from.EquipmentId,
                        TestStationId = from.TestStationId
                    };

        }

        //Convert from data contract to core model
        public static TALSADEX.Core.Models.TestSession ToTestSession(TestSession from)
        {
            // cannot translate a null object
            if (from == null)
            {
                return null;
            }

            // Mirror of the core-to-contract mapping: for example, a data contract TestResult
            // whose numeric value is 2 becomes the core TestResult with value 2, whatever that
            // member is named.
            TALSADEX.Core.Models.TestSession toTestSession = new TALSADEX.Core.Models.TestSession()
            {
                Id = from.Id,
                SessionId = from.SessionId,
                ProfileId = from.ProfileId,
                OperatorId = from.OperatorId,
                EndTime = from.EndTime,
                StartTime = from.StartTime,
                OperationNumber = from.OperationNumber,
                OriginatingClient = from.OriginatingClient,
                PartNumber = from.PartNumber,
                SerialNumber = from.SerialNumber,
                ProcessingMode = (TALSADEX.Core.Models.ProcessingMode)from.ProcessingMode,
                TestResult = (TALSADEX.Core.Models.TestResult)from.TestResult,
                WorkOrder = from.WorkOrder,
                EquipmentId = from.EquipmentId,
                TestStationId = from.TestStationId
            };

            return toTestSession;
        }
    }
}
