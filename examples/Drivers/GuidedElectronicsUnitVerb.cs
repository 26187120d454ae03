/*
 * Runs each subsystem of the GuidedElectronicsUnit driver once against two simulated boards and
 * prints what it reads. OpenBoard first opens raw sessions on both boards and seeds their identity
 * words. The driver session then opens on the same resource names. From then on the example writes
 * raw words through a board session at a local-bus address and afterwards reads the matching
 * status through the driver, so each raw write must come before the driver read that prints it.
 * Words formats received SDLC messages for the console.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Ivi.Driver;
using Syrario.Instruments.HighSpeed.SubsystemDriver;
using Torvitec.GuidedElectronicsUnit;
using Geu = Torvitec.GuidedElectronicsUnit.GuidedElectronicsUnit;

namespace Drivers
{
    public static partial class Program
    {
        /// <summary>
        /// The geu verb: a GuidedElectronicsUnit session on the stand-in boards SIM::6020A and
        /// SIM::9100.
        /// </summary>
        static int GuidedElectronicsUnit(string[] args)
        {
            // The boards hold the identity their firmware would report; the example writes it
            // and later plays the hardware's part on the same boards.
            terHsi board6020a = OpenBoard("SIM::6020A", RegisterMapHSSub6020a.DefaultTerLbFpgaConst,
                RegisterMapHSSub6020a.DefaultTerLbAppCustId, RegisterMapHSSub6020a.DefaultTerLbRevId);
            terHsi board9100 = OpenBoard("SIM::9100", RegisterMapHSSub9100.DefaultTerLbFpgaConst,
                RegisterMapHSSub9100.DefaultTerLbAppCustId, RegisterMapHSSub9100.DefaultTerLbRevId);

            // The resource name selects the 6020A board, and the option string points HSSub9100 at
            // the 9100 board, so both boards opened above are in the session. The two false
            // arguments are the IVI id-query and reset flags, so the driver neither queries
            // identity nor resets when it opens.
            IGuidedElectronicsUnit geu = new Geu("SIM::6020A", false, false,
                "Simulate=true, DriverSetup=HSSub9100=SIM::9100; PollingInterval=20; MessageBufferSize=4096");
            Console.WriteLine("open: {0}, models {1}", geu.Identity.Identifier,
                string.Join(", ", geu.Identity.GetSupportedInstrumentModels()));
            Console.WriteLine("operation: resource {0}, simulate {1}, range check {2}, driver setup '{3}'",
                geu.DriverOperation.IOResourceDescriptor, geu.DriverOperation.Simulate,
                geu.DriverOperation.RangeCheck, geu.DriverOperation.DriverSetup);

            // The IDA emulator is enabled before Reset, so the printout below shows the Control
            // state that Reset leaves behind. It is enabled again further down, before its own
            // version and status are read.
            var ida = geu.IntegratedDewarAssemblyInterfaceEmulator;
            ida.Control = ControlState.Enabled;
            geu.Utility.Reset();
            ErrorQueryResult error = geu.Utility.ErrorQuery();
            Console.WriteLine("reset: IDA {0}; error query ({1}, {2})", ida.Control, error.Code, error.Message);
            // Lock returns a disposable handle with a one-second timeout, and the using block
            // releases it at the end of the block even if the body throws.
            using (geu.Utility.Lock(PrecisionTimeSpan.FromSeconds(1)))
            {
                Console.WriteLine("lock: taken and released");
            }

            var low9100 = geu.LowLevel.HSSub9100;
            var low6020a = geu.LowLevel.HSSub6020a;
            // The value is read back before ReadModifyWrite runs with 0x5 and 0xF, so the line
            // below prints the register both before and after that change.
            low9100.WriteRegister(RegisterMapHSSub9100.TER_LB__SCRATCH0, 0xCAFEF00D);
            uint written = low9100.ReadRegister(RegisterMapHSSub9100.TER_LB__SCRATCH0);
            low9100.ReadModifyWrite(RegisterMapHSSub9100.TER_LB__SCRATCH0, 0x5, 0xF);
            Console.WriteLine("registers: 0x{0:X8}, after read-modify-write 0x{1:X8}", written,
                low9100.ReadRegister(RegisterMapHSSub9100.TER_LB__SCRATCH0));
            FirmwareInformation fw9100 = low9100.GetFirmwareInfo();
            FirmwareInformation fw6020a = low6020a.GetFirmwareInfo();
            Console.WriteLine("firmware: 9100 customer {0} application {1} revision {2}; 6020a {3}/{4}/0x{5:X}",
                fw9100.CustomerId, fw9100.ApplicationId, fw9100.RevisionId,
                fw6020a.CustomerId, fw6020a.ApplicationId, fw6020a.RevisionId);
            // 1u << 18 | 1u << 17 is 0x60000. It is written just before the PLL status is read, so
            // the printed flags follow this write and not the board's initial contents.
            board9100.LB_Write32(0x20000C, 1u << 18 | 1u << 17);
            TdfPllStatus pll = low9100.GetPllStatus();
            Console.WriteLine("PLL 9100: Aurora clock {0}, local bus {1}, PXIe {2}/{3}; 6020a local bus {4}",
                pll.AuroraBusClkLocked, pll.LocalBusPllLocked, pll.PxiePllEnable, pll.PxiePllLocked,
                low6020a.GetPllStatus().LocalBusPllLocked);
            // Each word packs two 16-bit fields. For example, 1000u << 16 | 700 is 0x03E802BC:
            // 1000 in the high half and 700 in the low half. The second word leaves its low half
            // zero. The 6020a gets its own pair before the health values of both boards are read.
            board9100.LB_Write32(0x200010, 1000u << 16 | 700);
            board9100.LB_Write32(0x200014, 1000u << 16);
            board6020a.LB_Write32(0x200010, 600u << 16 | 350);
            board6020a.LB_Write32(0x200014, 512u << 16);
            Console.WriteLine("health 9100: {0:F2} C, VccInt {1:F3} V, VccAux {2:F3} V; 6020a: {3:F2} C, {4:F3} V, {5:F3} V",
                low9100.DieTemp, low9100.VccInt, low9100.VccAux, low6020a.DieTemp, low6020a.VccInt, low6020a.VccAux);
            // This write goes through the driver's WriteRegister rather than a raw board session,
            // and it must come before GetAuroraStatus.
            low9100.WriteRegister(0x2A1000, 0xB3);
            AuroraStatus aurora = low9100.GetAuroraStatus();
            Console.WriteLine("Aurora: soft error {0}, hard error {1}, link up {2}, channel up {3}, lanes up 0x{4:X}",
                aurora.SoftError, aurora.HardError, aurora.LinkUp, aurora.ChannelUp, aurora.LaneUp);

            var imu = geu.InertialMeasurementUnitEmulator;
            imu.SetDataWord(ImuMessageWord.VelocityDeltaX, 0x1234);
            ImuMessage message = imu.FetchMessageData();
            Console.WriteLine("IMU message: VelocityDeltaX 0x{0:X}, checksum 0x{1:X}", message.VelocityDeltaX, message.Checksum);
            imu.FramePeriod = 0.01;
            imu.FrameEnable = ControlState.Enabled;
            // refused stays "accepted" unless setting 3.0 s throws OutOfRangeException, in which
            // case the exception's message replaces it. The period printed afterwards is whatever
            // the failed set left in place.
            string refused = "accepted";
            try
            {
                imu.FramePeriod = 3.0;
            }
            catch (OutOfRangeException e)
            {
                refused = "refused: " + e.Message;
            }
            Console.WriteLine("IMU frame: period {0} s, {1}; 3.0 s {2}", imu.FramePeriod, imu.FrameEnable, refused);
            // The ImuConfigure flags are combined with |, so one call sets both Tx and Rx to
            // Enabled. The raw write to 0x28004C comes after the configuration fetch and before
            // the discrete inputs are fetched.
            imu.Configure(ImuConfigure.TxEnable | ImuConfigure.RxEnable, ControlState.Enabled);
            ImuConfig config = imu.FetchConfiguration();
            board9100.LB_Write32(0x28004C, 0x5);
            ImuDiscreteInput discrete = imu.FetchDiscreteInput();
            Console.WriteLine("IMU configuration: Tx {0}, Rx {1}, KW test {2}; discrete inputs: sync {3}, power-on reset {4}, fast restart {5}",
                config.TxEnable, config.RxEnable, config.KwTestMode, discrete.ExternalSync, discrete.PowerOnreset, discrete.FastRestart);

            // Internal loopback is enabled before sending. The TestControl wait sits between the
            // send and ReadAllMessages, so the looped-back words have a chance to arrive before
            // the read.
            imu.SdlcControl(SdlcControlBits.InternalLoopback, ControlState.Enabled);
            imu.SendMessage(new uint[] { 0x11, 0x22, 0x33 });
            geu.TestControl.WaitForMsg(1);
            Console.WriteLine("SDLC IMU: {0}", Words(imu.ReadAllMessages()));
            var cs = geu.EncryptorDecryptorAssemblyEmulator.ChannelA.CS;
            cs.SdlcControl(SdlcControlBits.InternalLoopback, ControlState.Enabled);
            // Two separate sends, of two words and then one word, go out before a single
            // ReadAllMessages, so the output shows how the received words are grouped into
            // messages.
            cs.SendMessage(new uint[] { 0xC1, 0xC2 });
            cs.SendMessage(new uint[] { 0xC3 });
            Console.WriteLine("SDLC EDA-CS: {0}", Words(cs.ReadAllMessages()));
            var pt = geu.EncryptorDecryptorAssemblyEmulator.ChannelA.PT;
            pt.SdlcControl(SdlcControlBits.InternalLoopback, ControlState.Enabled);
            pt.SendMessage(new uint[] { 0xA1, 0xA2, 0xA3 });
            // C# evaluates arguments left to right, so RxWrCount is read before ReadAllMessages
            // runs.
            Console.WriteLine("SDLC EDA-PT: {0} words waiting; {1}", pt.FifoWrCount.RxWrCount, Words(pt.ReadAllMessages()));

            var gsKw = geu.GsKwSyncronousDataLinkControl;
            gsKw.SdlcControl(SdlcControlBits.InternalLoopback, ControlState.Enabled);
            gsKw.SendMessage(new uint[] { 0x04030201, 0x08070605 });
            byte[] captured = new byte[0];
            Stopwatch wait = Stopwatch.StartNew();
            // Polls every 20 ms for up to about one second until FetchMessageData returns any
            // bytes. Because captured starts as an empty array, the loop body runs at least once.
            // If nothing arrives, captured stays empty and the line prints no bytes.
            while (captured.Length == 0 && wait.ElapsedMilliseconds < 1000)
            {
                Thread.Sleep(20);
                captured = gsKw.FetchMessageData();
            }
            Console.WriteLine("SDLC GS/KW auto-forward: {0}; high-water {1} of {2} bytes",
                string.Join(" ", captured.Select(b => b.ToString("X2"))),
                gsKw.SdlcAutoForwardBuffer.HighwaterLevel, gsKw.SdlcAutoForwardBuffer.InitialCapacity);

            var eda = geu.EncryptorDecryptorAssemblyEmulator.ChannelA;
            eda.KwdlState = KwdlState.Tactical;
            eda.KwdlRFTemp = 77;
            eda.EdaPbitPass = true;
            EdaConfig edaConfig = eda.FetchConfiguration();
            board9100.LB_Write32(0x2800C4, 0x0800);
            Console.WriteLine("EDA channel A: KWDL {0}, RF temperature {1}, PBIT pass {2}; crypto go {3}",
                edaConfig.KwdlState, edaConfig.KwdlRFTemp, edaConfig.EdaPbitPass, eda.FetchEdaStatus().CryptoGoValue);
            // Writes 1, 2, 3 and 4, in that order, to the same address. The CV bytes printed below
            // are fetched after these writes and after the two words written next.
            foreach (uint b in new uint[] { 1, 2, 3, 4 })
            {
                board9100.LB_Write32(0x2800D0, b);
            }
            board9100.LB_Write32(0x2800D4, 0x2081);
            board9100.LB_Write32(0x2800D8, 0x02112A53);
            Scoreboard scoreboard = eda.FetchScoreboard();
            KwdlStatus kwdl = eda.FetchKwdlStatus();
            Console.WriteLine("EDA CV bytes: {0}; scoreboard CV clear {1}, crypto go {2}, low power {3}",
                string.Join(",", eda.FetchCVData()), scoreboard.EdaCVClearControlMessage,
                scoreboard.EdaCryptoGoControlMessage, scoreboard.EdaLowPowerModeControlMessage);
            Console.WriteLine("KWDL: channel {0}, source {1}, destination {2}, RF power {3}, antenna {4}",
                kwdl.Channel, kwdl.SourceId, kwdl.DestinationId, kwdl.RFPower, kwdl.AntennaPort);

            // The version word written here is the 6020a register map's default. Both raw writes
            // precede the reads of Version and Status.
            ida.Control = ControlState.Enabled;
            board6020a.LB_Write32(0x280000, RegisterMapHSSub6020a.DefaultIiEmVersion);
            board6020a.LB_Write32(0x220204, 0x2);
            Console.WriteLine("IDA emulator: {0}, version 0x{1:X8}, 40 MHz clock {2}",
                ida.Control, ida.Version, ida.Status.GeuToII40MhzClockLocked);

            board9100.LB_Write32(0x28001C, 1);
            Console.WriteLine("discrete: NcDacsKwOrdEn {0}", geu.Discrete.NcDacsKwOrdEn);
            Console.WriteLine("call logging: enabled {0}", CallLoggingHelper.IsLoggingEnabled());

            geu.Close();
            Console.WriteLine("closed");
            // Returns 0 whatever was printed, because the status values are only reported and
            // never checked.
            return 0;
        }

        /// <summary>
        /// Opens a simulated raw session on the named board. It writes the three identity words to
        /// consecutive 32-bit addresses in parameter order: FPGA constant at 0x200000, customer ID
        /// at 0x200004 and revision ID at 0x200008. The session is returned so the caller can keep
        /// writing the values the hardware would report.
        /// </summary>
        static terHsi OpenBoard(string name, uint fpgaConstant, uint appCustomerId, uint revisionId)
        {
            terHsi board = terHsi.CreateSession(name, false, "simulate=true");
            board.LB_Write32(0x200000, fpgaConstant);
            board.LB_Write32(0x200004, appCustomerId);
            board.LB_Write32(0x200008, revisionId);
            return board;
        }

        /// <summary>
        /// Builds the message count followed by the messages separated by " | ", with each data
        /// word shown as 0x plus at least two hex digits. For example, one message holding 0x11,
        /// 0x22 and 0x33 gives "1 message(s) 0x11 0x22 0x33". An empty array gives "0 message(s) ".
        /// </summary>
        static string Words(RxSdlcMessage[] messages)
        {
            return messages.Length + " message(s) " + string.Join(" | ", messages.Select(m =>
                string.Join(" ", m.MessageData.Select(d => "0x" + d.Data.ToString("X2")))));
        }
    }
}
