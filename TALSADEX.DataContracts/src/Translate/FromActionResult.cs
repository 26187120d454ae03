/*
 * Two-way mapping between the contract ActionResult and the Core one, using one method name
 * overloaded by argument type. Scalars are copied field by field, the result enum is cast by
 * underlying number without any check, the nested action goes through FromRequestedAction, and the
 * payload switches between a byte array and a stream.
 */
using System.Linq;

namespace TALSADEX.DataContracts.Translate
{
    public static class FromActionResult
    {
        public static ActionResult ToActionResult(TALSADEX.Core.Models.ActionResult from)
        {
            if (from == null) return null;
            var am = new ActionResult
            {
                Id = from.Id,
                EndTime = from.EndTime,
                StartTime = from.StartTime,
                Result = (TestResult)from.Result,
                ResultMessage = from.ResultMessage,
                RequestedAction = FromRequestedAction.ToRequestedAction(from.RequestedAction),
                Data = from.Data
            };
            // Only a non-null stream is read; otherwise DataStream stays null.
            if (from.DataStream != null) am.DataStream = from.DataStream.ToByteArray();
            return am;
        }

        public static TALSADEX.Core.Models.ActionResult ToActionResult(this ActionResult from)
        {
            if (from == null) return null;
            var am = new TALSADEX.Core.Models.ActionResult
            {
                Id = from.Id,
                EndTime = from.EndTime,
                StartTime = from.StartTime,
                Result = (TALSADEX.Core.Models.TestResult)from.Result,
                ResultMessage = from.ResultMessage,
                RequestedAction = FromRequestedAction.ToRequestedAction(from.RequestedAction),
                Data = from.Data
            };
            // Wraps the received bytes in a new stream at position 0 for the Core model.
            if (from.DataStream != null) am.DataStream = new System.IO.MemoryStream(from.DataStream);
            return am;
        }
    }
}
