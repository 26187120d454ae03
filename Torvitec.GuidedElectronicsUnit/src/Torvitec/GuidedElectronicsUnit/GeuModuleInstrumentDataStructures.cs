/*
 * Decodes raw 32-bit register words into typed fields. Each struct takes the word in its
 * constructor, masks out each field, shifts it down to bit 0 and converts it to a bool, integer,
 * byte or enum. The private Bit and BitMask enums hold each field's position and width. The
 * structs keep no link to the hardware and hold only the values from one read.
 */
using System;

namespace Torvitec.GuidedElectronicsUnit
{
    /// <summary>
    /// This struct represents the EM Status register and its StatusFields.
    /// </summary>
    public struct EmStatus
    {
        /// <summary>
        /// Bit 0 is EmReset and bit 1 is GeuClock, and higher bits are ignored. For example,
        /// regValue 2 gives GeuClock 1 and EmReset 0, each cast to SignalState.
        /// </summary>
        public EmStatus(uint regValue) : this()
        {
            GeuClock = (SignalState)((regValue & (uint)BitMask.GeuClock) >> (int)BitIdx.GeuClock);
            // EmReset sits at bit 0, so it needs no shift.
            EmReset = (SignalState)(regValue & (uint)BitMask.EmReset);
        }

        private enum BitIdx { GeuClock = 1, EmReset = 0 };
        private enum BitMask { GeuClock = (1 << (int)BitIdx.GeuClock), EmReset = (1 << (int)BitIdx.EmReset) };

        public SignalState GeuClock { get; internal set; }
        public SignalState EmReset { get; internal set; }
    }


    /// <summary>
    /// This class represents the EDA Status register and its StatusFields.
    /// </summary>
    public struct EdaStatus
    {
        /// <summary>
        /// Bits 2-3, 6-7, 10 and 16-31 are not read. For example, status 0x2312 gives TerminalId 2,
        /// CryptoGoValue false, XcvrPowerMode 3, DataBusMode 1 and LowPowerMode 2, each mode cast
        /// to its enum.
        /// </summary>
        public EdaStatus(uint status) : this()
        {
            CryptoGoValue = Convert.ToBoolean(status & (uint)BitMask.CryptoGoValue);       // Bit 11		
            XcvrPowerMode = (EdaPowerMode)((status & (uint)BitMask.XcvrPowerMode) >> (int)Bit.XcvrPowerMode);   // Bits 8 -> 9	
            DataBusMode = (EdaDataBusMode)((status & (uint)BitMask.DataBusMode) >> (int)Bit.DataBusMode);     // Bits 4 -> 5	
            LowPowerMode = (EdaPowerMode)(status & (uint)BitMask.LowPowerMode);        // Bits 0 -> 1	
            // The literal 0xF000 has the same value as BitMask.TerminalId, so TerminalId is always
            // in the range 0 to 15.
            TerminalId = ((Int32)status & 0xF000) >> (int)Bit.TerminalId;
        }

        /// <summary>
        /// Bit Index of each Status Field
        /// </summary>
        private enum Bit { LowPowerMode = 0, DataBusMode = 4, XcvrPowerMode = 8, TerminalId = 12 };

        /// <summary>
        /// Bit Mask of each Status Field
        /// </summary>
        private enum BitMask { CryptoGoValue = (1 << 11), XcvrPowerMode = (3 << (int)Bit.XcvrPowerMode), DataBusMode = (3 << (int)Bit.DataBusMode), LowPowerMode = (3 << (int)Bit.LowPowerMode), TerminalId = (0xF << (int)Bit.TerminalId) };

        public bool CryptoGoValue { get; internal set; }
        public EdaPowerMode XcvrPowerMode { get; internal set; }
        public EdaDataBusMode DataBusMode { get; internal set; }
        public EdaPowerMode LowPowerMode { get; internal set; }
        public int TerminalId { get; internal set; }
    }


    /// <summary>
    /// Decodes the Cvcw register 
    /// </summary>
    public struct CvcwData
    {
        /// <summary>
        /// Size is the 4-bit field in bits 24-27, and Data3, Data2 and Data1 are the bytes at bits
        /// 16, 8 and 0, while bits 28-31 are dropped. For example, 0x03AABBCC gives Size 3, Data3
        /// 0xAA, Data2 0xBB and Data1 0xCC.
        /// </summary>
        public CvcwData(uint regValue) : this()
        {
            Size = (Int32)((regValue & (uint)BitMask.Size) >> (int)Bit.Size);
            // Masking and shifting leave at most 0xFF, so Convert.ToByte cannot overflow here.
            Data3 = Convert.ToByte((regValue & (uint)BitMask.Data3) >> (int)Bit.Data3);
            Data2 = Convert.ToByte((regValue & (uint)BitMask.Data2) >> (int)Bit.Data2);
            Data1 = Convert.ToByte(regValue & (uint)BitMask.Data1);
        }

        private enum Bit { Size = 24, Data3 = 16, Data2 = 8, Data1 = 0 };

        private enum BitMask { Size = (0xF << (int)Bit.Size), Data3 = (0xFF << (int)Bit.Data3), Data2 = (0xFF << (int)Bit.Data2), Data1 = (0xFF << (int)Bit.Data1) };

        public Int32 Size { get; internal set; }
        public byte Data1 { get; internal set; }
        public byte Data2 { get; internal set; }
        public byte Data3 { get; internal set; }
    }


    /// <summary>
    /// This class represents the EDA Config register and its StatusFields.
    /// </summary>
    public struct EdaConfig
    {
        /// <summary>
        /// Single-bit flags are tested with 1u shifted to their index. Multi-bit fields are masked
        /// by their width and shifted down: EdaNumCVClear takes 4 bits from bit 6, KwdlRFTemp 8
        /// bits from bit 16 and KwdlState 3 bits from bit 27. Bits 10-15 and 31 are not read.
        /// </summary>
        public EdaConfig(uint status) : this()
        {
            EdaPbitValid = Convert.ToBoolean(status & (1u << (int)Bit.EdaPbitValid));
            EdaPbitPass = Convert.ToBoolean(status & (1u << (int)Bit.EdaPbitPass));
            EdaCVReadyValid = Convert.ToBoolean(status & (1u << (int)Bit.EdaCVReadyValid));
            EdaCVReady = Convert.ToBoolean(status & (1u << (int)Bit.EdaCVReady));
            EdaCVClearPassFailValid = Convert.ToBoolean(status & (1u << (int)Bit.EdaCVClearPassFailValid));
            EdaCVClearPassFail = Convert.ToBoolean(status & (1u << (int)Bit.EdaCVClearPassFail));
            EdaNumCVClear = Convert.ToInt32((status & (0xFu << (int)Bit.EdaNumCVClear)) >> (int)Bit.EdaNumCVClear);
            // For example, status 0x00190000 gives KwdlRFTemp 25 and leaves every flag false.
            KwdlRFTemp = Convert.ToInt32((status & (0xFFu << (int)Bit.KwdlRFTemp)) >> (int)Bit.KwdlRFTemp);
            KwdlMbitPass = Convert.ToBoolean(status & (1u << (int)Bit.KwdlMbitPass));
            KwdlMbitComplete = Convert.ToBoolean(status & (1u << (int)Bit.KwdlMbitComplete));
            KwdlPbitPass = Convert.ToBoolean(status & (1u << (int)Bit.KwdlPbitPass));
            // The three bits give a raw value of 0 to 7, which is cast to KwdlState as it is.
            KwdlState = (KwdlState)((status & (7u << (int)Bit.KwdlState)) >> (int)Bit.KwdlState);
            KwdlLinkUp = Convert.ToBoolean(status & (1u << (int)Bit.KwdlLinkUp));
        }

        /// <summary>
        /// Holds only start positions, and each field's width is written where the constructor uses
        /// it.
        /// </summary>
        internal enum Bit { EdaPbitValid = 0, EdaPbitPass = 1, EdaCVReadyValid = 2, EdaCVReady = 3, EdaCVClearPassFailValid = 4, EdaCVClearPassFail = 5, EdaNumCVClear = 6, KwdlRFTemp = 16, KwdlMbitPass = 24, KwdlMbitComplete = 25, KwdlPbitPass = 26, KwdlState = 27, KwdlLinkUp = 30 };

        /// <summary>
        /// Unlike the other register structs, these setters are public, so callers may change a
        /// decoded value.
        /// </summary>
        public int KwdlRFTemp { get; set; }
        public bool EdaPbitValid { get; set; }
        public bool EdaCVReadyValid { get; set; }
        public bool EdaPbitPass { get; set; }
        public bool EdaCVReady { get; set; }
        public bool EdaCVClearPassFailValid { get; set; }
        public bool EdaCVClearPassFail { get; set; }
        public int EdaNumCVClear { get; set; }
        public bool KwdlMbitPass { get; set; }
        public bool KwdlMbitComplete { get; set; }
        public bool KwdlPbitPass { get; set; }
        public KwdlState KwdlState { get; set; }
        public bool KwdlLinkUp { get; set; }
    }
}
