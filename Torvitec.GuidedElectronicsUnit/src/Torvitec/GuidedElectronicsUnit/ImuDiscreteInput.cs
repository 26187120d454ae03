/*
 * Decodes an IMU discrete-input word into eleven SignalState values. Each bit is masked, turned
 * into a bool, then into 0 or 1, and cast to SignalState. Bits 0–5 hold the inputs and bits 8–12
 * their simulated counterparts. Bits 6, 7 and those above 12 are not read.
 */
using System;

namespace Torvitec.GuidedElectronicsUnit
{
    public struct ImuDiscreteInput
    {
        public ImuDiscreteInput(uint status)
        {
            // Trace for status 513 (0x201): bit 0 is set, so ExternalSync is 1; bit 9 (512) is
            // set, so SimPowerOnreset is 1; every other field is 0.
            ExternalSync = (SignalState) Convert.ToInt32(Convert.ToBoolean(status & (uint) BitMask.ExternalSync));
            PowerOnreset = (SignalState) Convert.ToInt32(Convert.ToBoolean(status & (uint) BitMask.PowerOnreset));
            FastRestart = (SignalState) Convert.ToInt32(Convert.ToBoolean(status & (uint) BitMask.FastRestart));
            NotCommandBit = (SignalState) Convert.ToInt32(Convert.ToBoolean(status & (uint) BitMask.NotCommandBit));
            NotInhibitBit = (SignalState) Convert.ToInt32(Convert.ToBoolean(status & (uint) BitMask.NotInhibitBit));
            InhibitPowerOnReset = (SignalState) Convert.ToInt32(Convert.ToBoolean(status & (uint) BitMask.InhibitPowerOnReset));
            SimExternalSync = (SignalState) Convert.ToInt32(Convert.ToBoolean(status & (uint) BitMask.SimExternalSync));
            SimPowerOnreset = (SignalState) Convert.ToInt32(Convert.ToBoolean(status & (uint) BitMask.SimPowerOnreset));
            SimFastRestart = (SignalState) Convert.ToInt32(Convert.ToBoolean(status & (uint) BitMask.SimFastRestart));
            SimNotCommandBit = (SignalState) Convert.ToInt32(Convert.ToBoolean(status & (uint) BitMask.SimNotCommandBit));
            SimNotInhibitBit = (SignalState) Convert.ToInt32(Convert.ToBoolean(status & (uint) BitMask.SimNotInhibitBit));
        }
        /// <summary>
        /// Setters are internal, so outside the assembly these values come only from the
        /// constructor.
        /// </summary>
        public SignalState SimNotInhibitBit { get; internal set; }
        public SignalState SimNotCommandBit { get; internal set; }
        public SignalState SimFastRestart { get; internal set; }
        public SignalState SimExternalSync { get; internal set; }
        public SignalState SimPowerOnreset { get; internal set; }
        public SignalState ExternalSync { get; internal set; }
        public SignalState FastRestart { get; internal set; }
        public SignalState NotCommandBit { get; internal set; }
        public SignalState NotInhibitBit { get; internal set; }
        public SignalState PowerOnreset { get; internal set; }
        public SignalState InhibitPowerOnReset { get; internal set; }

        /// <summary>
        /// Each Sim mask is its plain counterpart shifted left by 8 (ExternalSync 1 to 256, up to
        /// NotInhibitBit 16 to 4096); InhibitPowerOnReset (32) has no Sim counterpart.
        /// </summary>
        internal enum BitMask
        {
            ExternalSync = 1,
            PowerOnreset = 2,
            FastRestart = 4,
            NotCommandBit = 8,
            NotInhibitBit = 16,
            InhibitPowerOnReset = 32,
            SimExternalSync = 256,
            SimPowerOnreset = 512,
            SimFastRestart = 1024,
            SimNotCommandBit = 2048,
            SimNotInhibitBit = 4096
        }
    }
}
