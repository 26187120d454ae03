/*
 * Event data holding an auto-forward buffer level together with a text that describes it.
 */
using System;

namespace Torvitec.GuidedElectronicsUnit
{
    public sealed class SdlcEventArgs : EventArgs
    {
        /// <summary>
        /// With no level given, the text is empty and the level is Empty.
        /// </summary>
        internal SdlcEventArgs()
        {
            Message = String.Empty;
            PrecentageFull = AutoForwardBufferCapacity.Empty;
        }
        internal SdlcEventArgs(AutoForwardBufferCapacity level)
        {
            // Any level other than HalfFull or Full, including values outside the enum, gets the
            // default text.
            switch (level)
            {
                case AutoForwardBufferCapacity.HalfFull:
                    Message = "Buffer is at 50% capacity.";
                    break;
                case AutoForwardBufferCapacity.Full:
                    Message = "Buffer is full and no longer capturing data.";
                    break;
                default:
                    Message = "Buffer is less than half full or empty";
                    break;
            }
            PrecentageFull = level;
        }
        /// <summary>
        /// Both setters are public, so a handler can overwrite the text and the level.
        /// </summary>
        public string Message { get; set; }
        public AutoForwardBufferCapacity PrecentageFull { get; set; }
    }
}
