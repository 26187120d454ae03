/*
 * Decodes the three low bits of an IMU configuration word: bit 2 is KwTestMode, bit 1 RxEnable and
 * bit 0 TxEnable. For example, 5 sets KwTestMode and TxEnable.
 */
using System;

namespace Torvitec.GuidedElectronicsUnit
{
    public struct ImuConfig
    {
        public ImuConfig(uint status)
        {
            KwTestMode = Convert.ToBoolean(status & 4u);
            RxEnable = Convert.ToBoolean(status & 2u);
            TxEnable = Convert.ToBoolean(status & 1u);
        }
        public bool KwTestMode { get; }
        public bool RxEnable { get; }
        public bool TxEnable { get; }
    }
}
