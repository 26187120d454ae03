/*
 * Splits one word into two 16-bit counts: the high half is RxWrCount and the low half is
 * TxWrCount. For example, 0x00030010 gives Rx 3 and Tx 16.
 */
namespace Torvitec.GuidedElectronicsUnit
{
    public struct SdlcFifoWrCount
    {
        public SdlcFifoWrCount(uint count)
        {
            RxWrCount = (int) ((count & 0xFFFF0000u) >> 16);
            TxWrCount = (int) (count & 0xFFFFu);
        }

        public int RxWrCount { get; internal set; }
        public int TxWrCount { get; internal set; }
    }
}
