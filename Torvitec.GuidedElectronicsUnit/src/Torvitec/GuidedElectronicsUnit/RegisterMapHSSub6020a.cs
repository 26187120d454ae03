namespace Torvitec.GuidedElectronicsUnit
{
    /// <summary>
    /// FPGA register map for the HSSub6020a. Each register pairs its byte address with the value it
    /// holds after reset. Blocks start at 0x200000 (Syrario standard), 0x204000 (Taurora),
    /// 0x220000 (Gator), 0x240000 (scratch RAM) and 0x280000 (interface card).
    /// </summary>
    public static class RegisterMapHSSub6020a
    {
        //FPGA Identification
        internal const ushort ExpectedCustID = 0x0002;
        /// <summary>
        /// ExpectedCustID and ExpectedAppID are both 0x0002, together giving DefaultTerLbAppCustId
        /// 0x00020002. Because the halves are equal, the default does not show which half holds
        /// which ID.
        /// </summary>
        internal const ushort ExpectedAppID = 0x0002;
        /// <summary>
        /// Equal to DefaultTerLbRevId, so a freshly loaded image reads back this value from
        /// TER_LB__REV_ID.
        /// </summary>
        internal const uint ExpectedRevID = 0x00000010;

        //Pointers
        internal const uint BufferPtr = 0x00040000; // Buffer pointer. Transfers around this area are direct to PXI. FPGA ignores addresses to buffer.
        /// <summary>
        /// Each DDR2 window spans 0x10000000 bytes (256 MiB). DDR2Ptr1 starts exactly where window
        /// 0 ends.
        /// </summary>
        internal const uint DDR2Ptr0 = 0x20000000;  // DDR2 memory area 0x20000000-0x2FFFFFFF. Most addresses in this area are ignored by the FPGA as well.
        internal const uint DDR2Ptr1 = 0x30000000;  // DDR2 memory area 0x30000000-0x3FFFFFFF. See comment above.


        /////////////////////////////////////////////
        //Terradyne standard logic offset addresses//
        /////////////////////////////////////////////
        public const uint TER_LB__FPGA_CONST = 0x00200000; // 'Protected' area for no-touch loading of FPGA constant value
        /// <summary>
        /// The following constants pair an address with its reset value. Keep each pair together
        /// when editing.
        /// </summary>
        public const uint DefaultTerLbFpgaConst = 0xDEAD4C01;

        public const uint TER_LB__APP_CUST_ID = 0x00200004; // ID devices for checking compatibility with loaded FPGA Image
        public const uint DefaultTerLbAppCustId = 0x00020002;

        public const uint TER_LB__REV_ID = 0x00200008; // Image's version ID
        public const uint DefaultTerLbRevId = 0x00000010;

        /// <summary>
        /// A default of 0 means the PLL reads unlocked until the hardware sets bit 0.
        /// </summary>
        public const uint TER_LB__PLL = 0x0020000C; // PLL_LOCKED is bit[0] (active high)
        public const uint DefaultTerLbPll = 0x00000000;

        public const uint TER_LB__VCCINT_DT = 0x00200010; // Vccint on Bank 0
        public const uint DefaultTerLbVccintDt = 0x00000000;

        public const uint TER_LB__VCCAUX = 0x00200014; // Vccaux on Bank 13
        public const uint DefaultTerLbVccaux = 0x00000000;

        /// <summary>
        /// Only the reset value is defined here. The entry count and base pointer are read from the
        /// hardware.
        /// </summary>
        public const uint TER_LB__FEATURE_IDX = 0x00200020; // Feature index Gives number of features and ptr to feature base addr
        public const uint DefaultTerLbFeatureIdx = 0x00000000;

        public const uint TER_LB__FEATURE_ENT = 0x00200024; // Directory of feature IDs in 4bit nibble format
        public const uint DefaultTerLbFeatureEnt = 0x00000000;

        public const uint TER_LB__SCRATCH0 = 0x00200030; // Scratch registers
        /// <summary>
        /// Scratch registers reset to distinct nonzero values, so a read that returns the default
        /// shows the register responds.
        /// </summary>
        public const uint DefaultTerLbScratch0 = 0x12161773;

        public const uint TER_LB__SCRATCH1 = 0x00200034; // Scratch registers
        public const uint DefaultTerLbScratch1 = 0x04191775;

        public const uint TER_LB__SCRATCH2 = 0x00200038; // Scratch registers
        public const uint DefaultTerLbScratch2 = 0x07041776;

        public const uint TER_LB__SOFT_RST_VAL = 0x0020005C; // Soft Reset Value
        /// <summary>
        /// Reset value of the soft-reset value register, kept next to the soft-reset control
        /// register that follows.
        /// </summary>
        public const uint DefaultTerLbSoftRstVal = 0xABCD1234;

        public const uint TER_LB__SOFT_RST_REG = 0x00200060; // Soft Reset Register
        public const uint DefaultTerLbSoftRstReg = 0x00000000;

        public const uint TER_LB__PXIE_EN = 0x00200064; // PXIE is enabled or not
        public const uint DefaultTerLbPxieEn = 0x00000001;

        /// <summary>
        /// Each block ends with a trash register and its address register at offsets 0xF8 and 0xFC
        /// from the block base, both resetting to 0xDEADDEAD.
        /// </summary>
        public const uint TER_LB_TRASH = 0x002000F8; // Trash Reg
        public const uint DefaultTerLbTrash = 0xDEADDEAD;

        public const uint TER_LB_TADDR = 0x002000FC; // Reg's trash addr
        public const uint DefaultTerLbTaddr = 0xDEADDEAD;


        /////////////////////////////////////////////
        //            KW OIM Datalink Engine       //
        /////////////////////////////////////////////
        public const uint DUC = 0x00200100; // Serial Datalink Engine
        public const uint DefaultDuc = 0x00000000;

        public const uint DUC_ROM = 0x00200200; // Tx Duc ROM
        public const uint DefaultDucRom = 0x00000000;


        /////////////////////////////////////////////
        //              Taurora to PXIE            //
        /////////////////////////////////////////////

        public const uint TAURORA__STATUS0 = 0x00204000; // Pcie Tx Status
        public const uint DefaultTauroraStatus0 = 0x00000000;

        public const uint TAURORA__STATUS1 = 0x00204004; // Pcie Rx Status
        public const uint DefaultTauroraStatus1 = 0x00000000;

        public const uint TAURORA__CONTROL0 = 0x00204008; // PCie Enable
        /// <summary>
        /// All 32 enable bits are set after reset.
        /// </summary>
        public const uint DefaultTauroraControl0 = 0xFFFFFFFF;

        public const uint TAURORA__TX_PKT_CNTS = 0x00204020; // Number of Pkts sent out by MIF
        public const uint DefaultTauroraTxPktCnts = 0x00000000;

        public const uint TAURORA__RX_PKT_CNTS = 0x00204024; // Number of Pkts Received by MIF
        public const uint DefaultTauroraRxPktCnts = 0x00000000;

        public const uint TAURORA__PAGE_ADDR = 0x00204030; // PI Size, Page Size and Base Addr
        public const uint DefaultTauroraPageAddr = 0x00000000;

        public const uint TAURORA__PCIE_HDR0 = 0x00204034; // Packet Type, Length
        public const uint DefaultTauroraPcieHdr0 = 0x6000000A;

        public const uint TAURORA__PCIE_HDR1 = 0x00204038; // Direction, Slot Num
        public const uint DefaultTauroraPcieHdr1 = 0x01A000FF;

        /// <summary>
        /// Holds the lower 32 bits of a 64-bit physical address.
        /// </summary>
        public const uint TAURORA__PCIE_ADDR1 = 0x0020403C; // Starting 32-bit Phys Addr Out of 64-bit
        public const uint DefaultTauroraPcieAddr1 = 0x00000000;

        public const uint TAURORA__TX_STALL = 0x00204048; // Stall Counter
        public const uint DefaultTauroraTxStall = 0x00000040;

        public const uint TRASH_REG_TAUR = 0x002040F8; // Trash Reg Taurora
        public const uint DefaultTrashRegTaur = 0xDEADDEAD;


        /////////////////////////////////////////////
        //                   GATOR                 //
        /////////////////////////////////////////////
        public const uint DUC_RAM = 0x00210000; // Gator DUC RAM
        public const uint DefaultDucRam = 0x00000000;

        /// <summary>
        /// The CL_ and GIT_ registers identify the loaded build and are read-only information.
        /// </summary>
        public const uint CL_DATE = 0x00220000; // Checklist date id's
        public const uint DefaultClDate = 0x00000000;

        public const uint CL_TIME = 0x00220004; // Checklist time id's
        public const uint DefaultClTime = 0x00000000;

        public const uint CL_VERSION = 0x00220008; // Checklist version id's
        public const uint DefaultClVersion = 0x00000010;

        public const uint CL_CAGE = 0x0022000C; // Checklist CAGE Codes
        public const uint DefaultClCage = 0x02015090;

        public const uint CL_CLC = 0x00220010; // Checklist CRC
        public const uint DefaultClClc = 0xD5040107;

        public const uint GIT_DIRTY = 0x00220014; // GIT Dirty Flag
        public const uint DefaultGitDirty = 0x00000000;

        /// <summary>
        /// The five GIT_HASH words form one 160-bit hash, from HASH0 holding bits 159:128 down to
        /// HASH4 holding bits 31:0. Reassemble them in that order.
        /// </summary>
        public const uint GIT_HASH0 = 0x00220018; // GIT Hash[159:128]
        public const uint DefaultGitHash0 = 0x00000000;

        public const uint GIT_HASH1 = 0x0022001C; // GIT Hash[127:96]
        public const uint DefaultGitHash1 = 0x00000000;

        public const uint GIT_HASH2 = 0x00220020; // GIT Hash[95:64]
        public const uint DefaultGitHash2 = 0x00000000;

        public const uint GIT_HASH3 = 0x00220024; // GIT Hash[63:32]
        public const uint DefaultGitHash3 = 0x00000000;

        public const uint GIT_HASH4 = 0x00220028; // GIT Hash[31:0]
        public const uint DefaultGitHash4 = 0x00000000;

        public const uint SCRATCH = 0x0022002C; // Scratch Register
        public const uint DefaultScratch = 0x87654321;

        public const uint SYS_HEALTH_STATUS = 0x00220030; // Global System Health Status
        public const uint DefaultSysHealthStatus = 0x00000000;

        /// <summary>
        /// The two stop patterns differ per half. Choose the pattern to match the half selected in
        /// SYS_SOFT_RST_REG.
        /// </summary>
        public const uint SYS_SOFT_RST_VALUE = 0x00220038; // Writing 09090909(if register is set to lower half) or A0A0A0A0(upper half) stops this
        public const uint DefaultSysSoftRstValue = 0x1234ABCD;

        public const uint SYS_SOFT_RST_REG = 0x0022003C; // High is Upper Half Soft Reset; Low is Lower Half
        public const uint DefaultSysSoftRstReg = 0x00000000;

        /// <summary>
        /// Pattern generator and checker pair. Both enable bits (PGEN_CON, PCHK_CON) default to 1.
        /// </summary>
        public const uint T1_32A0__PGEN = 0x00220044; // T132 Block's Test Module
        public const uint DefaultT132a0Pgen = 0x00000000;

        public const uint T1_32A0__PGEN_SEED = 0x00220048; // PG Seed Reg
        public const uint DefaultT132a0PgenSeed = 0x00000000;

        public const uint T1_32A0__PGEN_CON = 0x0022004C; // Pg Enable Bit
        public const uint DefaultT132a0PgenCon = 0x00000001;

        public const uint T1_32A0__PCHK = 0x00220050; // T132 PChecker
        public const uint DefaultT132a0Pchk = 0x00000000;

        public const uint T1_32A0__PCHK_SEED = 0x00220054; // PChk Seed Reg
        public const uint DefaultT132a0PchkSeed = 0x00000000;

        public const uint T1_32A0__PCHK_CON = 0x00220058; // Pchk Enable Bit
        public const uint DefaultT132a0PchkCon = 0x00000001;

        public const uint T1_32A0__PCHK_MASK = 0x0022005C; // PChk Mask Reg
        /// <summary>
        /// All bits are compared by default.
        /// </summary>
        public const uint DefaultT132a0PchkMask = 0xFFFFFFFF;

        public const uint T1_32A0__PCHK_ERR = 0x00220060; // PChk Error Base Addr's data
        public const uint DefaultT132a0PchkErr = 0x00000000;

        public const uint T1_32A0__PCHK_CNT = 0x00220064; // PChk Number of counts
        public const uint DefaultT132a0PchkCnt = 0x00000000;

        public const uint T1_32A0__CRC_CALC = 0x00220074; // Incoming CRC calc
        public const uint DefaultT132a0CrcCalc = 0x00000000;

        public const uint T1_32A0__CRC_RESULT = 0x00220078; // CRC calc being received
        public const uint DefaultT132a0CrcResult = 0x00000000;

        public const uint DUC__HP_HEAD = 0x0022007C; // HP Packet Start Hdr Buffer
        public const uint DefaultDucHpHead = 0x00000000;

        public const uint DUC__LP_HEAD = 0x00220080; // LP Packet Start Hdr Buffer
        public const uint DefaultDucLpHead = 0x00000000;

        public const uint DUC__LINK_ID = 0x00220084; // Link Packet Hdr Buffer
        public const uint DefaultDucLinkId = 0x00000000;

        public const uint DUC__CNTRL = 0x00220088; // DUC Control
        public const uint DefaultDucCntrl = 0x00000000;

        public const uint DUC__SRC = 0x0022008C; // Source address Control
        public const uint DefaultDucSrc = 0x00000000;

        public const uint DUC__DST = 0x00220090; // Destination address control.
        public const uint DefaultDucDst = 0x00000000;

        /// <summary>
        /// The register holds the product of N_LINK and B_LINK. For example, N_LINK 4 and B_LINK 3
        /// give 12 words.
        /// </summary>
        public const uint DUC__TX_CNT = 0x00220094; // Number of words selected for transmission(N-Link * B-Link)
        public const uint DefaultDucTxCnt = 0x00000000;

        public const uint DUC__N_LINK = 0x00220098; // Number of Link Words to send/receive after each non-link transmission
        public const uint DefaultDucNLink = 0x00000000;

        public const uint DUC__B_LINK = 0x0022009C; // Number of /PB/ to repeat after each Link Transmission
        public const uint DefaultDucBLink = 0x00000000;

        /// <summary>
        /// The DUC counts this register down during a skip, so a read shows the remaining count,
        /// not the value last written.
        /// </summary>
        public const uint DUC__SKIP_CNT = 0x002200A0; // This register is decrimental by DUC during Skip
        public const uint DefaultDucSkipCnt = 0x00000000;

        public const uint DUC__STATUS = 0x002200A4; // Sending/Waiting status of DUC
        public const uint DefaultDucStatus = 0x00000000;

        public const uint DUC__POST_CNT = 0x002200A8; // post count of DUC
        public const uint DefaultDucPostCnt = 0x00000000;

        public const uint DUC__TX_TIME = 0x002200AC; // Latest TX transmission time
        public const uint DefaultDucTxTime = 0x00000000;

        public const uint DUC__STALLED = 0x002200B0; // Number of stalled cycles in transmission
        public const uint DefaultDucStalled = 0x00000000;

        public const uint DDR2_STATUS = 0x002200B4; // DDR2 Status
        public const uint DefaultDdr2Status = 0x00000000;


        /////////////////////////////////////////////
        //         Programmable Trigger IQ         //
        /////////////////////////////////////////////

        public const uint PTIQ__CLEAR = 0x002200B8; // Reset ptiq
        public const uint DefaultPtiqClear = 0x00000000;

        public const uint PTIQ__IPR = 0x002200BC; // Interrupt flags
        public const uint DefaultPtiqIpr = 0x00000000;

        public const uint PTIQ__MASK = 0x002200C0; // Interrupt mask
        /// <summary>
        /// The eight low bits set give one mask bit per PTIQ channel 0-7.
        /// </summary>
        public const uint DefaultPtiqMask = 0x000000FF;

        public const uint PTIQ__FILTER0 = 0x002200C4; // defines edge filter for ptiq 0
        /// <summary>
        /// Each channel's filter defaults to its own bit, 1 &lt;&lt; n. For example, channel 5
        /// gives 0x20.
        /// </summary>
        public const uint DefaultPtiqFilter0 = 0x00000001;

        public const uint PTIQ__FILTER1 = 0x002200C8; // defines edge filter for ptiq 1
        public const uint DefaultPtiqFilter1 = 0x00000002;

        public const uint PTIQ__FILTER2 = 0x002200CC; // defines edge filter for ptiq 2
        public const uint DefaultPtiqFilter2 = 0x00000004;

        public const uint PTIQ__FILTER3 = 0x002200D0; // defines edge filter for ptiq 3
        public const uint DefaultPtiqFilter3 = 0x00000008;

        public const uint PTIQ__FILTER4 = 0x002200D4; // defines edge filter for ptiq 4
        public const uint DefaultPtiqFilter4 = 0x00000010;

        public const uint PTIQ__FILTER5 = 0x002200D8; // defines edge filter for ptiq 5
        public const uint DefaultPtiqFilter5 = 0x00000020;

        public const uint PTIQ__FILTER6 = 0x002200DC; // defines edge filter for ptiq 6
        public const uint DefaultPtiqFilter6 = 0x00000040;

        public const uint PTIQ__FILTER7 = 0x002200E0; // defines edge filter for ptiq 7
        public const uint DefaultPtiqFilter7 = 0x00000080;

        public const uint PTIQ__TEST_EN = 0x002200E4; // ptiq test bit
        public const uint DefaultPtiqTestEn = 0x00000000;

        public const uint PTIQ__TEST_INT = 0x002200E8; // define ptiq test pattern
        public const uint DefaultPtiqTestInt = 0x00000000;

        public const uint PTIQ__EDGE_EN = 0x002200EC; // edge enables ptiq
        /// <summary>
        /// All edge enables are set after reset.
        /// </summary>
        public const uint DefaultPtiqEdgeEn = 0xFFFFFFFF;

        public const uint PTIQ__ERROR = 0x002200F0; // ptiq errors
        public const uint DefaultPtiqError = 0x00000000;

        public const uint PTIQ__INVERT_EN = 0x002200F4; // Invert reg ptiq
        public const uint DefaultPtiqInvertEn = 0x00000000;

        /// <summary>
        /// The PTIQ_n_INT registers sit at 0x2200F8 + 4n. They share the 0xF8 offset that trash
        /// registers use in other blocks, so do not treat it as one here.
        /// </summary>
        public const uint PTIQ_0_INT = 0x002200F8; // UTC of int on ptiq0
        public const uint DefaultPtiq0Int = 0x00000000;

        public const uint PTIQ_1_INT = 0x002200FC; // UTC of int on ptiq1
        public const uint DefaultPtiq1Int = 0x00000000;

        public const uint PTIQ_2_INT = 0x00220100; // UTC of int on ptiq2
        public const uint DefaultPtiq2Int = 0x00000000;

        public const uint PTIQ_3_INT = 0x00220104; // UTC of int on ptiq3
        public const uint DefaultPtiq3Int = 0x00000000;

        public const uint PTIQ_4_INT = 0x00220108; // UTC of int on ptiq4
        public const uint DefaultPtiq4Int = 0x00000000;

        public const uint PTIQ_5_INT = 0x0022010C; // UTC of int on ptiq5
        public const uint DefaultPtiq5Int = 0x00000000;

        public const uint PTIQ_6_INT = 0x00220110; // UTC of int on ptiq6
        public const uint DefaultPtiq6Int = 0x00000000;

        public const uint PTIQ_7_INT = 0x00220114; // UTC of int on ptiq7
        public const uint DefaultPtiq7Int = 0x00000000;

        /// <summary>
        /// The PTIQ_n_CNT registers sit at 0x220118 + 4n. For example, channel 7 gives 0x220134.
        /// </summary>
        public const uint PTIQ_0_CNT = 0x00220118; // interrupt count for ptiq0
        public const uint DefaultPtiq0Cnt = 0x00000000;

        public const uint PTIQ_1_CNT = 0x0022011C; // interrupt count for PTIQ1
        public const uint DefaultPtiq1Cnt = 0x00000000;

        public const uint PTIQ_2_CNT = 0x00220120; // interrupt count for PTIQ2
        public const uint DefaultPtiq2Cnt = 0x00000000;

        public const uint PTIQ_3_CNT = 0x00220124; // interrupt count for PTIQ3
        public const uint DefaultPtiq3Cnt = 0x00000000;

        public const uint PTIQ_4_CNT = 0x00220128; // interrupt count for PTIQ4
        public const uint DefaultPtiq4Cnt = 0x00000000;

        public const uint PTIQ_5_CNT = 0x0022012C; // interrupt count for PTIQ5
        public const uint DefaultPtiq5Cnt = 0x00000000;

        public const uint PTIQ_6_CNT = 0x00220130; // interrupt count for PTIQ6
        public const uint DefaultPtiq6Cnt = 0x00000000;

        public const uint PTIQ_7_CNT = 0x00220134; // interrupt count for PTIQ7
        public const uint DefaultPtiq7Cnt = 0x00000000;

        /// <summary>
        /// Read back through EM_STATUS at 0x220204, which ResetEmStatus on the 6020a interface
        /// clears.
        /// </summary>
        public const uint EM_CONTROL = 0x00220138; // EM FIRE CONTROL
        public const uint DefaultEmControl = 0x00000000;

        public const uint FP_IO_CTRL = 0x00220140; // Fire Panel IO control
        public const uint DefaultFpIoCtrl = 0x00000001;


        /////////////////////////////////////////////
        //           Taurora T1-32 Wrapper         //
        /////////////////////////////////////////////
        public const uint EM_STATUS = 0x00220204; // EM Status
        public const uint DefaultEmStatus = 0x00000000;

        public const uint TRASH32A0 = 0x00220FF8; // Trash reg t132
        public const uint DefaultTrash32a0 = 0xDEADDEAD;

        public const uint TADDR32A0 = 0x00220FFC; // trash adddr t132
        public const uint DefaultTaddr32a0 = 0xDEADDEAD;


        /////////////////////////////////////////////
        //              INTERFACE CARD             //
        /////////////////////////////////////////////

        public const uint SCRATCH_RAM = 0x00240000; // Scratch RAM 
        public const uint DefaultScratchRam = 0x00000000;

        public const uint II_EM_VERSION = 0x00280000; // II Version Register 
        public const uint DefaultIiEmVersion = 0xD1000100;

        public const uint ADC0_SPI__DATA = 0x00280004; // ADC0 SPI Read/Write Data
        public const uint DefaultAdc0SpiData = 0x00000000;

        public const uint ADC1_SPI__DATA = 0x00280008; // ADC1 SPI Read/Write Data
        public const uint DefaultAdc1SpiData = 0x00000000;

        /// <summary>
        /// These registers carry the DAC bias value in bits 16:1, so the value is shifted left by
        /// one, and bit 0 is not part of it.
        /// </summary>
        public const uint DAC_SPI__BIAS0 = 0x0028000C; // DAC IDA_BIAS0 Voltage Bits [16:1]
        public const uint DefaultDacSpiBias0 = 0x00000000;

        public const uint DAC_SPI__BIAS1 = 0x00280010; // DAC IDA_BIAS1 Voltage Bits [16:1]
        public const uint DefaultDacSpiBias1 = 0x00000000;

        public const uint VID_ADC_LOCK = 0x00280014; // II Vid Adc Locked Status
        public const uint DefaultVidAdcLock = 0x00000000;

        public const uint VID_ADC_LO_STATUS = 0x00280018; // Adc DDR Frame Cross Lock
        public const uint DefaultVidAdcLoStatus = 0x00000001;

        public const uint IDA__CTRL = 0x00280020; // IDA 2 (Fire Panel)
        public const uint DefaultIdaCtrl = 0x00000000;

        /// <summary>
        /// PDATA0-4 reset to nonzero data words. PDATA5 is the only one resetting to 0.
        /// </summary>
        public const uint IDA__PDATA0 = 0x00280024; // IDA PDATA0 Registers
        public const uint DefaultIdaPdata0 = 0x007E01EC;

        public const uint IDA__PDATA1 = 0x00280028; // IDA PDATA1 Registers
        public const uint DefaultIdaPdata1 = 0x0240F800;

        public const uint IDA__PDATA2 = 0x0028002C; // IDA PDATA2 Registers
        public const uint DefaultIdaPdata2 = 0x1BD38000;

        public const uint IDA__PDATA3 = 0x00280030; // IDA PDATA3 Registers
        public const uint DefaultIdaPdata3 = 0x96D90103;

        public const uint IDA__PDATA4 = 0x00280034; // IDA PDATA4 Registers
        public const uint DefaultIdaPdata4 = 0x010DC6DC;

        public const uint IDA__PDATA5 = 0x00280038; // IDA PDATA5 Registers
        public const uint DefaultIdaPdata5 = 0x00000000;

        public const uint SDLC_TX__TX_INFO = 0x00280044; // Send word for SDLC Tx
        public const uint DefaultSdlcTxTxInfo = 0x00000000;

        public const uint STS__CTRL = 0x0028004C; // STS control bits
        public const uint DefaultStsCtrl = 0x00000003;

        public const uint INIT__CTRL = 0x00280050; // II Control Register
        public const uint DefaultInitCtrl = 0x00000001;

        /// <summary>
        /// Reset value 0x2 differs from INIT__CTRL's 0x1. Do not assume status mirrors control.
        /// </summary>
        public const uint INIT__STATUS = 0x00280054; // II Status Register
        public const uint DefaultInitStatus = 0x00000002;

        public const uint VOLT_MON__IDA_BIAS0 = 0x00280058; // Ida Bias0 Voltage
        public const uint DefaultVoltMonIdaBias0 = 0x00000000;

        public const uint VOLT_MON__IDA_BIAS1 = 0x0028005C; // IDA BIAS1 Voltage
        public const uint DefaultVoltMonIdaBias1 = 0x00000000;

        public const uint VOLT_MON__IDA_BIAS2 = 0x00280060; // Ida BIAS2 Voltage
        public const uint DefaultVoltMonIdaBias2 = 0x00000000;

        public const uint VOLT_MON__IDA_BIAS3 = 0x00280064; // Ida BIAS3 Voltage
        public const uint DefaultVoltMonIdaBias3 = 0x00000000;

        public const uint VOLT_MON__IDA_BIAS4 = 0x00280068; // Ida BIAS4 Voltage
        public const uint DefaultVoltMonIdaBias4 = 0x00000000;

        public const uint VOLT_MON__IDA_BIAS5 = 0x0028006C; // Ida BIAS5 Voltage
        public const uint DefaultVoltMonIdaBias5 = 0x00000000;

        public const uint VOLT_MON__II_PWR0 = 0x00280070; // IIPWR0 Voltage
        public const uint DefaultVoltMonIiPwr0 = 0x00000000;

        public const uint VOLT_MON__II_PWR1 = 0x00280074; // IIPWR1 Voltage
        public const uint DefaultVoltMonIiPwr1 = 0x00000000;

        public const uint VOLT_MON__IDA_TEMP = 0x00280078; // Ida Temp Voltage
        public const uint DefaultVoltMonIdaTemp = 0x00000000;

        public const uint TEMP_MON__II_TEMP = 0x0028007C; // II Temp Voltage
        public const uint DefaultTempMonIiTemp = 0x00000ABC;

        /// <summary>
        /// The only writable register in the PLL area. Its reset value is nonzero.
        /// </summary>
        public const uint PLL__CTRL = 0x0028008C; // PLL WRitable
        public const uint DefaultPllCtrl = 0x00230000;

        public const uint II_EM_TRASH = 0x002800F8; // Trash pulse reg
        public const uint DefaultIiEmTrash = 0xDEADDEAD;

        public const uint II_EM_TADDR = 0x002800FC; // Trash pulse addr
        public const uint DefaultIiEmTaddr = 0xDEADDEAD;
    }
}
