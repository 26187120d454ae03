/*
 * Runs the eDigital driver through its public API in simulation and checks what it reports. Every
 * test opens its session through Open, which builds the option string around a pinmap file that
 * the constructor writes into a per-instance temporary folder, then adds two looped-back pins that
 * only the session holds. xUnit creates a new instance for each test and calls Dispose after it,
 * so no files or sessions pass from one test to the next. The asserted numbers agree across tests:
 * 16 channels per module, channels from 16 up on the module in slot 3, and group 10 standing for
 * pins 2 to 5.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ivi.Driver;
using Syrario.eDigital;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The eDigital driver (027) over the plug-in device stand-in, two modules of 16 channels.
    /// Pins 20 (LOOPIN, channel 7) and 21 (LOOPOUT, channel 6) are looped back to each other.
    /// </summary>
    public class EDigitalTests : IDisposable
    {
        /// <summary>
        /// The Guid in "N" form (32 hex digits) gives each test instance its own folder, so
        /// parallel tests never share files.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "edigital-" + Guid.NewGuid().ToString("N"));
        readonly string _pinmapFile;

        public EDigitalTests()
        {
            Directory.CreateDirectory(_dir);
            _pinmapFile = Path.Combine(_dir, "pinmap.txt");
            File.WriteAllLines(_pinmapFile, new[] { "! demo", "0, \"CLK\", (0)", "1, \"DATA\", (1)", "2, \"A0\", (2)",
                "3, \"A1\", (3)", "4, \"A2\", (4)", "5, \"A3\", (5)", "10, \"ABUS\", 2, 3, 4, 5", "11, \"B0\", (3, 6)",
                "12, \"BAD\", (99, 99)" });
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        eDigital Open(string moreSetup = "")
        {
            // After the stub's Initialize has read Simulate, it splits everything after
            // DriverSetup= on ';' and passes each name=value pair to the driver. idQuery is false
            // and reset is true. moreSetup must therefore begin with "; " so that its pairs stay
            // separate from the Pinmap= path.
            var session = new eDigital("SIM::0", false, true,
                "Simulate=true, DriverSetup= ModuleCount=2; Family=e6020; Pinmap=" + _pinmapFile + moreSetup);
            // Pins 20 and 21 exist only in the session and not in the file. Reset later keeps
            // them, while ResetWithDefaults drops them.
            session.Pinmap.Set(20, "LOOPIN", Pinmap.Channel(7));
            session.Pinmap.Set(21, "LOOPOUT", Pinmap.Channel(6));
            return session;
        }

        [Fact]
        public void OpensAndClosesASessionWithOptions()
        {
            var session = Open();
            Assert.Equal("Syrario", session.Identity.InstrumentManufacturer);
            Assert.Equal("e6020", session.Identity.InstrumentModel);
            Assert.Equal(2, session.Info.ModuleCount);
            Assert.Equal(32, session.Info.ChannelCount);
            Assert.True(session.Info.IsSimulated);
            Assert.Equal(1, session.Pinmap.Find("DATA"));
            // Once the session is closed, the Pinmap property throws ObjectDisposedException.
            session.Close();
            Assert.Throws<ObjectDisposedException>(() => session.Pinmap);

            // Colour is not a setup name the driver accepts, and "two" is not a valid ModuleCount,
            // so each of these constructors throws.
            Assert.Throws<UnknownOptionException>(() => new eDigital("SIM::0", false, true, "Simulate=true, DriverSetup= Colour=red"));
            Assert.Throws<InvalidOptionValueException>(() => new eDigital("SIM::0", false, true, "Simulate=true, DriverSetup= ModuleCount=two"));
        }

        [Fact]
        public void UtilityQueriesResetsAndDisables()
        {
            using (var session = Open())
            {
                Assert.Equal(0, session.Utility.ErrorQuery().Code);
                SelfTestResult selfTest = session.Utility.SelfTest();
                Assert.Equal(1, selfTest.Code);
                Assert.Equal("Self-Test not run", selfTest.Message);

                session.Utility.Disable();
                Assert.False(session.Instrument.SystemEnable);
                // Reset turns the system back on after Disable and restores the static delay to
                // 0.0065536 s, compared to 9 decimal places. It keeps the session-only LOOPIN pin.
                session.Utility.Reset();
                Assert.True(session.Instrument.SystemEnable);
                Assert.Equal(0.0065536, session.Static.Delay.TotalSeconds, 9);
                Assert.Equal(20, session.Pinmap.Find("LOOPIN"));

                // ResetWithDefaults also removes pin 20, but DATA, which comes from the pinmap
                // file, is still at index 1.
                session.Utility.ResetWithDefaults();
                Assert.Equal(-1, session.Pinmap.Find("LOOPIN"));
                Assert.Equal(1, session.Pinmap.Find("DATA"));

                using (session.Utility.Lock())
                {
                    Assert.Equal(1, session.Pinmap.Find("DATA"));
                }
            }
        }

        [Fact]
        public void InfoDescribesChannelsAndModules()
        {
            using (var session = Open())
            {
                // Channel 17 is on the second module: with 16 channels per module it is 17 − 16 =
                // 1 there, and that module sits in slot 3.
                ChannelInfo channel = session.Info.GetChannelInfo(17);
                Assert.Equal(3, channel.Module.Slot);
                Assert.Equal(1, channel.IndexOnModule);
                Assert.Equal(17, channel.IndexOnInstrument);
                ModuleInfo module = session.Info.GetModuleInfo(1);
                Assert.Equal(2, module.Index);
                Assert.Equal(-1, module.Socket);
                Assert.Equal(16, module.ChannelCount);
                Assert.Equal("e6020", session.Info.Family);
            }
        }

        [Fact]
        public void PinmapLoadsFindsExpandsAndSaves()
        {
            using (var session = Open())
            {
                var warnings = new List<string>();
                session.DriverOperation.Warning += (sender, e) => warnings.Add(e.Text);
                session.Pinmap.Load(_pinmapFile);
                Assert.Equal(new[] { "Line 10: Instrument does not contain channel (99, 99)" }, warnings);

                // Expanding group 10 gives one value per member pin, 2 to 5, in member order.
                Assert.Equal(new[] { 33970, 33971, 33972, 33973 }, session.Pinmap.Expand(10));
                Assert.Equal(PinmapEntryType.Group, session.Pinmap.GetEntryType(10));
                // Entry 11's location (3, 6) resolves to channel 22, because slot 3 starts at
                // channel 16 and 16 + 6 = 22.
                Assert.Equal(22, session.Pinmap.GetChannelIndex(11));
                Assert.Equal(20, session.Pinmap.Find(0, Pinmap.Channel(7), false));
                Assert.Equal(10, session.Pinmap.Find(0, 3, true));
                // By the same rule, slot 3 with channel 0 puts pin 22 on channel 16.
                session.Pinmap.SetByLocation(22, "M1C0", 3, -1, 0);
                Assert.Equal(16, session.Pinmap.GetChannelIndex(22));

                string saved = Path.Combine(_dir, "saved.txt");
                // Save writes the group in the same line form as the source file, so Reset
                // followed by Load of the saved file restores group 10 and pin 22.
                session.Pinmap.Save(saved);
                Assert.Contains("10, \"ABUS\", 2, 3, 4, 5", File.ReadAllLines(saved));
                session.Pinmap.Reset();
                Assert.Equal(-1, session.Pinmap.Find("ABUS"));
                session.Pinmap.Load(saved);
                Assert.Equal(new[] { 2, 3, 4, 5 }, session.Pinmap.GetGroup(10));
                Assert.Equal(16, session.Pinmap.GetChannelIndex(22));

                string bad = Path.Combine(_dir, "bad.txt");
                File.WriteAllText(bad, "12, \"BAD\", (99, 99)\n");
                // Loaded on its own, the bad entry makes Load throw FileFormatException, whereas
                // in the larger file it only produced a warning.
                Assert.Throws<FileFormatException>(() => session.Pinmap.Load(bad));
            }
        }

        [Fact]
        public void PinmapSetErrorsKeepEntriesAndLoadCollectsThem()
        {
            using (var session = Open())
            {
                // Set rejects a name that another pin already uses and leaves all entries as they
                // were, so LOOPOUT stays at pin 21.
                Assert.Throws<ArgumentException>(() => session.Pinmap.Set(21, "LOOPIN", Pinmap.Channel(8)));
                Assert.Equal(21, session.Pinmap.Find("LOOPOUT"));

                var warnings = new List<string>();
                session.DriverOperation.Warning += (sender, e) => warnings.Add(e.Text);
                string file = Path.Combine(_dir, "dup.txt");
                File.WriteAllLines(file, new[] { "0, \"CLK\", (0)", "30, \"DATA\", (9)", "31, \"P 31\", (10)" });
                session.Pinmap.Load(file);
                Assert.StartsWith("Line 2: A pin with name 'DATA' already exists.", Assert.Single(warnings));
                Assert.Equal(1, session.Pinmap.Find("DATA"));
                Assert.Equal(31, session.Pinmap.Find("P 31"));
            }
        }

        [Fact]
        public void PinSettingsGoToEveryResolvedChannel()
        {
            using (var session = Open())
            {
                // A setting made through group pin 10 reaches every member, so pin 4 becomes
                // Dynamic while pin 1, which is outside the group, stays Static.
                session.Pin.SetChannelMode(ChannelMode.Dynamic, 10);
                session.Pin.SetFormat(Format.ReturnToZero, 0);
                // AllChannels reaches channel 31, the last of 32. ModuleChannels(1) covers channel
                // 16 but not channel 15.
                session.Pin.SetDigitalConnect(RelayState.Closed, Pinmap.AllChannels);
                session.Pin.SetEdgeSet(3, Pinmap.ModuleChannels(1));
                Assert.Equal(ChannelMode.Dynamic, session.Pin.GetChannelMode(4));
                Assert.Equal(ChannelMode.Static, session.Pin.GetChannelMode(1));
                Assert.Equal(Format.ReturnToZero, session.Pin.GetFormat(0));
                Assert.Equal(RelayState.Closed, session.Pin.GetDigitalConnect(Pinmap.Channel(31)));
                Assert.Equal(3, session.Pin.GetEdgeSet(Pinmap.Channel(16)));
                Assert.Equal(0, session.Pin.GetEdgeSet(Pinmap.Channel(15)));
                // Reading a setting from a group pin throws ArgumentException, even though writing
                // through a group pin works.
                Assert.Throws<ArgumentException>(() => session.Pin.GetChannelMode(10));
            }
        }

        [Fact]
        public void TimingSetsEdgeSetsAndAlignment()
        {
            using (var session = Open())
            {
                // The first edge set created is numbered 1. Edge set 0 already exists and has no
                // assert edge.
                int edgeSet = session.Timing.CreateEdgeSet();
                Assert.Equal(1, edgeSet);
                ITimingSet set = session.Timing.GetTimingSet(1);
                set.ClockPeriod = PrecisionTimeSpan.FromSeconds(50e-9);
                set.SetDriveTiming(edgeSet, PrecisionTimeSpan.FromSeconds(5e-9), PrecisionTimeSpan.FromSeconds(25e-9));
                set.SetDetectStrobe(edgeSet, PrecisionTimeSpan.FromSeconds(40e-9));
                EdgeSet edges = set.GetEdgeSet(edgeSet);
                Assert.Equal(50e-9, set.ClockPeriod.TotalSeconds, 15);
                Assert.Equal(5e-9, edges.Assert.TotalSeconds, 15);
                Assert.Equal(25e-9, edges.Return.TotalSeconds, 15);
                Assert.Equal(40e-9, edges.DetectStrobe.TotalSeconds, 15);
                Assert.True(set.GetEdgeSet(0).Assert == EdgeSet.NoEdge);
                Assert.Equal(16, session.Timing.MaxTimingSets);
                session.Timing.ConfigureClockReference(ClockReference.External, ClockEdgeSelect.Falling);
                Assert.Equal(ClockReference.External, session.Timing.ClockReference);
                Assert.Equal(ClockEdgeSelect.Falling, session.Timing.ExternalClockEdge);

                string file = Path.Combine(_dir, "alignment.txt");
                // A new session starts unaligned, and WriteFile is refused until Execute has
                // aligned it.
                Assert.Equal(AlignmentStatus.UnAligned, session.Timing.Alignment.Status);
                Assert.Throws<InvalidOperationException>(() => session.Timing.Alignment.WriteFile(file));
                session.Timing.Alignment.Execute();
                Assert.Equal(AlignmentStatus.Aligned, session.Timing.Alignment.Status);
                session.Timing.Alignment.WriteFile(file);
                Assert.True(File.Exists(file));
            }
        }

        [Fact]
        public void StaticPatternComparesLoopedBackPins()
        {
            using (var session = Open())
            {
                // Pin 21 drives high and pin 20, looped back to it, expects high, so the run
                // passes. Only pin 20 is compared, so only it has a pass result, and it captured a
                // 1.
                session.Static.Pattern.SetPinOpcode(PinOpcode.IH, 21).SetPinOpcode(PinOpcode.OH, 20);
                Assert.Equal(Result.Pass, session.Static.Pattern.Run());
                Assert.Equal(PinResult.Pass, session.Static.FetchPinResult(20));
                Assert.Equal(PinResult.None, session.Static.FetchPinResult(21));
                Assert.Equal(1, session.Static.FetchCapturedData(20));
                Assert.Equal(PinOpcode.OH, session.Static.Readback.FetchPinOpcode(20));

                // Only pin 20 changes, now expecting low, while pin 21 still drives high. The run
                // fails, with pin 20 as the only failing pin.
                session.Static.Pattern.SetPinOpcode(PinOpcode.OL, 20);
                Assert.Equal(Result.Fail, session.Static.Pattern.Run());
                Assert.Equal(new[] { 20 }, session.Static.FetchFailingPins());

                // Opcodes persist between runs, so pin 20 still fails. The group value is spread
                // over group 10's members lowest bit first: 0x5 is binary 0101, which gives pins
                // 2, 3, 4 and 5 the captured values 1, 0, 1 and 0.
                Assert.Equal(Result.Fail, session.Static.Pattern.SetGroupOpcode(GroupOpcode.IG, 10, 0x5u).Run());
                Assert.Equal(new[] { 1, 0, 1, 0 }, new[] { 2, 3, 4, 5 }.Select(pin => session.Static.FetchCapturedData(pin)));
                session.Static.Pattern.SetGroupOpcode(GroupOpcode.MG, 20, new byte[] { 0 });
                // After MG with a zero byte replaces pin 20's opcode, the run result is None
                // rather than Pass or Fail.
                Assert.Equal(Result.None, session.Static.Pattern.Run());
            }
        }

        [Fact]
        public void DynamicPatternRunsRowsAndNotifiesTheHost()
        {
            using (var session = Open())
            {
                int notified = 0;
                session.Dynamic.NotifyHost += (sender, e) => { notified++; Assert.Same(session, e.Session); };
                IDynamicPattern pattern = session.Dynamic.Pattern;
                // Each End() adds one row. Row 0 drives pin 21 low and expects pin 20 low, with
                // capture. Row 1 opens a loop of 3, toggles pin 21 and selects timing set 1. Row 2
                // expects pin 20 high, with capture, and closes the loop. Row 3 notifies the host
                // and halts.
                session.Dynamic.BeginLoad(true);
                pattern.SetPinOpcode(PinOpcode.IL, 21).SetPinOpcode(PinOpcode.OL, 20).Modifiers.SetResultsCapture(true).End();
                pattern.Control.Loop(3).SetPinOpcode(PinOpcode.Toggle, 21).SetPinOpcode(PinOpcode.IOX, 20).Modifiers.SetTimingSet(1).End();
                pattern.SetPinOpcode(PinOpcode.OH, 20).Modifiers.SetResultsCapture(true).Control.EndLoop().End();
                pattern.Modifiers.NotifyHost().Control.Halt().End(TestInstruction.PassFail);
                session.Dynamic.EndLoad();

                // The run passes with two captured results, from rows 0 and 2. It ends at row 3
                // after 4 patterns and raises NotifyHost once.
                DynamicPatternSetResult result = session.Dynamic.Run();
                Assert.Equal(Result.Pass, result.Result);
                Assert.Equal(2, result.ResultCount);
                Assert.Equal(-1, result.FirstFailure);
                Assert.Equal(3, result.LastPatternIndex);
                Assert.Equal(4, result.TotalPatternsExecuted);
                Assert.Equal(StopConditions.None, result.StopConditions);
                Assert.Equal(1, notified);
                Assert.Equal(2, session.Dynamic.FetchPatternResult(1).PatternIndex);
                // Captured data are indexed by result number: result 0 saw pin 20 low, and result
                // 1 saw it high.
                Assert.Equal(0, session.Dynamic.FetchCapturedData(0, 20));
                Assert.Equal(1, session.Dynamic.FetchCapturedData(1, 20));
                Assert.Equal(PinResult.Pass, session.Dynamic.FetchPinResult(1, 20));

                // Readback returns what was loaded: row 1's control prints as LOOP 3 and row 3's
                // as HALT True.
                Assert.Equal("LOOP 3", session.Dynamic.Readback.FetchPatternControl(1).ToString());
                Assert.Equal("HALT True", session.Dynamic.Readback.FetchPatternControl(3).ToString());
                Assert.Equal(1, session.Dynamic.Readback.FetchPatternModifiers(1).TimingSetIndex);
                Assert.Equal(TestInstruction.PassFail, session.Dynamic.Readback.FetchPatternModifiers(3).TestInstruction);
                Assert.Equal(PinOpcode.IL, session.Dynamic.Readback.FetchPinOpcode(0, 21));

                // A second BeginLoad(true), run here without EndLoad, loads one row: group 10
                // receives 0xA and pin 20 expects high.
                session.Dynamic.BeginLoad(true);
                pattern.SetGroupOpcode(GroupOpcode.IG, 10, 0xAUL).SetPinOpcode(PinOpcode.OH, 20).Modifiers.SetResultsCapture(true).End();
                result = session.Dynamic.Run();
                // Pin 20 fails in result 0. The value 0xA is binary 1010, so pin 2 captures bit 0
                // = 0 and pin 3 captures bit 1 = 1.
                Assert.Equal(Result.Fail, result.Result);
                Assert.Equal(0, result.FirstFailure);
                Assert.Equal(new[] { 20 }, session.Dynamic.FetchFailingPins(0));
                Assert.Equal(0, session.Dynamic.FetchCapturedData(0, 2));
                Assert.Equal(1, session.Dynamic.FetchCapturedData(0, 3));

                session.Dynamic.Timeout = PrecisionTimeSpan.MaxValue;
                Assert.True(session.Dynamic.Timeout == PrecisionTimeSpan.MaxValue);
            }
        }

        [Fact]
        public void DebugSignalsChannelsAlarmsAndTriggers()
        {
            using (var session = Open())
            {
                // Four debug signals exist, DEBUG0 to DEBUG3. Each starts with no source, and
                // setting one source leaves the others unchanged.
                Assert.Equal(new[] { "DEBUG0", "DEBUG1", "DEBUG2", "DEBUG3" }, session.DebugSignals.Select(signal => signal.Name));
                session.DebugSignals["DEBUG2"].Source = DebugSignalSource.TestEnvelope;
                session.DebugSignals.PulseWidth = PrecisionTimeSpan.FromSeconds(2.5e-6);
                Assert.Equal(DebugSignalSource.TestEnvelope, session.DebugSignals["DEBUG2"].Source);
                Assert.Equal(DebugSignalSource.None, session.DebugSignals["DEBUG1"].Source);
                Assert.Equal(2.5e-6, session.DebugSignals.PulseWidth.TotalSeconds, 12);

                Assert.Equal(32, session.Channels.Count);
                // CH5 reports the same pinmap index that Expand(10) gave for pin 5, whose file
                // entry reads (5).
                Assert.Equal(33973, session.Channels["CH5"].PinmapIndex);

                AlarmEventArgs alarm = null;
                session.Alarm.Handler += (sender, e) => alarm = e;
                // Simulate calls the handler before it returns, so the event arguments can be
                // checked right away.
                session.Alarm.Simulate(AlarmType.OverCurrent, AlarmSource.Channel, 5);
                Assert.Equal(AlarmType.OverCurrent, alarm.Type);
                Assert.Equal(AlarmSource.Channel, alarm.Source);
                Assert.Equal(5, alarm.SourceIndex);

                session.Instrument.SystemEnable = false;
                Assert.False(session.Instrument.SystemEnable);

                session.Trigger.SetSource(TriggerLines.Line0, "TRIG0");
                session.Trigger.SetSink(TriggerLines.Line1, "PXI_TRIG1");
                Assert.Equal("TRIG0", session.Trigger.GetSource(TriggerLines.Line0));
                Assert.Equal("PXI_TRIG1", session.Trigger.GetSink(TriggerLines.Line1));
                // A line whose source was never set reads back as an empty string.
                Assert.Equal("", session.Trigger.GetSource(TriggerLines.Line1));
            }
        }

        [Fact]
        public void SetupFilesRoundTripAndServeAsResetAndDisableStates()
        {
            string state = Path.Combine(_dir, "state.txt");
            string disabled = Path.Combine(_dir, "disabled.txt");
            using (var session = Open())
            {
                session.Pin.SetChannelMode(ChannelMode.Dynamic, 4);
                session.Setup.Serialize(state);
                // Serialize wrote 32 lines, matching the channel count. Deserialize then restores
                // the Dynamic mode that was changed after the save.
                Assert.Equal(32, File.ReadAllLines(state).Length);
                session.Pin.SetChannelMode(ChannelMode.Static, 4);
                session.Setup.Deserialize(state);
                Assert.Equal(ChannelMode.Dynamic, session.Pin.GetChannelMode(4));
                session.Pin.SetDigitalConnect(RelayState.Closed, 1);
                // disabled.txt records pin 4 as Dynamic and channel 1 as Closed. Because this
                // session has no ResetState, Reset puts pin 4 back to Static.
                session.Setup.Serialize(disabled);
                session.Utility.Reset();
                Assert.Equal(ChannelMode.Static, session.Pin.GetChannelMode(4));
            }
            // The extra pairs name a file for Reset and a file for Disable. Reset applies
            // state.txt, which was saved before the relay closed, so pin 4 is Dynamic and channel
            // 1 is Open. Disable applies disabled.txt, so channel 1 is Closed.
            using (var session = Open("; ResetState=" + state + "; DisableState=" + disabled))
            {
                session.Pin.SetChannelMode(ChannelMode.Static, 4);
                session.Utility.Reset();
                Assert.Equal(ChannelMode.Dynamic, session.Pin.GetChannelMode(4));
                Assert.Equal(RelayState.Open, session.Pin.GetDigitalConnect(1));
                session.Utility.Disable();
                Assert.Equal(RelayState.Closed, session.Pin.GetDigitalConnect(1));
            }
        }
    }
}
