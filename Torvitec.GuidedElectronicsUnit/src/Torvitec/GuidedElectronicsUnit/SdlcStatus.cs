/*
 * Decodes an SDLC status word into seventeen flags, one for each of bits 0–16; bits above 16 are
 * not read. Some property names differ from their mask names: DrError feeds DrOverrunError,
 * InterruptLB feeds InternalLoopback and Rba feeds RxBadAddrError. For example, 0x244 (512 + 64 +
 * 4) sets RxMessageDone, RxFifoEmpty and TxFifoEmpty.
 */
using System;

namespace Torvitec.GuidedElectronicsUnit
{
    public struct SdlcStatus
    {
        public SdlcStatus(uint status)
        {
            // A flag is true when its bit is non-zero.
            DrOverrunError = Convert.ToBoolean(status & (uint) BitMask.DrError);
            RxInhibited = Convert.ToBoolean(status & (uint) BitMask.RxInhibit);
            TxInhibited = Convert.ToBoolean(status & (uint) BitMask.TxInhibit);
            EchoLoopback = Convert.ToBoolean(status & (uint) BitMask.Echo);
            InternalLoopback = Convert.ToBoolean(status & (uint) BitMask.InterruptLB);
            RxMessageAborted = Convert.ToBoolean(status & (uint) BitMask.RxAbort);
            RxMessageFcsError = Convert.ToBoolean(status & (uint) BitMask.RxFcs);
            RxMessageDone = Convert.ToBoolean(status & (uint) BitMask.RxDone);
            RxBadAddrError = Convert.ToBoolean(status & (uint) BitMask.Rba);
            RxFifoOverflowed = Convert.ToBoolean(status & (uint) BitMask.RxFifoOverflow);
            RxFifoEmpty = Convert.ToBoolean(status & (uint) BitMask.RxFifoEmpty);
            RxFifoFull = Convert.ToBoolean(status & (uint) BitMask.RxFifoFull);
            RxActive = Convert.ToBoolean(status & (uint) BitMask.RxActive);
            TxFifoOverflowed = Convert.ToBoolean(status & (uint) BitMask.TxFifoOverflow);
            TxFifoEmpty = Convert.ToBoolean(status & (uint) BitMask.TxFifoEmpty);
            TxFifoFull = Convert.ToBoolean(status & (uint) BitMask.TxFifoFull);
            TxActive = Convert.ToBoolean(status & (uint) BitMask.TxActive);
        }




        public bool DrOverrunError { get; internal set; }
        public bool RxInhibited { get; internal set; }
        public bool EchoLoopback { get; internal set; }
        public bool InternalLoopback { get; internal set; }
        public bool RxMessageAborted { get; internal set; }
        public bool RxMessageFcsError { get; internal set; }
        public bool RxMessageDone { get; internal set; }
        public bool RxBadAddrError { get; internal set; }
        public bool RxFifoOverflowed { get; internal set; }
        public bool RxFifoEmpty { get; internal set; }
        public bool TxInhibited { get; internal set; }
        public bool RxFifoFull { get; internal set; }
        public bool RxActive { get; internal set; }
        public bool TxActive { get; internal set; }
        public bool TxFifoOverflowed { get; internal set; }
        public bool TxFifoEmpty { get; internal set; }
        public bool TxFifoFull { get; internal set; }

        /// <summary>
        /// Bit positions run from DrError at 16 down to TxActive at 0.
        /// </summary>
        private enum BitMask
        {
            DrError = 1 << 16,
            RxInhibit = 1 << 15,
            TxInhibit = 1 << 14,
            Echo = 1 << 13,
            InterruptLB = 1 << 12,
            RxAbort = 1 << 11,
            RxFcs = 1 << 10,
            RxDone = 1 << 9,
            Rba = 1 << 8,
            RxFifoOverflow = 1 << 7,
            RxFifoEmpty = 1 << 6,
            RxFifoFull = 1 << 5,
            RxActive = 1 << 4,
            TxFifoOverflow = 1 << 3,
            TxFifoEmpty = 1 << 2,
            TxFifoFull = 1 << 1,
            TxActive = 1
        }
    }
}
