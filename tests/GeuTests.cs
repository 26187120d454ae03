/*
 * xUnit tests for the GuidedElectronicsUnit driver running in simulation against the boards
 * SIM::6020A and SIM::9100. Open creates a test-side session on each board, seeds the
 * identification registers and then builds the driver. Run wraps that open with a guaranteed
 * Close. Most tests write raw registers through the _board6020a and _board9100 sessions and then
 * check what the driver reports, so the fields must be set by Open before a test touches them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Ivi.Driver;
using Syrario.Instruments.HighSpeed.SubsystemDriver;
using Torvitec.GuidedElectronicsUnit;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The GuidedElectronicsUnit driver on the stand-in boards SIM::6020A and SIM::9100.
    /// </summary>
    public class GeuTests
    {
        /// <summary>
        /// Turns on simulation, names the 9100 board through DriverSetup, sets a 20 ms polling
        /// interval and a 4096 message buffer. Tests that pass only "Simulate=true" get a driver
        /// without its 9100 part.
        /// </summary>
        private const string Options = "Simulate=true, DriverSetup=HSSub9100=SIM::9100; PollingInterval=20; MessageBufferSize=4096";
        /// <summary>
        /// Test-side sessions that Open creates. Tests write raw registers through them to feed the
        /// driver's reads.
        /// </summary>
        private terHsi _board6020a;
        private terHsi _board9100;

        /// <summary>
        /// fpgaConst6020a lets a test seed a constant other than the default, so the driver's
        /// device check can be made to fail.
        /// </summary>
        private IGuidedElectronicsUnit Open(string options = Options, uint fpgaConst6020a = RegisterMapHSSub6020a.DefaultTerLbFpgaConst)
        {
            _board6020a = Board("SIM::6020A", fpgaConst6020a, RegisterMapHSSub6020a.DefaultTerLbAppCustId, RegisterMapHSSub6020a.DefaultTerLbRevId);
            _board9100 = Board("SIM::9100", RegisterMapHSSub9100.DefaultTerLbFpgaConst, RegisterMapHSSub9100.DefaultTerLbAppCustId, RegisterMapHSSub9100.DefaultTerLbRevId);
            // The poller's BackgroundWorker posts its completion to the context captured at start,
            // and Close waits for it: under the test framework's context Close would hang.
            SynchronizationContext.SetSynchronizationContext(null);
            // Built only after both boards hold their identification values, because the
            // constructor checks them.
            return new GuidedElectronicsUnit("SIM::6020A", false, false, options);
        }

        /// <summary>
        /// Opens a simulated session and writes the three identification words at 0x200000,
        /// 0x200004 and 0x200008, in the order the arguments give.
        /// </summary>
        private static terHsi Board(string name, uint fpgaConst, uint appCustId, uint revId)
        {
            terHsi board = terHsi.CreateSession(name, false, "simulate=true");
            board.LB_Write32(0x200000, fpgaConst);
            board.LB_Write32(0x200004, appCustId);
            board.LB_Write32(0x200008, revId);
            return board;
        }

        /// <summary>
        /// Opens the driver and runs the job. The finally block closes the driver even when an
        /// assert inside the job throws, so a failing test does not leave a poller running.
        /// </summary>
        private void Run(Action<IGuidedElectronicsUnit> job, string options = Options)
        {
            IGuidedElectronicsUnit geu = Open(options);
            try
            {
                job(geu);
            }
            finally
            {
                // Cleared again right before Close, because the current thread's context may have
                // changed while the job ran, and Close must not wait on one.
                SynchronizationContext.SetSynchronizationContext(null);
                geu.Close();
            }
        }

        [Fact]
        public void OpensIdentifiesAndCloses()
        {
            IGuidedElectronicsUnit geu = Open();
            Assert.Equal("GuidedElectronicsUnit", geu.Identity.Identifier);
            Assert.Equal(new[] { "HSSub6020a", "HSSub9010" }, geu.Identity.GetSupportedInstrumentModels());
            Assert.Equal("SIM::6020A", geu.DriverOperation.IOResourceDescriptor);
            Assert.True(geu.DriverOperation.Simulate);
            Assert.Equal("SIM::9100", geu.LowLevel.HSSub9100.Descriptor);

            Stopwatch watch = Stopwatch.StartNew();
            geu.Close();
            // Close has to return in under a second, which shows it does not stall on the poller's
            // completion.
            Assert.True(watch.ElapsedMilliseconds < 1000);
            // Once the driver is closed, its members throw ObjectDisposedException.
            Assert.Throws<ObjectDisposedException>(() => geu.Identity.Identifier);
        }

        [Fact]
        public void RefusesWrongDeviceAndLacksThe9100WithoutItsOption()
        {
            // 0x1234 differs from the default FPGA constant, so the constructor refuses the 6020A
            // with this message.
            var error = Assert.Throws<InvalidOperationException>(() => Open(Options, 0x1234));
            Assert.Equal("Invalid Target device.", error.Message);
            // The board sessions were created before the constructor threw, and no driver exists
            // to release them, so they are disposed here by hand.
            _board6020a.Dispose();
            _board9100.Dispose();

            // Without the DriverSetup entry the IMU emulator is unavailable, so reading
            // FramePeriod throws.
            Run(geu => Assert.Throws<InvalidOperationException>(() => geu.InertialMeasurementUnitEmulator.FramePeriod),
                "Simulate=true");
        }

        [Fact]
        public void ResetsAnswersErrorQueryAndLocks()
        {
            Run(geu =>
            {
                var ida = geu.IntegratedDewarAssemblyInterfaceEmulator;
                ida.Control = ControlState.Enabled;
                geu.Utility.Reset();
                // Reset turns the IDA emulator's Control back to Disabled.
                Assert.Equal(ControlState.Disabled, ida.Control);

                ErrorQueryResult result = geu.Utility.ErrorQuery();
                Assert.Equal(0, result.Code);
                Assert.Equal("No Error", result.Message);

                geu.DriverOperation.RangeCheck = false;
                Assert.False(geu.DriverOperation.RangeCheck);

                IIviDriverUtility utility = geu.Utility;
                // The main thread holds the lock while the other thread tries to take it with a 50
                // ms timeout. A TimeoutException clears otherThreadGotIt.
                IIviDriverLock held = utility.Lock();
                bool otherThreadGotIt = true;
                var other = new Thread(() =>
                {
                    try { utility.Lock(PrecisionTimeSpan.FromSeconds(0.05)).Unlock(); }
                    catch (TimeoutException) { otherThreadGotIt = false; }
                });
                other.Start();
                // Join comes before Unlock so the other thread's attempt is made while the lock is
                // still held. Unlocking first could let it succeed.
                other.Join();
                held.Unlock();
                Assert.False(otherThreadGotIt);
            });
        }

        [Fact]
        public void ReadsAndWritesRegistersFirmwareHealthAndAurora()
        {
            Run(geu =>
            {
                var low = geu.LowLevel.HSSub9100;
                low.WriteRegister(RegisterMapHSSub9100.TER_LB__SCRATCH0, 0xCAFEF00D);
                Assert.Equal(0xCAFEF00Du, low.ReadRegister(RegisterMapHSSub9100.TER_LB__SCRATCH0));
                // Only the bits in mask 0xF are replaced. With 0xCAFEF00D and value 0x5 the result
                // is 0xCAFEF005, as the next assert expects.
                low.ReadModifyWrite(RegisterMapHSSub9100.TER_LB__SCRATCH0, 0x5, 0xF);
                Assert.Equal(0xCAFEF005u, low.ReadRegister(RegisterMapHSSub9100.TER_LB__SCRATCH0));

                FirmwareInformation fw = low.GetFirmwareInfo();
                Assert.Equal(new uint[] { 2, 4, 9 }, new uint[] { fw.CustomerId, fw.ApplicationId, fw.RevisionId });
                fw = geu.LowLevel.HSSub6020a.GetFirmwareInfo();
                Assert.Equal(new uint[] { 2, 2, 0x10 }, new uint[] { fw.CustomerId, fw.ApplicationId, fw.RevisionId });

                // Sets bits 18 and 16 and leaves bit 17 clear. The assert expects the three PLL
                // states to read locked, unlocked and locked.
                _board9100.LB_Write32(0x20000C, 1u << 18 | 1u << 16);
                TdfPllStatus pll = low.GetPllStatus();
                Assert.Equal(new[] { PllState.Locked, PllState.Unlocked, PllState.Locked },
                    new[] { pll.AuroraBusClkLocked, pll.LocalBusPllLocked, pll.PxiePllLocked });

                // Puts 600 in the upper 16 bits and 350 in the lower 16 bits. The asserts below
                // fix the temperature and voltages the driver must derive from these two words.
                _board6020a.LB_Write32(0x200010, 600u << 16 | 350);
                _board6020a.LB_Write32(0x200014, 512u << 16);
                Assert.Equal(22.15, geu.LowLevel.HSSub6020a.DieTemp, 2);
                Assert.Equal(1.025, geu.LowLevel.HSSub6020a.VccInt, 3);
                Assert.Equal(1.5, geu.LowLevel.HSSub6020a.VccAux, 3);

                low.WriteRegister(0x2A1000, 0xB3);
                AuroraStatus aurora = low.GetAuroraStatus();
                Assert.True(aurora.SoftError && aurora.LinkUp && aurora.ChannelUp);
                Assert.False(aurora.HardError);
                Assert.Equal(3, aurora.LaneUp);
            });
        }

        [Fact]
        public void EmulatesImuMessageFrameConfigurationAndInputs()
        {
            Run(geu =>
            {
                var imu = geu.InertialMeasurementUnitEmulator;
                imu.SetDataWord(ImuMessageWord.VelocityDeltaX, 0x1234);
                ImuMessage message = imu.FetchMessageData();
                Assert.Equal(0x1234u, message.VelocityDeltaX);
                Assert.Equal(0xEDCBu, message.Checksum);

                imu.FramePeriod = 0.01;
                imu.FrameEnable = ControlState.Enabled;
                Assert.Equal(0.01, imu.FramePeriod, 9);
                Assert.Equal(ControlState.Enabled, imu.FrameEnable);
                // A period of 3.0 is rejected, and the next assert shows the earlier 0.01 is kept.
                Assert.Throws<OutOfRangeException>(() => imu.FramePeriod = 3.0);
                Assert.Equal(0.01, imu.FramePeriod, 9);

                imu.Configure(ImuConfigure.RxEnable, ControlState.Enabled);
                ImuConfig config = imu.FetchConfiguration();
                Assert.True(config.RxEnable);
                Assert.False(config.TxEnable);

                // 0x5 sets bits 0 and 2, and the asserts expect High, Low, High for the three
                // discrete inputs.
                _board9100.LB_Write32(0x28004C, 0x5);
                ImuDiscreteInput input = imu.FetchDiscreteInput();
                Assert.Equal(SignalState.High, input.ExternalSync);
                Assert.Equal(SignalState.Low, input.PowerOnreset);
                Assert.Equal(SignalState.High, input.FastRestart);
            });
        }

        [Fact]
        public void SendsAndReceivesSdlcMessagesInLoopback()
        {
            Run(geu =>
            {
                var imu = geu.InertialMeasurementUnitEmulator;
                // Nothing has been sent yet, so waiting for a message fails with terHsiException.
                var error = Assert.Throws<terHsiException>(() => geu.TestControl.WaitForMsg(1));
                imu.SdlcControl(SdlcControlBits.InternalLoopback, ControlState.Enabled);
                imu.SendMessage(new uint[] { 0x11, 0x22, 0x33 });
                geu.TestControl.WaitForMsg(1);
                Assert.Equal(new uint[] { 0x11, 0x22, 0x33 }, imu.ReadMessage().MessageData.Select(d => d.Data));
                // With the only message already read, the next read has null MessageData.
                Assert.Null(imu.ReadMessage().MessageData);

                var cs = geu.EncryptorDecryptorAssemblyEmulator.ChannelA.CS;
                cs.SdlcControl(SdlcControlBits.InternalLoopback, ControlState.Enabled);
                cs.SendMessage(new uint[] { 1, 2 });
                cs.SendMessage(new uint[] { 3 });
                // Two sends come back as two separate messages, so message boundaries survive
                // loopback.
                Assert.Equal(2, cs.ReadAllMessages().Length);

                var pt = geu.EncryptorDecryptorAssemblyEmulator.ChannelA.PT;
                pt.SdlcControl(SdlcControlBits.InternalLoopback, ControlState.Enabled);
                pt.SendMessage(new uint[] { 4, 5, 6 });
                // PT counts its three looped-back words. CS reads 0 after ReadAllMessages drained
                // it, and PT's words do not show up there.
                Assert.Equal(3, pt.FifoWrCount.RxWrCount);
                Assert.Equal(0, cs.FifoWrCount.RxWrCount);

                // A 4097-word message, one more than the 4096 MessageBufferSize, is refused.
                Assert.Throws<InvalidOperationException>(() => pt.SendMessage(new uint[4097]));
            });
        }

        [Fact]
        public void CapturesAutoForwardedGsKwMessages()
        {
            Run(geu =>
            {
                var gsKw = geu.GsKwSyncronousDataLinkControl;
                gsKw.SdlcControl(SdlcControlBits.InternalLoopback, ControlState.Enabled);
                gsKw.SendMessage(new uint[] { 0x04030201, 0x08070605 });
                byte[] data = new byte[0];
                // Forwarded data arrives through the background poller, so the test polls every 10
                // ms for up to one second instead of reading once.
                Stopwatch watch = Stopwatch.StartNew();
                while (data.Length == 0 && watch.ElapsedMilliseconds < 1000)
                {
                    Thread.Sleep(10);
                    data = gsKw.FetchMessageData();
                }
                // Each 32-bit word comes back low byte first, so 0x04030201 gives 1, 2, 3, 4.
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, data);
                // Fetching drains the buffer, while the highwater level keeps the peak of 8 bytes.
                Assert.Empty(gsKw.FetchMessageData());
                Assert.Equal(8, gsKw.SdlcAutoForwardBuffer.HighwaterLevel);
                Assert.Equal(4096, gsKw.SdlcAutoForwardBuffer.InitialCapacity);
            });
        }

        [Fact]
        public void ConfiguresAndReadsEdaChannelA()
        {
            Run(geu =>
            {
                var eda = geu.EncryptorDecryptorAssemblyEmulator.ChannelA;
                eda.KwdlState = KwdlState.Tactical;
                eda.KwdlRFTemp = 77;
                eda.EdaPbitPass = true;
                EdaConfig config = eda.FetchConfiguration();
                Assert.Equal(KwdlState.Tactical, config.KwdlState);
                Assert.Equal(77, config.KwdlRFTemp);
                Assert.True(config.EdaPbitPass);
                Assert.False(config.EdaPbitValid);

                // Writing 7 into the bits from 27 up makes KwdlState read as Invalid instead of
                // the Tactical value set above.
                _board9100.LB_Write32(0x2800C0, 7u << 27);
                Assert.Equal(KwdlState.Invalid, eda.KwdlState);

                foreach (uint b in new uint[] { 1, 2, 3, 4 })
                {
                    // Each write pushes one value. FetchCVData returns them as bytes in write
                    // order and empties the store, as the next two asserts show.
                    _board9100.LB_Write32(0x2800D0, b);
                }
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, eda.FetchCVData());
                Assert.Empty(eda.FetchCVData());

                // The asserts expect three scoreboard flags set by this word and KwEchoMessage
                // left clear.
                _board9100.LB_Write32(0x2800D4, 0x2081);
                Scoreboard scoreboard = eda.FetchScoreboard();
                Assert.True(scoreboard.EdaCVClearControlMessage && scoreboard.EdaCryptoGoControlMessage && scoreboard.EdaLowPowerModeControlMessage);
                Assert.False(scoreboard.KwEchoMessage);

                _board9100.LB_Write32(0x2800D8, 0x02112A53);
                KwdlStatus kwdl = eda.FetchKwdlStatus();
                Assert.Equal(new[] { 42, 5, 3, 2, 1 }, new[] { kwdl.Channel, kwdl.SourceId, kwdl.DestinationId, kwdl.RFPower, kwdl.AntennaPort });

                _board9100.LB_Write32(0x2800C4, 0x0800);
                Assert.True(eda.FetchEdaStatus().CryptoGoValue);
            });
        }

        [Fact]
        public void ControlsIdaEmulatorAndReadsDiscreteInput()
        {
            Run(geu =>
            {
                var ida = geu.IntegratedDewarAssemblyInterfaceEmulator;
                ida.Control = ControlState.Enabled;
                Assert.Equal(ControlState.Enabled, ida.Control);
                _board6020a.LB_Write32(0x280000, RegisterMapHSSub6020a.DefaultIiEmVersion);
                _board6020a.LB_Write32(0x220204, 0x2);
                // The version read back equals the default IDA emulator version seeded just above.
                Assert.Equal(0xD1000100u, ida.Version);
                Assert.Equal(PllState.Locked, ida.Status.GeuToII40MhzClockLocked);

                Assert.Equal(SignalState.Low, geu.Discrete.NcDacsKwOrdEn);
                // The discrete input reads Low until 1 is written here, then High.
                _board9100.LB_Write32(0x28001C, 1);
                Assert.Equal(SignalState.High, geu.Discrete.NcDacsKwOrdEn);
            });
        }

        [Fact]
        public void ReadsBackSyncAndEnableIOAsWritten()
        {
            Run(geu =>
            {
                geu.GsKwSyncronousDataLinkControl.Sync = true;
                Assert.True(geu.GsKwSyncronousDataLinkControl.Sync);
                geu.LowLevel.HSSub9100.EnableIO = ControlState.Disabled;
                Assert.Equal(ControlState.Disabled, geu.LowLevel.HSSub9100.EnableIO);
                geu.LowLevel.HSSub9100.EnableIO = ControlState.Enabled;
                Assert.Equal(ControlState.Enabled, geu.LowLevel.HSSub9100.EnableIO);
            });
        }

        [Fact]
        public void ASecondDriverOnTheSameBoardKeepsItUntilItClosesToo()
        {
            IGuidedElectronicsUnit first = Open("Simulate=true");
            // This driver is opened without the 9100 setup, so the test-side 9100 session is not
            // needed.
            _board9100.Dispose();
            IGuidedElectronicsUnit second = new GuidedElectronicsUnit("SIM::6020A", false, false, "Simulate=true");
            second.LowLevel.HSSub6020a.WriteRegister(RegisterMapHSSub6020a.TER_LB__SCRATCH0, 0x1234);
            // Closing the first driver must not drop the board session the second one still uses,
            // so the scratch value written through the second driver stays readable.
            first.Close();
            Assert.Equal(0x1234u, second.LowLevel.HSSub6020a.ReadRegister(RegisterMapHSSub6020a.TER_LB__SCRATCH0));
            second.Close();
            terHsi board = terHsi.CreateSession("SIM::6020A", false, "simulate=true");
            board.Dispose();
            // After both drivers have closed, a new session is a different object from the first,
            // so the shared session was released.
            Assert.NotSame(_board6020a, board);
        }

        [Fact]
        public void CallLoggingWritesTheDriverCallsToItsFileOnlyWhileItIsNamed()
        {
            // A unique temp file keeps parallel or repeated runs from reading each other's log
            // lines.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            // With CALLLOG_OUT unset, logging is off.
            Assert.False(CallLoggingHelper.IsLoggingEnabled());
            // An odd argument list would throw once converted; with logging off nothing is built.
            CallLoggingHelper.FunctionStart(typeof(GeuTests), "Call", "unpaired");
            CallLoggingHelper.FunctionEnd(typeof(GeuTests), "Call");
            CallLoggingHelper.Message("message");

            // Naming a file in CALLLOG_OUT is enough to turn logging on. No driver needs to be
            // reopened first.
            Environment.SetEnvironmentVariable("CALLLOG_OUT", path);
            try
            {
                Assert.True(CallLoggingHelper.IsLoggingEnabled());
                Run(geu =>
                {
                    geu.GsKwSyncronousDataLinkControl.SdlcControl(SdlcControlBits.InternalLoopback, ControlState.Enabled);
                    geu.LowLevel.HSSub6020a.EnableIO = ControlState.Disabled;
                });
                string[] lines = File.ReadAllLines(path);
                // Enum arguments are written as their type name with the numeric value in
                // parentheses, and the call line carries the full type name.
                int call = Array.IndexOf(lines, "call Torvitec.GuidedElectronicsUnit.HardwareSession9100.SdlcControl("
                    + "control=SdlcControlBits(" + (int)SdlcControlBits.InternalLoopback + "), state=ControlState(1))");
                Assert.True(call >= 0);
                // The matching return line has to come after the call line. A void call logs its
                // result as null.
                Assert.Contains("return Torvitec.GuidedElectronicsUnit.HardwareSession9100.SdlcControl() = null", lines.Skip(call));
                Assert.Contains("call Torvitec.GuidedElectronicsUnit.HardwareSession6020a.setEnableIO(value=ControlState(0))", lines);
            }
            finally
            {
                // Unsetting the variable and deleting the file in finally keeps logging off for
                // later tests even when an assert fails.
                Environment.SetEnvironmentVariable("CALLLOG_OUT", null);
                File.Delete(path);
            }
        }

        [Fact]
        public void CallLoggingRecordsByteArraysAsTextAndWordArraysAsNumbers()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            Environment.SetEnvironmentVariable("CALLLOG_OUT", path);
            try
            {
                CallLoggingHelper.FunctionStart(typeof(GeuTests), "Call", "bytes", new byte[] { 1, 2 }, "words", new uint[] { 3, 4 });
                // Byte arrays are logged as quoted comma-joined text, and uint arrays as a
                // bracketed list with spaces.
                Assert.Equal(new[] { "call Tests.GeuTests.Call(bytes=\"1,2\", words=[3, 4])" }, File.ReadAllLines(path));
            }
            finally
            {
                Environment.SetEnvironmentVariable("CALLLOG_OUT", null);
                File.Delete(path);
            }
        }
    }
}
