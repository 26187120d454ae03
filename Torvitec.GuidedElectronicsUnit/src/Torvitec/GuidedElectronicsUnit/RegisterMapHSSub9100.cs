/*
 * Names the 32-bit register addresses of an FPGA device and pairs each one with a Default value,
 * along with the identifiers and internal pointers used alongside them. Everything is a
 * compile-time constant in a static class, so there is no shared state and no call order to
 * respect; callers read these values and hand them to whatever performs the register accesses. The
 * addresses fall into blocks starting at 0x200000, 0x220000, 0x240000, 0x280000 and 0x2A0000, and
 * registers inside a block are mostly four bytes apart. A few constants are followed by a gap much
 * larger than one word before the next constant, such as DUC_ROM, SCRATCH_RAM and TAURORA_RAM.
 */
namespace Torvitec.GuidedElectronicsUnit
{
    /// <summary>
    /// Public const values are copied into calling assemblies when those assemblies compile, so a
    /// changed address or default here reaches another assembly only after it is rebuilt; the
    /// internal constants below are visible only inside this assembly.
    /// </summary>
    public static class RegisterMapHSSub9100
    {
        // These are used to verify the FPGA image is compatible with this register map header.
        internal const ushort ExpectedCustID = 2;
        /// <summary>
        /// Packed with AppID in the upper 16 bits and CustID in the lower 16 bits, these two give
        /// DefaultTerLbAppCustId: (4 &lt;&lt; 16) | 2 = 0x00040002. Changing either one without
        /// that default makes them disagree.
        /// </summary>
        internal const ushort ExpectedAppID = 4;
        /// <summary>
        /// Matches DefaultTerLbRevId and DefaultClVersion, both 0x9, so the three agree only while
        /// they are changed together.
        /// </summary>
        internal const uint ExpectedRevID = 9;
		
        /// <summary>
        /// At 0x40000 this lies below 0x200000, where the lowest register block here begins, so it
        /// overlaps none of the addresses in this class.
        /// </summary>
        internal const uint BufferPtr = 0x40000;
        /// <summary>
        /// Declared as uint because 0xC0000000 is larger than int.MaxValue and would not fit in an
        /// int constant.
        /// </summary>
        internal const uint DDRAxiPtr = 0xC0000000; // Raw AXI address
	
        /// <summary>
        /// Starts the 0x200000 block. Each public address is followed by its Default constant,
        /// which takes the address name in PascalCase without underscores, for example
        /// TER_LB__FPGA_CONST and DefaultTerLbFpgaConst.
        /// </summary>
        public const uint TER_LB__FPGA_CONST = 0x200000;
        public const uint DefaultTerLbFpgaConst = 0xDEAD4701;
        public const uint TER_LB__APP_CUST_ID = 0x200004;
        public const uint DefaultTerLbAppCustId = 0x00040002;
        public const uint TER_LB__REV_ID = 0x200008;
        public const uint DefaultTerLbRevId = 0x9;
        public const uint TER_LB__PLL = 0x20000C;
        public const uint DefaultTerLbPll = 0x0;
        public const uint TER_LB__VCCINT_DT = 0x200010;
        public const uint DefaultTerLbVccintDt = 0x0;
        public const uint TER_LB__VCCAUX = 0x200014;
        public const uint DefaultTerLbVccaux = 0x0;
        /// <summary>
        /// Offsets 0x200018 and 0x20001C have no constant, so FEATURE_IDX comes eight bytes after
        /// VCCAUX; FEATURE_IDX and FEATURE_ENT are adjacent words.
        /// </summary>
        public const uint TER_LB__FEATURE_IDX = 0x200020;
        public const uint DefaultTerLbFeatureIdx = 0x0;
        public const uint TER_LB__FEATURE_ENT = 0x200024;
        public const uint DefaultTerLbFeatureEnt = 0x0;
        public const uint TER_LB__SCRATCH0 = 0x200030;
        public const uint DefaultTerLbScratch0 = 0x12161773;
        public const uint TER_LB__SCRATCH1 = 0x200034;
        public const uint DefaultTerLbScratch1 = 0x04191775;
        public const uint TER_LB__SCRATCH2 = 0x200038;
        public const uint DefaultTerLbScratch2 = 0x07041776;
        /// <summary>
        /// Its default 0xABCD1234 has the same two 16-bit halves as DefaultSysSoftRstValue
        /// (0x1234ABCD) in the 0x220000 block, but in swapped order, so the two values are not
        /// interchangeable. SOFT_RST_VAL sits one word before SOFT_RST_REG.
        /// </summary>
        public const uint TER_LB__SOFT_RST_VAL = 0x20005C;
        public const uint DefaultTerLbSoftRstVal = 0xABCD1234;
        public const uint TER_LB__SOFT_RST_REG = 0x200060;
        public const uint DefaultTerLbSoftRstReg = 0x0;
        public const uint TER_LB__PXIE_EN = 0x200064;
        public const uint DefaultTerLbPxieEn = 0x1;
        /// <summary>
        /// TER_LB_TRASH and TER_LB_TADDR take the last two words below 0x200100, where DUC begins.
        /// TRASH32A0/TADDR32A0 and EM_TRASH/EM_TADDR take the last two words of their 0x1000-byte
        /// blocks, and all six default to 0xDEADDEAD.
        /// </summary>
        public const uint TER_LB_TRASH = 0x2000F8;
        public const uint DefaultTerLbTrash = 0xDEADDEAD;
        public const uint TER_LB_TADDR = 0x2000FC;
        public const uint DefaultTerLbTaddr = 0xDEADDEAD;
        /// <summary>
        /// DUC at 0x200100, DUC_ROM at 0x201000 and DUC_RAM at 0x202000 are followed by gaps of
        /// 0xF00 and 0x1000 bytes before the next constant, and no constant is defined inside those
        /// gaps.
        /// </summary>
        public const uint DUC = 0x200100;
        public const uint DefaultDuc = 0x0;
        public const uint DUC_ROM = 0x201000;
        public const uint DefaultDucRom = 0x0;
        public const uint DUC_RAM = 0x202000;
        public const uint DefaultDucRam = 0x0;
        /// <summary>
        /// Starts the 0x220000 block, which runs to TADDR32A0 at 0x220FFC.
        /// </summary>
        public const uint CL_DATE = 0x220000;
        public const uint DefaultClDate = 0x20220904;
        public const uint CL_TIME = 0x220004;
        public const uint DefaultClTime = 0x17494800;
        public const uint CL_VERSION = 0x220008;
        public const uint DefaultClVersion = 0x9;
        public const uint CL_CAGE = 0x22000C;
        public const uint DefaultClCage = 0x02015090;
        public const uint CL_CLC = 0x220010;
        public const uint DefaultClClc = 0xD5040111;
        public const uint GIT_DIRTY = 0x220014;
        public const uint DefaultGitDirty = 0x0;
        /// <summary>
        /// GIT_HASH0 to GIT_HASH4 are five consecutive words, from 0x220018 to 0x220028, 160 bits
        /// in all, and each one defaults to zero.
        /// </summary>
        public const uint GIT_HASH0 = 0x220018;
        public const uint DefaultGitHash0 = 0x0;
        public const uint GIT_HASH1 = 0x22001C;
        public const uint DefaultGitHash1 = 0x0;
        public const uint GIT_HASH2 = 0x220020;
        public const uint DefaultGitHash2 = 0x0;
        public const uint GIT_HASH3 = 0x220024;
        public const uint DefaultGitHash3 = 0x0;
        public const uint GIT_HASH4 = 0x220028;
        public const uint DefaultGitHash4 = 0x0;
        public const uint SCRATCH = 0x22002C;
        public const uint DefaultScratch = 0x87654321;
        public const uint SYS_HEALTH_STATUS = 0x220030;
        public const uint DefaultSysHealthStatus = 0x0;
        /// <summary>
        /// Offset 0x220034 has no constant, so SYS_SOFT_RST_VALUE sits eight bytes after
        /// SYS_HEALTH_STATUS.
        /// </summary>
        public const uint SYS_SOFT_RST_VALUE = 0x220038;
        public const uint DefaultSysSoftRstValue = 0x1234ABCD;
        public const uint SYS_SOFT_RST_REG = 0x22003C;
        public const uint DefaultSysSoftRstReg = 0x0;
        /// <summary>
        /// The PGEN group (PGEN, PGEN_SEED, PGEN_CON) and the PCHK group (PCHK, PCHK_SEED,
        /// PCHK_CON) use the same word order. PCHK adds MASK, ERR and CNT, and both CON defaults
        /// are 0x1.
        /// </summary>
        public const uint T1_32A0__PGEN = 0x220044;
        public const uint DefaultT132a0Pgen = 0x0;
        public const uint T1_32A0__PGEN_SEED = 0x220048;
        public const uint DefaultT132a0PgenSeed = 0x0;
        public const uint T1_32A0__PGEN_CON = 0x22004C;
        public const uint DefaultT132a0PgenCon = 0x1;
        public const uint T1_32A0__PCHK = 0x220050;
        public const uint DefaultT132a0Pchk = 0x0;
        public const uint T1_32A0__PCHK_SEED = 0x220054;
        public const uint DefaultT132a0PchkSeed = 0x0;
        public const uint T1_32A0__PCHK_CON = 0x220058;
        public const uint DefaultT132a0PchkCon = 0x1;
        /// <summary>
        /// The default 0xFFFFFFFF has all 32 bits set, unlike the zero defaults around it.
        /// </summary>
        public const uint T1_32A0__PCHK_MASK = 0x22005C;
        public const uint DefaultT132a0PchkMask = 0xFFFFFFFF;
        public const uint T1_32A0__PCHK_ERR = 0x220060;
        public const uint DefaultT132a0PchkErr = 0x0;
        public const uint T1_32A0__PCHK_CNT = 0x220064;
        public const uint DefaultT132a0PchkCnt = 0x0;
        /// <summary>
        /// Offsets 0x220068, 0x22006C and 0x220070 have no constant, so CRC_CALC comes 0x10 bytes
        /// after PCHK_CNT.
        /// </summary>
        public const uint T1_32A0__CRC_CALC = 0x220074;
        public const uint DefaultT132a0CrcCalc = 0x0;
        public const uint T1_32A0__CRC_RESULT = 0x220078;
        public const uint DefaultT132a0CrcResult = 0x0;
        /// <summary>
        /// The DUC__ group is fourteen consecutive words, from HP_HEAD at 0x22007C to STALLED at
        /// 0x2200B0, and all of them default to zero. Offset 0x2200B4 is then skipped before
        /// PTIQ__CLEAR.
        /// </summary>
        public const uint DUC__HP_HEAD = 0x22007C;
        public const uint DefaultDucHpHead = 0x0;
        public const uint DUC__LP_HEAD = 0x220080;
        public const uint DefaultDucLpHead = 0x0;
        public const uint DUC__LINK_ID = 0x220084;
        public const uint DefaultDucLinkId = 0x0;
        public const uint DUC__CNTRL = 0x220088;
        public const uint DefaultDucCntrl = 0x0;
        public const uint DUC__SRC = 0x22008C;
        public const uint DefaultDucSrc = 0x0;
        public const uint DUC__DST = 0x220090;
        public const uint DefaultDucDst = 0x0;
        public const uint DUC__TX_CNT = 0x220094;
        public const uint DefaultDucTxCnt = 0x0;
        public const uint DUC__N_LINK = 0x220098;
        public const uint DefaultDucNLink = 0x0;
        public const uint DUC__B_LINK = 0x22009C;
        public const uint DefaultDucBLink = 0x0;
        public const uint DUC__SKIP_CNT = 0x2200A0;
        public const uint DefaultDucSkipCnt = 0x0;
        public const uint DUC__STATUS = 0x2200A4;
        public const uint DefaultDucStatus = 0x0;
        public const uint DUC__POST_CNT = 0x2200A8;
        public const uint DefaultDucPostCnt = 0x0;
        public const uint DUC__TX_TIME = 0x2200AC;
        public const uint DefaultDucTxTime = 0x0;
        public const uint DUC__STALLED = 0x2200B0;
        public const uint DefaultDucStalled = 0x0;
        public const uint PTIQ__CLEAR = 0x2200B8;
        public const uint DefaultPtiqClear = 0x0;


        public const uint PTIQ__IPR = 0x2200BC;
        public const uint DefaultPtiqIpr = 0x0;
        /// <summary>
        /// The MASK default 0xFF covers bits 0 to 7, and FILTERn defaults to 1 &lt;&lt; n, so
        /// FILTER0 is 0x1 and FILTER5 is 0x20. Each of the eight filters starts with a different
        /// single bit inside that mask.
        /// </summary>
        public const uint PTIQ__MASK = 0x2200C0;
        public const uint DefaultPtiqMask = 0xFF;
        public const uint PTIQ__FILTER0 = 0x2200C4;
        public const uint DefaultPtiqFilter0 = 0x1;
        public const uint PTIQ__FILTER1 = 0x2200C8;
        public const uint DefaultPtiqFilter1 = 0x2;
        public const uint PTIQ__FILTER2 = 0x2200CC;
        public const uint DefaultPtiqFilter2 = 0x4;
        public const uint PTIQ__FILTER3 = 0x2200D0;
        public const uint DefaultPtiqFilter3 = 0x8;
        public const uint PTIQ__FILTER4 = 0x2200D4;
        public const uint DefaultPtiqFilter4 = 0x10;
        public const uint PTIQ__FILTER5 = 0x2200D8;
        public const uint DefaultPtiqFilter5 = 0x20;
        public const uint PTIQ__FILTER6 = 0x2200DC;
        public const uint DefaultPtiqFilter6 = 0x40;
        public const uint PTIQ__FILTER7 = 0x2200E0;
        public const uint DefaultPtiqFilter7 = 0x80;
        public const uint PTIQ__TEST_EN = 0x2200E4;
        public const uint DefaultPtiqTestEn = 0x0;
        public const uint PTIQ__TEST_INT = 0x2200E8;
        public const uint DefaultPtiqTestInt = 0x0;
        /// <summary>
        /// EDGE_EN defaults to all 32 bits set, while TEST_EN, TEST_INT and INVERT_EN default to
        /// zero.
        /// </summary>
        public const uint PTIQ__EDGE_EN = 0x2200EC;
        public const uint DefaultPtiqEdgeEn = 0xFFFFFFFF;
        public const uint PTIQ__ERROR = 0x2200F0;
        public const uint DefaultPtiqError = 0x0;
        public const uint PTIQ__INVERT_EN = 0x2200F4;
        public const uint DefaultPtiqInvertEn = 0x0;
        /// <summary>
        /// PTIQ_n_INT sits at 0x2200F8 + 4n, so PTIQ_3_INT is 0x2200F8 + 0xC = 0x220104. The run
        /// crosses from 0x2200FC to 0x220100 without a gap.
        /// </summary>
        public const uint PTIQ_0_INT = 0x2200F8;
        public const uint DefaultPtiq0Int = 0x0;
        public const uint PTIQ_1_INT = 0x2200FC;
        public const uint DefaultPtiq1Int = 0x0;
        public const uint PTIQ_2_INT = 0x220100;
        public const uint DefaultPtiq2Int = 0x0;
        public const uint PTIQ_3_INT = 0x220104;
        public const uint DefaultPtiq3Int = 0x0;
        public const uint PTIQ_4_INT = 0x220108;
        public const uint DefaultPtiq4Int = 0x0;
        public const uint PTIQ_5_INT = 0x22010C;
        public const uint DefaultPtiq5Int = 0x0;
        public const uint PTIQ_6_INT = 0x220110;
        public const uint DefaultPtiq6Int = 0x0;
        public const uint PTIQ_7_INT = 0x220114;
        public const uint DefaultPtiq7Int = 0x0;
        /// <summary>
        /// PTIQ_n_CNT sits at 0x220118 + 4n and starts one word after PTIQ_7_INT at 0x220114, so
        /// PTIQ_7_CNT lands at 0x220118 + 0x1C = 0x220134.
        /// </summary>
        public const uint PTIQ_0_CNT = 0x220118;
        public const uint DefaultPtiq0Cnt = 0x0;
        public const uint PTIQ_1_CNT = 0x22011C;
        public const uint DefaultPtiq1Cnt = 0x0;
        public const uint PTIQ_2_CNT = 0x220120;
        public const uint DefaultPtiq2Cnt = 0x0;
        public const uint PTIQ_3_CNT = 0x220124;
        public const uint DefaultPtiq3Cnt = 0x0;
        public const uint PTIQ_4_CNT = 0x220128;
        public const uint DefaultPtiq4Cnt = 0x0;
        public const uint PTIQ_5_CNT = 0x22012C;
        public const uint DefaultPtiq5Cnt = 0x0;
        public const uint PTIQ_6_CNT = 0x220130;
        public const uint DefaultPtiq6Cnt = 0x0;
        public const uint PTIQ_7_CNT = 0x220134;
        public const uint DefaultPtiq7Cnt = 0x0;
        /// <summary>
        /// Offsets 0x220138 and 0x22013C have no constant before PIM_CTRL, which defaults to 0x1.
        /// </summary>
        public const uint PIM_CTRL = 0x220140;
        public const uint DefaultPimCtrl = 0x1;
        public const uint TRASH32A0 = 0x220FF8;
        public const uint DefaultTrash32a0 = 0xDEADDEAD;
        public const uint TADDR32A0 = 0x220FFC;
        public const uint DefaultTaddr32a0 = 0xDEADDEAD;
        /// <summary>
        /// SCRATCH_RAM is the only constant in the 0x240000 block. The next constant starts at
        /// 0x280000, 0x40000 bytes later.
        /// </summary>
        public const uint SCRATCH_RAM = 0x240000;
        public const uint DefaultScratchRam = 0x0;
        /// <summary>
        /// GS_KW at 0x280000, IMU at 0x280030, EDA_ACS at 0x280090 and EDA_APT at 0x2800A8 each
        /// begin with the same six words in the same order: CONTROL, STATUS, FIFO_WR_CNT, MSG_CNT,
        /// RX_DATA and TX_INFO. In each of the four, STATUS is at base + 4 and TX_INFO at base +
        /// 0x14.
        /// </summary>
        public const uint GS_KW__CONTROL = 0x280000;
        public const uint DefaultGsKwControl = 0x0;
        public const uint GS_KW__STATUS = 0x280004;
        /// <summary>
        /// 0x44 has bits 0x04 and 0x40 set, the same values that SdlcStatusBits gives TxFifoEmpty
        /// and RxFifoEmpty. IMU__STATUS has this default too, while the EDA_ACS and EDA_APT status
        /// defaults are zero.
        /// </summary>
        public const uint DefaultGsKwStatus = 0x44;
        public const uint GS_KW__FIFO_WR_CNT = 0x280008;
        public const uint DefaultGsKwFifoWrCnt = 0x0;
        public const uint GS_KW__MSG_CNT = 0x28000C;
        public const uint DefaultGsKwMsgCnt = 0x0;
        public const uint GS_KW__RX_DATA = 0x280010;
        public const uint DefaultGsKwRxData = 0x0;
        public const uint GS_KW__TX_INFO = 0x280014;
        public const uint DefaultGsKwTxInfo = 0x0;
        public const uint GS_KW__SYNC = 0x280018;
        public const uint DefaultGsKwSync = 0x0;
        public const uint DACS_DISC_IN = 0x28001C;
        public const uint DefaultDacsDiscIn = 0x0;
        /// <summary>
        /// FRM_CTRL and EODS_WIDTH come before the IMU's six-word layout. Offsets 0x280028 and
        /// 0x28002C have no constant, which puts IMU__CONTROL at 0x280030.
        /// </summary>
        public const uint IMU__FRM_CTRL = 0x280020;
        public const uint DefaultImuFrmCtrl = 0x43D12;
        public const uint IMU__EODS_WIDTH = 0x280024;
        public const uint DefaultImuEodsWidth = 0x63;
        public const uint IMU__CONTROL = 0x280030;
        public const uint DefaultImuControl = 0x0;
        public const uint IMU__STATUS = 0x280034;
        public const uint DefaultImuStatus = 0x44;
        public const uint IMU__FIFO_WR_CNT = 0x280038;
        public const uint DefaultImuFifoWrCnt = 0x0;
        public const uint IMU__MSG_CNT = 0x28003C;
        public const uint DefaultImuMsgCnt = 0x0;
        public const uint IMU__RX_DATA = 0x280040;
        public const uint DefaultImuRxData = 0x0;
        public const uint IMU__TX_INFO = 0x280044;
        public const uint DefaultImuTxInfo = 0x0;
        public const uint IMU__CONFIG = 0x280048;
        public const uint DefaultImuConfig = 0x0;
        public const uint IMU__DISC_IN = 0x28004C;
        public const uint DefaultImuDiscIn = 0x0;
        /// <summary>
        /// From VEL_DLTA_X to RAW_GCNT_Z the nonzero defaults all differ from one another, and
        /// STS_SUM is the only one among them that defaults to zero.
        /// </summary>
        public const uint IMU__VEL_DLTA_X = 0x280050;
        public const uint DefaultImuVelDltaX = 0x1111;
        public const uint IMU__VEL_DLTA_Y = 0x280054;
        public const uint DefaultImuVelDltaY = 0x2222;
        public const uint IMU__VEL_DLTA_Z = 0x280058;
        public const uint DefaultImuVelDltaZ = 0x3333;
        public const uint IMU__AGL_DLTA_X = 0x28005C;
        public const uint DefaultImuAglDltaX = 0x4444;
        public const uint IMU__AGL_DLTA_Y = 0x280060;
        public const uint DefaultImuAglDltaY = 0x5555;
        public const uint IMU__AGL_DLTA_Z = 0x280064;
        public const uint DefaultImuAglDltaZ = 0x6666;
        public const uint IMU__STS_SUM = 0x280068;
        public const uint DefaultImuStsSum = 0x0;
        public const uint IMU__MODE_MUX = 0x28006C;
        public const uint DefaultImuModeMux = 0x8888;
        public const uint IMU__MUX_DATA = 0x280070;
        public const uint DefaultImuMuxData = 0x9999;
        public const uint IMU__RAW_GCNT_X = 0x280074;
        public const uint DefaultImuRawGcntX = 0xAAAA;
        public const uint IMU__RAW_GCNT_Y = 0x280078;
        public const uint DefaultImuRawGcntY = 0xBBBB;
        public const uint IMU__RAW_GCNT_Z = 0x28007C;
        public const uint DefaultImuRawGcntZ = 0xCCCC;
        public const uint IMU__CHECKSUM = 0x280080;
        public const uint DefaultImuChecksum = 0x4448;
        public const uint EDA_ACS__CONTROL = 0x280090;
        public const uint DefaultEdaAcsControl = 0x0;
        public const uint EDA_ACS__STATUS = 0x280094;
        public const uint DefaultEdaAcsStatus = 0x0;
        public const uint EDA_ACS__FIFO_WR_CNT = 0x280098;
        public const uint DefaultEdaAcsFifoWrCnt = 0x0;
        public const uint EDA_ACS__MSG_CNT = 0x28009C;
        public const uint DefaultEdaAcsMsgCnt = 0x0;
        public const uint EDA_ACS__RX_DATA = 0x2800A0;
        public const uint DefaultEdaAcsRxData = 0x0;
        public const uint EDA_ACS__TX_INFO = 0x2800A4;
        public const uint DefaultEdaAcsTxInfo = 0x0;
        public const uint EDA_APT__CONTROL = 0x2800A8;
        public const uint DefaultEdaAptControl = 0x0;
        public const uint EDA_APT__STATUS = 0x2800AC;
        public const uint DefaultEdaAptStatus = 0x0;
        public const uint EDA_APT__FIFO_WR_CNT = 0x2800B0;
        public const uint DefaultEdaAptFifoWrCnt = 0x0;
        public const uint EDA_APT__MSG_CNT = 0x2800B4;
        public const uint DefaultEdaAptMsgCnt = 0x0;
        public const uint EDA_APT__RX_DATA = 0x2800B8;
        public const uint DefaultEdaAptRxData = 0x0;
        public const uint EDA_APT__TX_INFO = 0x2800BC;
        public const uint DefaultEdaAptTxInfo = 0x0;
        /// <summary>
        /// EDA_A__CFG through EDA_A__KWDL_STS are seven words, from 0x2800C0 to 0x2800D8, and they
        /// follow EDA_APT__TX_INFO at 0x2800BC without a gap.
        /// </summary>
        public const uint EDA_A__CFG = 0x2800C0;
        public const uint DefaultEdaACfg = 0x750000F;
        public const uint EDA_A__EDA_STS = 0x2800C4;
        public const uint DefaultEdaAEdaSts = 0x201;
        public const uint EDA_A__CVCW_RX_DATA = 0x2800C8;
        public const uint DefaultEdaACvcwRxData = 0x0;
        public const uint EDA_A__CV_RX_CNT = 0x2800CC;
        public const uint DefaultEdaACvRxCnt = 0x0;
        public const uint EDA_A__CV_RX_DATA = 0x2800D0;
        public const uint DefaultEdaACvRxData = 0x0;
        public const uint EDA_A__SCOREBOARD = 0x2800D4;
        public const uint DefaultEdaAScoreboard = 0x0;
        public const uint EDA_A__KWDL_STS = 0x2800D8;
        public const uint DefaultEdaAKwdlSts = 0x0;
        /// <summary>
        /// A second run of GS_KW__ registers starts at 0x280100, apart from the six-word GS_KW
        /// group at 0x280000. Its FWD_DEST_ADDR default, 0xA0000, equals DefaultHeaderDst and
        /// DefaultRamDst in the TAURORA block.
        /// </summary>
        public const uint GS_KW__FWD_EN = 0x280100;
        public const uint DefaultGsKwFwdEn = 0x0;
        public const uint GS_KW__FWD_DEST_ADDR = 0x280104;
        public const uint DefaultGsKwFwdDestAddr = 0xA0000;
        /// <summary>
        /// SYS_ADDR_H0, SYS_ADDR_L0 and SYS_DW_CNT0 are repeated in the same order by the set
        /// ending in 1, which starts 0xC bytes later at 0x280114. SYS_ADDR_SEL then follows at
        /// 0x280120.
        /// </summary>
        public const uint GS_KW__SYS_ADDR_H0 = 0x280108;
        public const uint DefaultGsKwSysAddrH0 = 0x0;
        public const uint GS_KW__SYS_ADDR_L0 = 0x28010C;
        public const uint DefaultGsKwSysAddrL0 = 0x0;
        public const uint GS_KW__SYS_DW_CNT0 = 0x280110;
        public const uint DefaultGsKwSysDwCnt0 = 0x0;
        public const uint GS_KW__SYS_ADDR_H1 = 0x280114;
        public const uint DefaultGsKwSysAddrH1 = 0x0;
        public const uint GS_KW__SYS_ADDR_L1 = 0x280118;
        public const uint DefaultGsKwSysAddrL1 = 0x0;
        public const uint GS_KW__SYS_DW_CNT1 = 0x28011C;
        public const uint DefaultGsKwSysDwCnt1 = 0x0;
        public const uint GS_KW__SYS_ADDR_SEL = 0x280120;
        public const uint DefaultGsKwSysAddrSel = 0x0;
        public const uint GS_KW__FWD_STATUS = 0x280124;
        public const uint DefaultGsKwFwdStatus = 0x0;
        /// <summary>
        /// Offsets 0x280128 and 0x28012C have no constant, so FLTR_EN comes eight bytes after
        /// FWD_STATUS.
        /// </summary>
        public const uint GS_KW__FLTR_EN = 0x280130;
        public const uint DefaultGsKwFltrEn = 0x0;
        public const uint GS_KW__FLTR_ID = 0x280134;
        public const uint DefaultGsKwFltrId = 0x0;
        public const uint GS_KW__FLTR_CNT = 0x280138;
        public const uint DefaultGsKwFltrCnt = 0x0;
        public const uint STRESS__CFG = 0x280200;
        public const uint DefaultStressCfg = 0x0;
        public const uint EM_TRASH = 0x280FF8;
        public const uint DefaultEmTrash = 0xDEADDEAD;
        public const uint EM_TADDR = 0x280FFC;
        public const uint DefaultEmTaddr = 0xDEADDEAD;
        /// <summary>
        /// TAURORA at 0x2A0000 is followed by a 0x1000-byte gap before TAURORA__STATUS at 0x2A1000.
        /// No constant lies between TAURORA__TRASH at 0x2A10F8 and TAURORA_RAM at 0x2A4000, which
        /// ends the list.
        /// </summary>
        public const uint TAURORA = 0x2A0000;
        public const uint DefaultTaurora = 0x0;
        public const uint TAURORA__STATUS = 0x2A1000;
        public const uint DefaultTauroraStatus = 0x0;
        /// <summary>
        /// Offsets 0x2A1004 and 0x2A1008 have no constant, so GO sits three words after STATUS.
        /// </summary>
        public const uint TAURORA__GO = 0x2A100C;
        public const uint DefaultTauroraGo = 0x0;
        public const uint TX_HEADER__LEN = 0x2A1010;
        public const uint DefaultTxHeaderLen = 0x0;
        public const uint TX_HEADER__BE = 0x2A1014;
        public const uint DefaultTxHeaderBe = 0x0;
        public const uint TX_HEADER__ADDR_H = 0x2A1018;
        public const uint DefaultTxHeaderAddrH = 0x0;
        public const uint TX_HEADER__ADDR_L = 0x2A101C;
        public const uint DefaultTxHeaderAddrL = 0x0;
        public const uint SMSN0__CONTROL = 0x2A1020;
        public const uint DefaultSmsn0Control = 0xF00;
        public const uint SMSN0__ADDR = 0x2A1024;
        public const uint DefaultSmsn0Addr = 0x2007C;
        public const uint SMSN0__DATA_DADDRH = 0x2A1028;
        public const uint DefaultSmsn0DataDaddrh = 0x0;
        public const uint SMSN0__DATA_DADDRL = 0x2A102C;
        public const uint DefaultSmsn0DataDaddrl = 0xA0130;
        /// <summary>
        /// The HEADER__ and RAM__ groups each hold eight words in the same order: ID, DMA_CTRL,
        /// SRC, DST, BYTE_CNT, NXP, CBLP and SKP_COUNT. RAM__ starts 0x20 bytes after HEADER__, so
        /// a field's RAM__ address is its HEADER__ address plus 0x20; for SRC, 0x2A1038 + 0x20 =
        /// 0x2A1058.
        /// </summary>
        public const uint HEADER__ID = 0x2A1030;
        public const uint DefaultHeaderId = 0xAAAAAAAA;
        public const uint HEADER__DMA_CTRL = 0x2A1034;
        /// <summary>
        /// 0x3014 and 0x3010, the HEADER__ and RAM__ DMA_CTRL defaults, differ only in bit 0x04.
        /// </summary>
        public const uint DefaultHeaderDmaCtrl = 0x3014;
        public const uint HEADER__SRC = 0x2A1038;
        public const uint DefaultHeaderSrc = 0xA0110;
        public const uint HEADER__DST = 0x2A103C;
        public const uint DefaultHeaderDst = 0xA0000;
        /// <summary>
        /// BYTE_CNT defaults to 0x10 (sixteen) in the HEADER__ group and to zero in the RAM__
        /// group. Likewise, NXP defaults to 0xA0150 here and to zero there.
        /// </summary>
        public const uint HEADER__BYTE_CNT = 0x2A1040;
        public const uint DefaultHeaderByteCnt = 0x10;
        public const uint HEADER__NXP = 0x2A1044;
        public const uint DefaultHeaderNxp = 0xA0150;
        public const uint HEADER__CBLP = 0x2A1048;
        public const uint DefaultHeaderCblp = 0x0;
        public const uint HEADER__SKP_COUNT = 0x2A104C;
        public const uint DefaultHeaderSkpCount = 0x0;
        public const uint RAM__ID = 0x2A1050;
        public const uint DefaultRamId = 0xBBBBBBBB;
        public const uint RAM__DMA_CTRL = 0x2A1054;
        public const uint DefaultRamDmaCtrl = 0x3010;
        public const uint RAM__SRC = 0x2A1058;
        public const uint DefaultRamSrc = 0xA4000;
        public const uint RAM__DST = 0x2A105C;
        public const uint DefaultRamDst = 0xA0000;
        public const uint RAM__BYTE_CNT = 0x2A1060;
        public const uint DefaultRamByteCnt = 0x0;
        public const uint RAM__NXP = 0x2A1064;
        public const uint DefaultRamNxp = 0x0;
        public const uint RAM__CBLP = 0x2A1068;
        public const uint DefaultRamCblp = 0x0;
        public const uint RAM__SKP_COUNT = 0x2A106C;
        public const uint DefaultRamSkpCount = 0x0;
        /// <summary>
        /// NFC_FIFO at 0x2A1070 directly follows RAM__SKP_COUNT at 0x2A106C, and its default 0x300
        /// has bits 8 and 9 set.
        /// </summary>
        public const uint TAURORA__NFC_FIFO = 0x2A1070;
        public const uint DefaultTauroraNfcFifo = 0x300;
        /// <summary>
        /// Like the TRASH constants in the other blocks, this one defaults to 0xDEADDEAD, but it
        /// sits at 0x2A10F8 rather than in the last two words of a 0x1000-byte block, and no TADDR
        /// constant follows it.
        /// </summary>
        public const uint TAURORA__TRASH = 0x2A10F8;
        public const uint DefaultTauroraTrash = 0xDEADDEAD;
        public const uint TAURORA_RAM = 0x2A4000;
        public const uint DefaultTauroraRam = 0x0;
    }
}
