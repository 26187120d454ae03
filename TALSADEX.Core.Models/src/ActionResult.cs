/*
 * Records the outcome of one requested action, with optional start and end times, a TestResult
 * verdict with a message, and output as either text or a stream.
 */
using System;
using System.IO;

namespace TALSADEX.Core.Models
{
    public class ActionResult
    {
        public ActionResult()
        {

        }

        /// <summary>
        /// Ties the result to the action it reports on; the parameterless constructor leaves
        /// RequestedAction null.
        /// </summary>
        public ActionResult(RequestedAction requestedAction)
        {
            this.RequestedAction = requestedAction;
        }

        public long Id { get; set; }

        public RequestedAction RequestedAction { get; set; }

        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        public TestResult Result { get; set; }

        public string ResultMessage { get; set; }

        public string Data { get; set; }

        public Stream DataStream { get; set; }
    }
}
