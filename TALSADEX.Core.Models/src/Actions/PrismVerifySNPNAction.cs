using System;

namespace TALSADEX.Core.Models.Actions
{
    /// <summary>
    /// Checks a serial and part number against the ERP system. It is always created unrecordable,
    /// so its result is not stored.
    /// </summary>
    [Serializable()]
    public class PrismVerifySNPNAction : RequestedAction
    {
        public PrismVerifySNPNAction(TestSession testSession) : base(testSession)
        {
            // Set in both constructors because neither one chains to the other.
            IsUnrecordable = true;
        }

        public PrismVerifySNPNAction()
        {
            IsUnrecordable = true;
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
        /// Given separately from TestSession, so it can differ from the session's values.
        /// </summary>
        public string SerialNumber { get; set; }

        public string PartNumber { get; set; }

    }
}
