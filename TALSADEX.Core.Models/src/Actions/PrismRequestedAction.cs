using System.Collections.Generic;
using TALSADEX.Core.Models.Prism;

namespace TALSADEX.Core.Models.Actions
{
    /// <summary>
    /// ERP action on the session: start, complete or send. It carries the characteristics and
    /// as-built data to report.
    /// </summary>
    public class PrismRequestedAction : RequestedAction
    {
        public PrismRequestedAction(TestSession testSession) : base(testSession)
        {
        }

        public PrismRequestedAction()
        {
        }

        /// <summary>
        /// Required for PRISM login to SAP if not using "Service Account Login" Profile setting of applicable
        /// </summary>
        public string OperatorUsername { get; set; }

        /// <summary>
        /// Required for PRISM login to SAP if not using "Service Account Login" Profile setting of applicable
        /// </summary>
        public string OperatorPassword { get; set; }

        /// <summary>
        /// NotSet unless configured.
        /// </summary>
        public PrismBehavior Behavior { get; set; }

        public PrismAction PrismAction { get; set; }

        /// <summary>
        /// Null unless assigned, so check before iterating.
        /// </summary>
        public List<Characteristic> Characteristics { get; set; }

        public List<AsBuildsItem> AsBuildsItems { get; set; }
    }

}
