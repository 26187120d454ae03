/*
 * Decodes a 14-bit scoreboard word, returned by FetchScoreboard, in which each bit flags one
 * message type. Each property is true when its bit is non-zero, and bits above 13 are not read.
 * The BitMask enum gives the layout, from EdaCVClearControlMessage at bit 13 (8192) down to
 * EdaLowPowerModeControlMessage at bit 0.
 */
using System;

namespace Torvitec.GuidedElectronicsUnit
{
    public struct Scoreboard
    {
        /// <summary>
        /// Example: 8321 (0x2081) = 8192 + 128 + 1, so only EdaCVClearControlMessage,
        /// EdaCryptoGoControlMessage and EdaLowPowerModeControlMessage are true.
        /// </summary>
        public Scoreboard(uint status)
        {
            // Convert.ToBoolean on a uint is true for any non-zero value, so each masked bit
            // becomes true or false.
            EdaCVClearControlMessage = Convert.ToBoolean(status & (uint)BitMask.EdaCVClearControlMessage);
            MtdCarrierEnableMessage = Convert.ToBoolean(status & (uint)BitMask.MtdCarrierEnableMessage);
            KwEchoMessage = Convert.ToBoolean(status & (uint) BitMask.KwEchoMessage);
            KwdlAntennaSelectMessage = Convert.ToBoolean(status & (uint) BitMask.KwdlAntennaSelectMessage);
            KwdlStateControlStatusRequestMessage = Convert.ToBoolean(status & (uint) BitMask.KwdlStateControlStatusRequestMessage);
            KwdlInitializeMessage = Convert.ToBoolean(status & (uint) BitMask.KwdlInitializeMessage);
            EdaCryptoGoControlMessage = Convert.ToBoolean(status & (uint) BitMask.EdaCryptoGoControlMessage);
            EdaTerminalIDControlMessage = Convert.ToBoolean(status & (uint) BitMask.EdaTerminalIDControlMessage);
            EdaGeneralStatusRequestMessage = Convert.ToBoolean(status & (uint) BitMask.EdaGeneralStatusRequestMessage);
            EdaCVControlMessage = Convert.ToBoolean(status & (uint) BitMask.EdaCVControlMessage);
            EdaCVCWControlMessage = Convert.ToBoolean(status & (uint) BitMask.EdaCVCWControlMessage);
            EdaTransceiverPowerControlMessage =Convert.ToBoolean(status & (uint) BitMask.EdaTransceiverPowerControlMessage);
            EdaDataBusModeControlMessage = Convert.ToBoolean(status & (uint) BitMask.EdaDataBusModeControlMessage);
            EdaLowPowerModeControlMessage = Convert.ToBoolean(status & (uint) BitMask.EdaLowPowerModeControlMessage);
        }

        public bool EdaCVClearControlMessage { get; internal set; }
        public bool EdaCVControlMessage { get; internal set; }
        public bool EdaGeneralStatusRequestMessage { get; internal set; }
        public bool EdaTerminalIDControlMessage { get; internal set; }
        public bool EdaCryptoGoControlMessage { get; internal set; }
        public bool KwdlInitializeMessage { get; internal set; }
        public bool KwdlStateControlStatusRequestMessage { get; internal set; }
        public bool KwdlAntennaSelectMessage { get; internal set; }
        public bool KwEchoMessage { get; internal set; }
        public bool MtdCarrierEnableMessage { get; internal set; }
        public bool EdaCVCWControlMessage { get; internal set; }
        public bool EdaTransceiverPowerControlMessage { get; internal set; }
        public bool EdaDataBusModeControlMessage { get; internal set; }
        public bool EdaLowPowerModeControlMessage { get; internal set; }

        /// <summary>
        /// One distinct power of two per member, so no two flags share a bit.
        /// </summary>
        internal enum BitMask
        {
            EdaCVClearControlMessage=8192,
            MtdCarrierEnableMessage=4096,
            KwEchoMessage = 2048,
            KwdlAntennaSelectMessage=1024,
            KwdlStateControlStatusRequestMessage=512,
            KwdlInitializeMessage=256,
            EdaCryptoGoControlMessage=128,
            EdaTerminalIDControlMessage=64,
            EdaGeneralStatusRequestMessage=32,
            EdaCVControlMessage=16,
            EdaCVCWControlMessage=8,
            EdaTransceiverPowerControlMessage=4,
            EdaDataBusModeControlMessage=2,
            EdaLowPowerModeControlMessage=1
        }
    }
}
