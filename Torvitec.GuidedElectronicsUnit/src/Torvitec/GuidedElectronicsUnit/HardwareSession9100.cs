/*
 * Presents one register-mapped board as several device views, all implemented by a single object:
 * low-level access, an encryptor/decryptor emulator with two SDLC channels, a synchronous data
 * link, discretes, an inertial measurement unit emulator and test control. Most members pack or
 * unpack bit fields of 32-bit registers through ReadRegister, WriteRegister or ReadModifyWrite
 * with a mask. The auto-forward path holds the state: SetupBackgroundWorker allocates two host PAM
 * buffers, hands their addresses to the hardware and starts a polling worker. That worker swaps
 * buffers whenever the active one holds data and copies the filled one into a byte queue, which
 * FetchMessageData drains under responseDataLock. componentLock keeps the worker's buffer swaps
 * apart from register sequences that take it, and the worker frees both PAM buffers when it ends,
 * so setup must run again before data is collected anew.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Torvitec.GuidedElectronicsUnit
{
    /// <summary>
    /// Every interface is implemented explicitly, so callers reach a member only through its
    /// interface or through the view properties below.
    /// </summary>
    internal class HardwareSession9100 : HardwareSession, IGuidedElectronicsUnitLowLevelHSSub9100,
                                         IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulator,
                                         IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA,
                                         IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelACS,
                                         IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelAPT,
                                         IGuidedElectronicsUnitGsKwSyncronousDataLinkControl,
                                         IGuidedElectronicsUnitDiscrete,
                                         IGuidedElectronicsUnitInertialMeasurementUnitEmulator,
                                         IGuidedElectronicsUnitTestControl
    {
        #region Instance variables

        /// <summary>
        /// Handle returned by PAM_Alloc for the first buffer; compared with CurrentPam to tell
        /// which buffer is selected, and freed when the worker ends.
        /// </summary>
        private int pam0;
        private int pam1;
        /// <summary>
        /// Address taken from PAM_FetchBufferInfo for pam0 and written to GS_KW__SYS_ADDR_H0 during
        /// setup; pamAddr1 goes to the H1 register in the same way.
        /// </summary>
        private ulong pamAddr0;
        private ulong pamAddr1;
        /// <summary>
        /// Emptied by Reset.
        /// </summary>
        private Queue<RxSdlcMessage> sdlcMessages;
        /// <summary>
        /// Holds the configured capacity and the highest queue length seen; its InitialCapacity
        /// sets both thresholds in BufferCapacity.
        /// </summary>
        private RxSdlcAutoForwardBuffer autoForwardMessageBuffer;
        /// <summary>
        /// Replaced in SetupBackgroundWorker by half the requested size, so the two PAM buffers
        /// together equal bufferSize.
        /// </summary>
        private int pamBufferSize = 1024 * 1024; // PAM BUffer is 1 MB
        /// <summary>
        /// Bytes copied out of the PAM buffers by the worker and handed out by FetchMessageData;
        /// both the enqueue and the drain take responseDataLock.
        /// </summary>
        private Queue<Byte> gsMcKwSdlcData = new Queue<Byte>();

        #endregion

        #region Instance constants

        /// <summary>
        /// Bit index, not a mask, of this input within DACS_DISC_IN.
        /// </summary>
        private const int NcDacsKwOrdEnBit = 0x0000;

        #endregion


        #region Constructors

        public HardwareSession9100()
        {
            ApplicationConstant = 0x00004701;
            ApplicationPrefix = "GEU";
            ChipId = "G1";
            AdcBitCount = 12;
            WordSwap = false;

            ExpectedApplicationId = RegisterMapHSSub9100.ExpectedAppID;
            ExpectedCustomerId = RegisterMapHSSub9100.ExpectedCustID;
            ExpectedRevisionId = RegisterMapHSSub9100.ExpectedRevID;

            // The housekeeping registers sit at fixed offsets after the constant register:
            // customer ID +0x4, revision +0x8, PLL status +0xC, VCCINT and die temperature +0x10,
            // VCCAUX +0x14.
            RegisterConstant = RegisterMapHSSub9100.TER_LB__FPGA_CONST;
            RegisterApplicationCustomerId = RegisterConstant + 0x4;
            RegisterRevisionId = RegisterConstant + 0x8;
            RegisterPllStatus = RegisterConstant + 0xC;
            RegisterVccIntDieTemp = RegisterConstant + 0x10;
            RegisterVccAux = RegisterConstant + 0x14;

            sdlcMessages = new Queue<RxSdlcMessage>();
        }

        #endregion

        #region Instance properties

        /// <summary>
        /// Each view property returns this, so every view shares the same registers, locks and
        /// queues.
        /// </summary>
        public IGuidedElectronicsUnitLowLevelHSSub9100 LowLevel { get { return this; } }
        public IGuidedElectronicsUnitGsKwSyncronousDataLinkControl GsKwSDLC { get { return this; } }
        public IGuidedElectronicsUnitDiscrete Discrete { get { return this; } }
        public IGuidedElectronicsUnitInertialMeasurementUnitEmulator ImuEmulator { get { return this; } }
        public IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulator EdaEmulator { get { return this; } }
        public IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA ChannelA { get { return this; } }
        public IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelACS CS { get { return this; } }
        public IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelAPT PT { get { return this; } }
        public IGuidedElectronicsUnitTestControl Test { get { return this; } }

        protected readonly object messageLock = new object();

        /// <summary>
        /// Guards gsMcKwSdlcData between the polling worker, which enqueues, and FetchMessageData,
        /// which copies and clears.
        /// </summary>
        protected readonly object responseDataLock = new object();


        /// <summary>
        /// Bit flags of GS_KW__FWD_EN; SetupBackgroundWorker writes all three at once as 0x7 (1 | 2
        /// | 4).
        /// </summary>
        private enum AutoForwardControl
        {
            EnableOn = 0x1,
            TlpHeaderEnable = 0x2,
            SizeEnable = 0x4,
        }


        /// <summary>
        /// The worker drains the PAM buffers only while this equals 0x000A0000, the value setup
        /// writes; any other destination pauses collection without stopping the worker.
        /// </summary>
        private UInt32 AutoForwardDestination { get; set; }
        #endregion

        #region Instance methods


        protected override void GetInitialDefaults()
        {
            base.GetInitialDefaults();
        }


        protected override void SetDefaults()
        {
            base.SetDefaults();
        }


        /// <summary>
        /// Milliseconds passed to Thread.Sleep between polls.
        /// </summary>
        internal int pollingInterval;
        internal BackgroundWorker messageChecker;
        private const int rxMaxWaitTime = 5;
        /// <summary>
        /// The order matters: the buffers are allocated, pre-filled and their addresses written to
        /// H0 and H1 before SetAutoForwardDestination toggles the select register, forwarding is
        /// enabled after that, and the worker starts last. Example: bufferSize 2,097,152 gives two
        /// 1,048,576-byte PAM buffers and a queue capacity of 2,097,152 bytes.
        /// </summary>
        internal void SetupBackgroundWorker(int bufferSize, int interval)
        {
            messageChecker = new BackgroundWorker
            {
                WorkerSupportsCancellation = true
            };
            pollingInterval = interval;

            // Sets the capacity BufferCapacity checks; half of it is the half-full warning level.
            autoForwardMessageBuffer.InitialCapacity = bufferSize;
            pamBufferSize = bufferSize / 2;
            messageChecker.DoWork += new DoWorkEventHandler(CheckForMessages);
            pam0 = TerHsiSession.PAM_Alloc("SDLC Buffer 0", pamBufferSize);
            pam1 = TerHsiSession.PAM_Alloc("SDLC Buffer 1", pamBufferSize);
            pamAddr0 = (ulong)(TerHsiSession.PAM_FetchBufferInfo(pam0)[0]);
            pamAddr1 = (ulong)(TerHsiSession.PAM_FetchBufferInfo(pam1)[0]);
            // One array is reused: filled with 0xb0 and written to buffer 0, then refilled with
            // 0xb1 and written to buffer 1.
            byte[] fillPattern = new byte[pamBufferSize];
            for (int i = 0; i < pamBufferSize; i++)
            {
                fillPattern[i] = 0xb0;
            }
            TerHsiSession.PAM_Write(pam0, 0, fillPattern);
            for (int i = 0; i < pamBufferSize; i++)
            {
                fillPattern[i] = 0xb1;
            }
            TerHsiSession.PAM_Write(pam1, 0, fillPattern);

            TerHsiSession.LB_Write64(RegisterMapHSSub9100.GS_KW__SYS_ADDR_H0, pamAddr0);
            TerHsiSession.LB_Write64(RegisterMapHSSub9100.GS_KW__SYS_ADDR_H1, pamAddr1);
            // Selects buffer 0 in hardware and mirrors that in CurrentPam, so the next
            // SwitchPamBuffer goes to buffer 1.
            TerHsiSession.LB_Write32(RegisterMapHSSub9100.GS_KW__SYS_ADDR_SEL, 0);
            CurrentPam = pam0;

            // Two toggles inside SetAutoForwardDestination return to buffer 0, so buffer 0 is
            // still selected when the worker starts.
            SetAutoForwardDestination(0x000a0000);
            // Enables all three AutoForwardControl bits through a read-modify-write confined to
            // bits 0 to 2.
            AutoForwardEnabled = 0x7;
            messageChecker.RunWorkerAsync();
        }

        /// <summary>
        /// The two switches end on the buffer that was selected before, but each waits for
        /// FWD_STATUS to report the new selection, and the destination register is written only
        /// after both waits return.
        /// </summary>
        private void SetAutoForwardDestination(UInt32 destination)
        {
            AutoForwardDestination = destination;
            SwitchPamBuffer();
            SwitchPamBuffer();
            WriteRegister(RegisterMapHSSub9100.GS_KW__FWD_DEST_ADDR, AutoForwardDestination);
        }

        /// <summary>
        /// Reads return the whole FWD_EN register; writes change only bits 0 to 2.
        /// </summary>
        private int AutoForwardEnabled
        {
            get { return (int)ReadRegister(RegisterMapHSSub9100.GS_KW__FWD_EN); }
            set { ReadModifyWrite(RegisterMapHSSub9100.GS_KW__FWD_EN, (UInt32)value, 0x7); }
        }

        /// <summary>
        /// Holds one of the two PAM handles, not an index; SwitchPamBuffer converts between handle
        /// and index.
        /// </summary>
        private int CurrentPam { get; set; }

        /// <summary>
        /// When CurrentPam is pam0 the next index is 1, otherwise 0. CurrentPam is updated only
        /// after BusyBitWait16 returns, so if the wait throws it still names the previous buffer.
        /// </summary>
        private void SwitchPamBuffer()
        {
            var nextPamIndex = CurrentPam == pam0 ? 1 : 0;
            WriteRegister(RegisterMapHSSub9100.GS_KW__SYS_ADDR_SEL, (UInt32)nextPamIndex);
            // Waits for the upper 16 bits of FWD_STATUS to show the newly selected index.
            BusyBitWait16(RegisterMapHSSub9100.GS_KW__FWD_STATUS, RegisterHalf.Upper, (ushort)nextPamIndex, 1, 0.5);
            CurrentPam = nextPamIndex == 0 ? pam0 : pam1;
        }

        /// <summary>
        /// Raised on the worker thread when CheckForMessages ends through an exception, carrying
        /// that exception's message.
        /// </summary>
        public event EventHandler<SdlcEventArgs> AutoForwardProcessExited;

        /// <summary>
        /// Raised on the worker thread at each move to HalfFull and to Full.
        /// </summary>
        public event EventHandler<SdlcEventArgs> AutoForwardBufferCapacityWarning;


        /// <summary>
        /// Runs on the BackgroundWorker until cancellation is requested or an exception ends it;
        /// each pass at most swaps the buffers once and copies one filled buffer into the queue.
        /// </summary>
        internal void CheckForMessages(object sender, DoWorkEventArgs e)
        {
            try
            {
                long frequency = Stopwatch.Frequency;
                var timer = Stopwatch.StartNew();

                while (!messageChecker.CancellationPending)
                {
                    if (AutoForwardDestination == 0x000A0000)
                    {
                        // Held across the check, the swap and the copy, so no other sequence that
                        // takes componentLock runs between the toggle and the read.
                        lock (componentLock)
                        {
                            // Captured before switching, so the read below targets the buffer the
                            // hardware has just been moved off.
                            var pam = CurrentPam;
                            // Each buffer has its own dword counter, chosen from the captured
                            // buffer.
                            var afPointerRegister = pam == pam0 ? RegisterMapHSSub9100.GS_KW__SYS_DW_CNT0 : RegisterMapHSSub9100.GS_KW__SYS_DW_CNT1;

                            if (ReadRegister(afPointerRegister) > 0)
                            {
                                // Switching first directs new forwarded data into the other buffer
                                // while this one is read.
                                SwitchPamBuffer();

                                // The counter is read again after the switch, so it includes words
                                // written before the switch completed; times 4 converts dwords to
                                // bytes, e.g. 16 dwords reads 64 bytes from offset 0.
                                var dwordCount = ReadRegister(afPointerRegister) * 4;
                                // When the state is Full the buffer is not read and the loop just
                                // sleeps and polls again.
                                if (BufferCapacity(dwordCount) != AutoForwardBufferCapacity.Full)
                                {
                                    var data = TerHsiSession.PAM_Read(pam, 0, (long)dwordCount);
                                    lock (responseDataLock)
                                    {
                                        foreach (var l in data)
                                        {
                                            gsMcKwSdlcData.Enqueue(l);
                                        }
                                    }
                                    // Count is the queue length after this block was added.
                                    UpdateAutoForwardBuffer(gsMcKwSdlcData.Count);
                                }
                            }
                        }
                    }

                    // Sleeps after every pass, whether or not anything was forwarded.
                    Thread.Sleep(pollingInterval);
                }
            }
            catch (Exception exception)
            {
                // An exception ends the loop for good; subscribers get the message and the worker
                // does not restart.
                if (AutoForwardProcessExited != null)
                    AutoForwardProcessExited(this, new SdlcEventArgs { Message = exception.Message });
            }
            finally
            {
                // Runs on both cancellation and exception, so the handles are released whichever
                // way the worker stops.
                TerHsiSession.PAM_Free(pam0);
                TerHsiSession.PAM_Free(pam1);
            }
        }


        /// <summary>
        /// Keeps the largest queue length seen, e.g. counts 300, 800 then 500 leave HighwaterLevel
        /// at 800.
        /// </summary>
        private void UpdateAutoForwardBuffer(int bufferCount)
        {
            autoForwardMessageBuffer.HighwaterLevel = (bufferCount > autoForwardMessageBuffer.HighwaterLevel) ? bufferCount : autoForwardMessageBuffer.HighwaterLevel;
        }


        #region AFB Buffer capacity

        /// <summary>
        /// Shared fill state: the worker advances it through BufferCapacity and FetchMessageData
        /// resets it to Empty.
        /// </summary>
        private AutoForwardBufferCapacity autoForwardBufferCapacity { get; set; }


        /// <summary>
        /// A one-way state machine between drains: Empty becomes HalfFull once the queue exceeds
        /// half of InitialCapacity, and HalfFull becomes Full once the queue plus the incoming
        /// bytes would exceed InitialCapacity. Full has no case, so it stays Full until
        /// FetchMessageData resets it. Example with InitialCapacity 1000: a queue of 600 turns
        /// Empty into HalfFull; then 600 plus a 500-byte block gives 1100 &gt; 1000, so the state
        /// becomes Full and that block is not read.
        /// </summary>
        private AutoForwardBufferCapacity BufferCapacity(uint messageSize)
        {
            switch (autoForwardBufferCapacity)
            {
                case AutoForwardBufferCapacity.Empty:
                    // The incoming block is not counted here, so this case never goes straight to
                    // Full.
                    if (autoForwardMessageBuffer.InitialCapacity / 2 < gsMcKwSdlcData.Count)
                    {
                        autoForwardBufferCapacity = AutoForwardBufferCapacity.HalfFull;

                        if (AutoForwardBufferCapacityWarning != null)
                            AutoForwardBufferCapacityWarning(this, new SdlcEventArgs(autoForwardBufferCapacity));
                    }
                    break;

                case AutoForwardBufferCapacity.HalfFull:
                    if (autoForwardMessageBuffer.InitialCapacity < gsMcKwSdlcData.Count + messageSize)
                    {
                        autoForwardBufferCapacity = AutoForwardBufferCapacity.Full;
                        // Writing 0 clears every forward-enable bit, stopping hardware forwarding
                        // once the queue cannot take the next block.
                        WriteRegister(RegisterMapHSSub9100.GS_KW__FWD_EN, 0x0);

                        if (AutoForwardBufferCapacityWarning != null)
                            AutoForwardBufferCapacityWarning(this, new SdlcEventArgs(autoForwardBufferCapacity));
                    }
                    break;
            }
            return autoForwardBufferCapacity;
        }

        #endregion


        /// <summary>
        /// Returns the same buffer object whose HighwaterLevel the worker updates.
        /// </summary>
        RxSdlcAutoForwardBuffer IGuidedElectronicsUnitGsKwSyncronousDataLinkControl.SdlcAutoForwardBuffer
        {
            get { return autoForwardMessageBuffer; }
        }

        /// <summary>
        /// Reads DACS_DISC_IN under componentLock and hands bit 0 to GetSignalState.
        /// </summary>
        SignalState IGuidedElectronicsUnitDiscrete.NcDacsKwOrdEn
        {
            get
            {
                lock (componentLock)
                {
                    var regData = ReadRegister(RegisterMapHSSub9100.DACS_DISC_IN);
                    return GetSignalState(regData, NcDacsKwOrdEnBit);
                }
            }
        }

        /// <summary>
        /// Packs every field into one word and replaces the whole of EDA_A__CFG in a single write.
        /// Nothing masks the values, so each must fit its field: NumCVClear bits 6 to 9, RFTemp 16
        /// to 23, KwdlState 27 to 29, booleans one bit each; Convert.ToUInt32 throws
        /// OverflowException for a negative short.
        /// </summary>
        void IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.Configure(EdaConfig config)
        {
            CallLoggingHelper.FunctionStart(GetType(), "Configure", new object[] { "config", config });
            try
            {

                var data = Convert.ToUInt32(config.KwdlLinkUp) << 30 |
                           Convert.ToUInt32(config.KwdlState) << 27 |
                           Convert.ToUInt32(config.KwdlPbitPass) << 26 |
                           Convert.ToUInt32(config.KwdlMbitComplete) << 25 |
                           Convert.ToUInt32(config.KwdlMbitPass) << 24 |
                           Convert.ToUInt32(config.KwdlRFTemp) << 16 |
                           Convert.ToUInt32(config.EdaNumCVClear) << 6 |
                           Convert.ToUInt32(config.EdaCVClearPassFail) << 5 |
                           Convert.ToUInt32(config.EdaCVClearPassFailValid) << 4 |
                           Convert.ToUInt32(config.EdaCVReady) << 3 |
                           Convert.ToUInt32(config.EdaCVReadyValid) << 2 |
                           Convert.ToUInt32(config.EdaPbitPass) << 1 |
                           Convert.ToUInt32(config.EdaPbitValid);

                WriteRegister(RegisterMapHSSub9100.EDA_A__CFG, data);
            }
            finally
            {
                CallLoggingHelper.FunctionEnd(GetType(), "Configure", null);
            }
        }

        /// <summary>
        /// If the read throws, the default EdaConfig is what gets logged and the exception still
        /// propagates.
        /// </summary>
        EdaConfig IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.FetchConfiguration()
        {
            CallLoggingHelper.FunctionStart(GetType(), "FetchConfiguration");
            EdaConfig edaConfig = new EdaConfig();
            try
            {
                edaConfig = new EdaConfig(ReadRegister(RegisterMapHSSub9100.EDA_A__CFG));
            }
            finally
            {
                CallLoggingHelper.FunctionEnd(GetType(), "FetchConfiguration", edaConfig);
            }
            return edaConfig;
        }


        CvcwData IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.FetchCVCWData()
        {
            return new CvcwData(ReadRegister(RegisterMapHSSub9100.EDA_A__CVCW_RX_DATA));
        }

        /// <summary>
        /// Reads the count once, then reads the data register that many times, keeping the low byte
        /// of each; a count of 0 returns an empty array.
        /// </summary>
        byte[] IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.FetchCVData()
        {
            var rtnList = new List<byte>();
            var cvCount = ReadRegister(RegisterMapHSSub9100.EDA_A__CV_RX_CNT);

            for (int i = 0; i < cvCount; i++)
            {
                var data = ReadRegister(RegisterMapHSSub9100.EDA_A__CV_RX_DATA);
                rtnList.Add(Convert.ToByte(data & 0xff));
            }

            return rtnList.ToArray();
        }

        EdaStatus IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.FetchEdaStatus()
        {
            return new EdaStatus(ReadRegister(RegisterMapHSSub9100.EDA_A__EDA_STS));
        }

        KwdlStatus IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.FetchKwdlStatus()
        {
            return new KwdlStatus(ReadRegister(RegisterMapHSSub9100.EDA_A__KWDL_STS));
        }

        Scoreboard IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.FetchScoreboard()
        {
            return new Scoreboard(ReadRegister(RegisterMapHSSub9100.EDA_A__SCOREBOARD));
        }


        /// <summary>
        /// Each boolean property maps to one EDA_A__CFG bit, in the same layout Configure writes,
        /// and its setter passes only that bit as the mask.
        /// </summary>
        bool IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.EdaPbitValid
        { get { return Convert.ToBoolean(ReadRegister(RegisterMapHSSub9100.EDA_A__CFG) & 0x1); } set { ReadModifyWrite(RegisterMapHSSub9100.EDA_A__CFG, Convert.ToUInt32(value) << 0, 0x1); } }

        bool IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.EdaPbitPass
        { get { return Convert.ToBoolean(ReadRegister(RegisterMapHSSub9100.EDA_A__CFG) & 0x2); } set { ReadModifyWrite(RegisterMapHSSub9100.EDA_A__CFG, Convert.ToUInt32(value) << 1, 0x2); } }

        bool IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.EdaCVReadyValid
        { get { return Convert.ToBoolean(ReadRegister(RegisterMapHSSub9100.EDA_A__CFG) & 0x4); } set { ReadModifyWrite(RegisterMapHSSub9100.EDA_A__CFG, Convert.ToUInt32(value) << 2, 0x4); } }

        bool IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.EdaCVReady
        { get { return Convert.ToBoolean(ReadRegister(RegisterMapHSSub9100.EDA_A__CFG) & 0x8); } set { ReadModifyWrite(RegisterMapHSSub9100.EDA_A__CFG, Convert.ToUInt32(value) << 3, 0x8); } }

        bool IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.EdaCVClearPassFailValid
        { get { return Convert.ToBoolean(ReadRegister(RegisterMapHSSub9100.EDA_A__CFG) & 0x10); } set { ReadModifyWrite(RegisterMapHSSub9100.EDA_A__CFG, Convert.ToUInt32(value) << 4, 0x10); } }

        bool IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.EdaCVClearPassFail
        { get { return Convert.ToBoolean(ReadRegister(RegisterMapHSSub9100.EDA_A__CFG) & 0x20); } set { ReadModifyWrite(RegisterMapHSSub9100.EDA_A__CFG, Convert.ToUInt32(value) << 5, 0x20); } }

        /// <summary>
        /// Four-bit field at bits 6 to 9, e.g. 5 is written as 0x140; a negative value makes
        /// Convert.ToUInt32 throw OverflowException.
        /// </summary>
        short IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.EdaNumCVClear
        { get { return (short)((ReadRegister(RegisterMapHSSub9100.EDA_A__CFG) & 0x3C0) >> 6); } set { ReadModifyWrite(RegisterMapHSSub9100.EDA_A__CFG, Convert.ToUInt32(value) << 6, 0x3C0); } }

        /// <summary>
        /// Eight-bit field at bits 16 to 23, e.g. a register value of 0x002A0000 reads as 42.
        /// </summary>
        short IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.KwdlRFTemp
        { get { return (short)((ReadRegister(RegisterMapHSSub9100.EDA_A__CFG) & 0xFF0000) >> 16); } set { ReadModifyWrite(RegisterMapHSSub9100.EDA_A__CFG, Convert.ToUInt32(value) << 16, 0xff0000); } }

        bool IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.KwdlMbitPass
        { get { return Convert.ToBoolean((ReadRegister(RegisterMapHSSub9100.EDA_A__CFG) & 0x1000000)); } set { ReadModifyWrite(RegisterMapHSSub9100.EDA_A__CFG, Convert.ToUInt32(value) << 24, 0x1000000); } }

        bool IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.KwdlMbitComplete
        { get { return Convert.ToBoolean((ReadRegister(RegisterMapHSSub9100.EDA_A__CFG) & 0x2000000)); } set { ReadModifyWrite(RegisterMapHSSub9100.EDA_A__CFG, Convert.ToUInt32(value) << 25, 0x2000000); } }

        bool IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.KwdlPbitPass
        { get { return Convert.ToBoolean((ReadRegister(RegisterMapHSSub9100.EDA_A__CFG) & 0x4000000)); } set { ReadModifyWrite(RegisterMapHSSub9100.EDA_A__CFG, Convert.ToUInt32(value) << 26, 0x4000000); } }

        /// <summary>
        /// Three-bit field at bits 27 to 29; raw values 0 to 4 are cast directly and 5 to 7 read as
        /// KwdlState.Invalid.
        /// </summary>
        KwdlState IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.KwdlState
        {
            get
            {
                var rtn = (ReadRegister(RegisterMapHSSub9100.EDA_A__CFG) & 0x38000000) >> 27;
                if (4 < rtn)
                {
                    return KwdlState.Invalid;
                }

                return (KwdlState)rtn;
            }
            // The value is not range-checked; the mask 0x38000000 limits the write to the field.
            set { ReadModifyWrite(RegisterMapHSSub9100.EDA_A__CFG, (uint)value << 27, 0x38000000); }
        }

        bool IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA.KwdlLinkUp
        { get { return Convert.ToBoolean(ReadRegister(RegisterMapHSSub9100.EDA_A__CFG) & 0x40000000); } set { ReadModifyWrite(RegisterMapHSSub9100.EDA_A__CFG, Convert.ToUInt32(value) << 30, 0x40000000); } }

        /// <summary>
        /// A nonzero state becomes all ones and zero stays zero; the control bits are the mask, so
        /// mask 0x5 sets or clears bits 0 and 2 and leaves the rest.
        /// </summary>
        void IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelACS.SdlcControl(SdlcControlBits control, ControlState state)
        {
            var controlState = (Convert.ToBoolean(state)) ? 0xFFFFFFFF : 0x00000000;

            ReadModifyWrite(RegisterMapHSSub9100.EDA_ACS__CONTROL,
                            controlState,
                            (UInt32)control);
        }

        SdlcStatus IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelACS.FetchSdlcStatus()
        {
            return new SdlcStatus(ReadRegister(RegisterMapHSSub9100.EDA_ACS__STATUS));
        }

        SdlcFifoWrCount IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelACS.
            FifoWrCount
        { get { return new SdlcFifoWrCount(ReadRegister(RegisterMapHSSub9100.EDA_ACS__FIFO_WR_CNT)); } }

        RxSdlcMessage[] IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelACS.
            ReadAllMessages()
        { return ReadAllMessages(SdlcInterface.EDACS); }

        RxSdlcMessage IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelACS.
            ReadMessage()
        { return ReadMessage(SdlcInterface.EDACS); }


        void IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelACS.SendMessage(uint[] data)
        { SendMessage(SdlcInterface.EDACS, data); }

        /// <summary>
        /// Same scheme as the CS channel, applied to the EDA_APT control register.
        /// </summary>
        void IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelAPT.SdlcControl(SdlcControlBits control, ControlState state)
        {
            var controlState = (Convert.ToBoolean(state)) ? 0xFFFFFFFF : 0x00000000;

            ReadModifyWrite(RegisterMapHSSub9100.EDA_APT__CONTROL,
                            controlState,
                            (UInt32)control);
        }

        SdlcStatus IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelAPT.FetchSdlcStatus()
        {
            return new SdlcStatus(ReadRegister(RegisterMapHSSub9100.EDA_APT__STATUS));
        }

        SdlcFifoWrCount IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelAPT.
            FifoWrCount
        { get { return new SdlcFifoWrCount(ReadRegister(RegisterMapHSSub9100.EDA_APT__FIFO_WR_CNT)); } }

        RxSdlcMessage[] IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelAPT.
            ReadAllMessages()
        { return ReadAllMessages(SdlcInterface.EDAPT); }

        RxSdlcMessage IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelAPT.
            ReadMessage()
        { return ReadMessage(SdlcInterface.EDAPT); }


        void IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelAPT.SendMessage(uint[] data)
        { SendMessage(SdlcInterface.EDAPT, data); }

        private int RxMessageCount
        {
            get { return (int)ReadRegister(RegisterMapHSSub9100.GS_KW__MSG_CNT); }
        }

        /// <summary>
        /// Same mask scheme, done under componentLock so it cannot interleave with the worker's
        /// buffer swaps.
        /// </summary>
        void IGuidedElectronicsUnitGsKwSyncronousDataLinkControl.SdlcControl(SdlcControlBits control,
                                                                             ControlState state)
        {
            CallLoggingHelper.FunctionStart(GetType(), "SdlcControl", new object[] { "control", control, "state", state });
            try
            {
                lock (componentLock)
                {
                    var controlState = (Convert.ToBoolean(state)) ? 0xFFFFFFFF : 0x00000000;
                    var mask = (UInt32)(control);

                    ReadModifyWrite(RegisterMapHSSub9100.GS_KW__CONTROL, controlState, mask);
                }
            }
            finally
            {
                CallLoggingHelper.FunctionEnd(GetType(), "SdlcControl");
            }
        }

        SdlcStatus IGuidedElectronicsUnitGsKwSyncronousDataLinkControl.FetchStatus()
        {
            return new SdlcStatus(ReadRegister(RegisterMapHSSub9100.GS_KW__STATUS));
        }

        SdlcFifoWrCount IGuidedElectronicsUnitGsKwSyncronousDataLinkControl.FifoWrCount
        { get { return new SdlcFifoWrCount(ReadRegister(RegisterMapHSSub9100.GS_KW__FIFO_WR_CNT)); } }

        RxSdlcMessage[] IGuidedElectronicsUnitGsKwSyncronousDataLinkControl.ReadAllMessages()
        { return ReadAllMessages(SdlcInterface.GSKW); }

        RxSdlcMessage IGuidedElectronicsUnitGsKwSyncronousDataLinkControl.ReadMessage()
        { return ReadMessage(SdlcInterface.GSKW); }

        void IGuidedElectronicsUnitGsKwSyncronousDataLinkControl.SendMessage(uint[] data)
        { SendMessage(SdlcInterface.GSKW, data); }


        /// <summary>
        /// Bit 0 of GS_KW__SYNC; the setter leaves the other bits unchanged.
        /// </summary>
        bool IGuidedElectronicsUnitGsKwSyncronousDataLinkControl.Sync
        {
            get
            { return IsBitSet(ReadRegister(RegisterMapHSSub9100.GS_KW__SYNC), 0); }
            set
            { ReadModifyWrite(RegisterMapHSSub9100.GS_KW__SYNC, Convert.ToUInt32(value), 1); }
        }

        /// <summary>
        /// Copies and clears the queue in one locked step, so a worker enqueue falls wholly before
        /// or after the copy; resetting to Empty lets BufferCapacity allow reads again.
        /// </summary>
        byte[] IGuidedElectronicsUnitGsKwSyncronousDataLinkControl.FetchMessageData()
        {
            CallLoggingHelper.FunctionStart(GetType(), "FetchMessageData");
            byte[] gsMcKwSdlcDataCopy = new byte[0];
            try
            {
                lock (responseDataLock)
                {
                    gsMcKwSdlcDataCopy = gsMcKwSdlcData.ToArray();
                    gsMcKwSdlcData.Clear();
                    autoForwardBufferCapacity = AutoForwardBufferCapacity.Empty;
                }
            }
            finally
            {
                CallLoggingHelper.FunctionEnd(GetType(), "FetchMessageData");
            }

            return gsMcKwSdlcDataCopy;
        }

        #endregion


        /// <summary>
        /// Sets or clears the chosen IMU__CONFIG bits with the same all-ones or zero scheme.
        /// </summary>
        void IGuidedElectronicsUnitInertialMeasurementUnitEmulator.
            Configure(ImuConfigure control, ControlState state)
        {
            CallLoggingHelper.FunctionStart(GetType(), "Configure", new object[] { "control", control, "state", state });
            try
            {
                var controlState = (Convert.ToBoolean(state)) ? 0xFFFFFFFF : 0x00000000;
                ReadModifyWrite(RegisterMapHSSub9100.IMU__CONFIG, controlState, (UInt32)control);
            }
            finally
            {
                CallLoggingHelper.FunctionEnd(GetType(), "Configure");
            }
        }

        /// <summary>
        /// Seconds at 10 ns per count in a 12-bit field: 2.5e-6 s writes 250 counts, and the
        /// largest value read back is 4095 counts, 40.95 µs. The setter writes the whole register,
        /// so count bits above 11 are masked off on the next read.
        /// </summary>
        double IGuidedElectronicsUnitInertialMeasurementUnitEmulator.EODSampleWidth
        {
            get { return (ReadRegister(RegisterMapHSSub9100.IMU__EODS_WIDTH) & 0xfff) * 1.0E-8; }
            set
            {
                var counts = (uint)(Math.Round(value / 1.0E-8, MidpointRounding.AwayFromZero));

                WriteRegister(RegisterMapHSSub9100.IMU__EODS_WIDTH, counts);
            }
        }


        ImuConfig IGuidedElectronicsUnitInertialMeasurementUnitEmulator.FetchConfiguration()
        {
            CallLoggingHelper.FunctionStart(GetType(), "FetchConfiguration");
            var config = new ImuConfig();
            try
            {
                config = new ImuConfig(ReadRegister(RegisterMapHSSub9100.IMU__CONFIG));
            }
            finally
            {
                CallLoggingHelper.FunctionEnd(GetType(), "FetchConfiguratin", null);
            }

            return config;
        }

        /// <summary>
        /// Logged wrapper over FetchTxData; on failure the exception propagates.
        /// </summary>
        ImuMessage IGuidedElectronicsUnitInertialMeasurementUnitEmulator.FetchMessageData()
        {
            CallLoggingHelper.FunctionStart(GetType(), "FetchMessageData");
            var message = new ImuMessage();
            try
            {
                message = FetchTxData();
            }
            finally
            {
                CallLoggingHelper.FunctionEnd(GetType(), "FetchMessageData");
            }
            return message;
        }

        ImuDiscreteInput IGuidedElectronicsUnitInertialMeasurementUnitEmulator.FetchDiscreteInput()
        {
            CallLoggingHelper.FunctionStart(GetType(), "FetchDiscreteInput");
            var data = new ImuDiscreteInput();
            try
            {
                data = new ImuDiscreteInput(ReadRegister(RegisterMapHSSub9100.IMU__DISC_IN));
            }
            finally
            {
                CallLoggingHelper.FunctionEnd(GetType(), "FetchDiscreteInput");
            }

            return data;
        }

        SdlcStatus IGuidedElectronicsUnitInertialMeasurementUnitEmulator.FetchStatus()
        {
            CallLoggingHelper.FunctionStart(GetType(), "FetchStatus");
            var status = new SdlcStatus();
            try
            {
                status = new SdlcStatus(ReadRegister(RegisterMapHSSub9100.IMU__STATUS));
            }
            finally
            {
                CallLoggingHelper.FunctionEnd(GetType(), "FetchStatus");
            }

            return status;
        }

        SdlcFifoWrCount IGuidedElectronicsUnitInertialMeasurementUnitEmulator.FifoWrCount
        { get { return new SdlcFifoWrCount(ReadRegister(RegisterMapHSSub9100.IMU__FIFO_WR_CNT)); } }

        /// <summary>
        /// Bit 31 of IMU__FRM_CTRL; the setter leaves the period in bits 0 to 27 unchanged.
        /// </summary>
        ControlState IGuidedElectronicsUnitInertialMeasurementUnitEmulator.FrameEnable
        {
            get
            {
                if (!IsBitSet(ReadRegister(RegisterMapHSSub9100.IMU__FRM_CTRL), 31))
                { return ControlState.Disabled; }

                return ControlState.Enabled;
            }
            set
            {
                var controlState = (Convert.ToBoolean(value)) ? 0x80000000 : 0x00000000;

                ReadModifyWrite(RegisterMapHSSub9100.IMU__FRM_CTRL,
                                controlState,
                                0x80000000);
            }
        }

        /// <summary>
        /// 28-bit period in 10 ns counts: 0.001 s becomes 100,000 counts, and the largest field
        /// value, 268,435,455 counts, is about 2.68 s. The setter changes only bits 0 to 27, so
        /// FrameEnable is kept.
        /// </summary>
        double IGuidedElectronicsUnitInertialMeasurementUnitEmulator.FramePeriod
        {
            get { return (ReadRegister(RegisterMapHSSub9100.IMU__FRM_CTRL) & 0xfffffff) * 1.0E-8; }
            set
            {
                var counts = Math.Round(value / 1.0E-8, MidpointRounding.AwayFromZero);

                ReadModifyWrite(RegisterMapHSSub9100.IMU__FRM_CTRL,
                                (UInt32)counts,
                                0xfffffff);
            }
        }

        RxSdlcMessage[] IGuidedElectronicsUnitInertialMeasurementUnitEmulator.ReadAllMessages()
        { return ReadAllMessages(SdlcInterface.IMU); }

        RxSdlcMessage IGuidedElectronicsUnitInertialMeasurementUnitEmulator.ReadMessage()
        { return ReadMessage(SdlcInterface.IMU); }

        /// <summary>
        /// Same mask scheme as the GS-KW link, also under componentLock.
        /// </summary>
        void IGuidedElectronicsUnitInertialMeasurementUnitEmulator.SdlcControl(SdlcControlBits control,
                                                                               ControlState state)
        {
            lock (componentLock)
            {
                var controlState = (Convert.ToBoolean(state)) ? 0xFFFFFFFF : 0x00000000;
                var mask = (UInt32)(control);

                ReadModifyWrite(RegisterMapHSSub9100.IMU__CONTROL, controlState, mask);
            }
        }

        void IGuidedElectronicsUnitInertialMeasurementUnitEmulator.SendMessage(uint[] data)
        { SendMessage(SdlcInterface.IMU, data); }

        /// <summary>
        /// The lock covers both the word write and the checksum rewrite, so no other componentLock
        /// holder sees a stale checksum between them. An unlisted word throws
        /// ArgumentOutOfRangeException before any register is written.
        /// </summary>
        void IGuidedElectronicsUnitInertialMeasurementUnitEmulator.SetDataWord(ImuMessageWord word, uint data)
        {
            lock (componentLock)
            {
                uint address;
                switch (word)
                {
                    case ImuMessageWord.AngleDeltaX:
                        address = RegisterMapHSSub9100.IMU__AGL_DLTA_X;
                        break;
                    case ImuMessageWord.AngleDeltaY:
                        address = RegisterMapHSSub9100.IMU__AGL_DLTA_Y;
                        break;
                    case ImuMessageWord.AngleDeltaZ:
                        address = RegisterMapHSSub9100.IMU__AGL_DLTA_Z;
                        break;
                    case ImuMessageWord.VelocityDeltaX:
                        address = RegisterMapHSSub9100.IMU__VEL_DLTA_X;
                        break;
                    case ImuMessageWord.VelocityDeltaY:
                        address = RegisterMapHSSub9100.IMU__VEL_DLTA_Y;
                        break;
                    case ImuMessageWord.VelocityDeltaZ:
                        address = RegisterMapHSSub9100.IMU__VEL_DLTA_Z;
                        break;
                    case ImuMessageWord.ModeMuxId:
                        address = RegisterMapHSSub9100.IMU__MODE_MUX;
                        break;
                    case ImuMessageWord.MuxDataWord:
                        address = RegisterMapHSSub9100.IMU__MUX_DATA;
                        break;
                    case ImuMessageWord.RawGyroCountX:
                        address = RegisterMapHSSub9100.IMU__RAW_GCNT_X;
                        break;
                    case ImuMessageWord.RawGyroCountY:
                        address = RegisterMapHSSub9100.IMU__RAW_GCNT_Y;
                        break;
                    case ImuMessageWord.RawGyroCountZ:
                        address = RegisterMapHSSub9100.IMU__RAW_GCNT_Z;
                        break;
                    case ImuMessageWord.StatusSummaryWord:
                        address = RegisterMapHSSub9100.IMU__STS_SUM;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(word.ToString());
                }

                WriteRegister(address, data);
                // Runs after the write so the new word is part of the sum.
                UpdateImuMessageChecksum();
            }
        }

        /// <summary>
        /// Each field is a separate register read, thirteen in all, including the checksum
        /// register.
        /// </summary>
        private ImuMessage FetchTxData()
        {
            CallLoggingHelper.FunctionStart(GetType(), "FetchTxData");

            var rtn = new ImuMessage();
            try
            {
                rtn = new ImuMessage()
                      {
                          AngleDeltaX = ReadRegister(RegisterMapHSSub9100.IMU__AGL_DLTA_X),
                          AngleDeltaY = ReadRegister(RegisterMapHSSub9100.IMU__AGL_DLTA_Y),
                          AngleDeltaZ = ReadRegister(RegisterMapHSSub9100.IMU__AGL_DLTA_Z),
                          VelocityDeltaX = ReadRegister(RegisterMapHSSub9100.IMU__VEL_DLTA_X),
                          VelocityDeltaY = ReadRegister(RegisterMapHSSub9100.IMU__VEL_DLTA_Y),
                          VelocityDeltaZ = ReadRegister(RegisterMapHSSub9100.IMU__VEL_DLTA_Z),
                          ModeMuxId = ReadRegister(RegisterMapHSSub9100.IMU__MODE_MUX),
                          MuxDataWord = ReadRegister(RegisterMapHSSub9100.IMU__MUX_DATA),
                          RawGyroCountX = ReadRegister(RegisterMapHSSub9100.IMU__RAW_GCNT_X),
                          RawGyroCountY = ReadRegister(RegisterMapHSSub9100.IMU__RAW_GCNT_Y),
                          RawGyroCountZ = ReadRegister(RegisterMapHSSub9100.IMU__RAW_GCNT_Z),
                          StatusSummaryWord = ReadRegister(RegisterMapHSSub9100.IMU__STS_SUM),
                          Checksum = ReadRegister(RegisterMapHSSub9100.IMU__CHECKSUM)
                      };
            }
            finally
            {
                CallLoggingHelper.FunctionEnd(GetType(), "FetchTxData", rtn);
            }

            return rtn;
        }

        /// <summary>
        /// Sums the twelve data words, leaving out the checksum, then takes the one's complement
        /// and keeps the low 16 bits. Example: words summing to 0x00012345 complement to
        /// 0xFFFEDCBA, and 0xDCBA is written.
        /// </summary>
        private void UpdateImuMessageChecksum()
        {
            var message = FetchTxData();
            var sum = message.AngleDeltaX + message.AngleDeltaY + message.AngleDeltaZ +
                      message.VelocityDeltaX + message.VelocityDeltaY + message.VelocityDeltaZ +
                      message.ModeMuxId + message.MuxDataWord +
                      message.RawGyroCountX + message.RawGyroCountY + message.RawGyroCountZ +
                      message.StatusSummaryWord;
            var checksum = ~sum & 0xffff;

            WriteRegister(RegisterMapHSSub9100.IMU__CHECKSUM, checksum);
        }

        int IGuidedElectronicsUnitLowLevelHSSub9100.Chassis { get { return Chassis; } }
        string IGuidedElectronicsUnitLowLevelHSSub9100.Descriptor { get { return Descriptor; } }
        double IGuidedElectronicsUnitLowLevelHSSub9100.DieTemp { get { return DieTemp; } }

        ControlState IGuidedElectronicsUnitLowLevelHSSub9100.EnableIO
        {
            get
            {
                // The register bit is active-low: a cleared bit 0 means I/O is enabled.
                if (!IsBitSet(ReadRegister(0x00220140), 0)) return ControlState.Enabled;
                else return ControlState.Disabled;
            }
            set
            {
                // Writes 0 to enable or 1 to disable over the whole register, then sets RS-485
                // termination and receive enable for port mask 0x10000 on indices 0 and 1 to the
                // same state.
                var enable = Convert.ToBoolean(value);
                var disableBit = (uint)(enable ? 0 : 1);
                WriteRegister(0x00220140, disableBit);
                int port = 0x1 << 16;
                TerHsiSession.Rs485.SetTermEnable(0, port, enable);
                TerHsiSession.Rs485.SetTermEnable(1, port, enable);
                TerHsiSession.Rs485.SetRxEnable(0, port, enable);
                TerHsiSession.Rs485.SetRxEnable(1, port, enable);
            }
        }

        FirmwareInformation IGuidedElectronicsUnitLowLevelHSSub9100.GetFirmwareInfo()
        { return GetFirmwareInfo(); }

        TdfPllStatus IGuidedElectronicsUnitLowLevelHSSub9100.GetPllStatus()
        { return GetPllStatus(); }

        bool IGuidedElectronicsUnitLowLevelHSSub9100.IsSimulated
        { get { return IsSimulated; } }

        void IGuidedElectronicsUnitLowLevelHSSub9100.ReadModifyWrite(uint address, uint data, uint mask)
        { ReadModifyWrite(address, data, mask); }

        uint IGuidedElectronicsUnitLowLevelHSSub9100.ReadRegister(uint address)
        { return ReadRegister(address); }

        void IGuidedElectronicsUnitLowLevelHSSub9100.Reset()
        {
            // The base reset runs first, then the message queue is emptied.
            Reset();

            if (sdlcMessages.Count > 0) sdlcMessages.Clear();
        }

        string IGuidedElectronicsUnitLowLevelHSSub9100.SerialNumber { get { return SerialNumber; } }
        int IGuidedElectronicsUnitLowLevelHSSub9100.Slot { get { return Slot; } }

        /// <summary>
        /// Writes to the forward-destination register go through SetAutoForwardDestination under
        /// componentLock, so the worker's destination check and the buffer selection stay in step;
        /// every other address is written directly. Any destination other than 0x000A0000 stops the
        /// worker from draining.
        /// </summary>
        void IGuidedElectronicsUnitLowLevelHSSub9100.WriteRegister(uint address, uint data)
        {
            if (RegisterMapHSSub9100.GS_KW__FWD_DEST_ADDR == address)
            {
                lock (componentLock)
                {
                    SetAutoForwardDestination(data);
                }
                return;
            }
            WriteRegister(address, data);
        }

        double IGuidedElectronicsUnitLowLevelHSSub9100.VccAux { get { return VccAux; } }

        double IGuidedElectronicsUnitLowLevelHSSub9100.VccInt { get { return VccInt; } }

        /// <summary>
        /// Bits 7, 6, 5 and 4 give soft error, hard error, link up and channel up, and bits 0 to 3
        /// give LaneUp as a number: 0x3A sets LinkUp and ChannelUp, clears both errors and gives
        /// LaneUp 10.
        /// </summary>
        AuroraStatus IGuidedElectronicsUnitLowLevelHSSub9100.GetAuroraStatus()
        {
            CallLoggingHelper.FunctionStart(GetType(), "GetAuroraStatus");
            var rtn = new AuroraStatus();
            try
            {
                var data = ReadRegister(RegisterMapHSSub9100.TAURORA__STATUS);
                rtn.SoftError = IsBitSet(data, 7);
                rtn.HardError = IsBitSet(data, 6);
                rtn.LinkUp = IsBitSet(data, 5);
                rtn.ChannelUp = IsBitSet(data, 4);
                rtn.LaneUp = (int)(data & 0xF);
            }
            finally
            {
                CallLoggingHelper.FunctionEnd(GetType(), "GetAuroraStatus", rtn);
            }
            return rtn;
        }

        /// <summary>
        /// Waits on the IMU interface for the given message count, passing 1.0 as the third
        /// argument.
        /// </summary>
        void IGuidedElectronicsUnitTestControl.WaitForMsg(ushort count)
        { WaitForMsg(SdlcInterface.IMU, count, 1.0); }
    }
}
