using System;
using System.IO;
using System.Linq;
using Ivi.Driver;
using Syrario.eDigital;

namespace Drivers
{
    /// <summary>
    /// The edigital part: opens a simulated eDigital session over the plug-in stand-in (2 modules,
    /// pins 20 and 21 on channels 7 and 6, which are looped back) and runs each job once.
    /// </summary>
    public static partial class Program
    {
        static int EDigital(string[] args)
        {
            string folder = Path.Combine(Path.GetTempPath(), "edigital-example");
            Directory.CreateDirectory(folder);
            string pinmapFile = Path.Combine(folder, "pinmap.txt");
            File.WriteAllLines(pinmapFile, new[] { "! demo", "0, \"CLK\", (0)", "1, \"DATA\", (1)", "2, \"A0\", (2)",
                "3, \"A1\", (3)", "4, \"A2\", (4)", "5, \"A3\", (5)", "10, \"ABUS\", 2, 3, 4, 5", "11, \"B0\", (3, 6)",
                "12, \"BAD\", (99, 99)" });
            string options = "Simulate=true, DriverSetup= ModuleCount=2; Family=e6020; Pinmap=" + pinmapFile;

            var session = new eDigital("SIM::0", false, true, options);
            session.DriverOperation.Warning += (sender, e) => Console.WriteLine("warning: {0}", e.Text);
            Console.WriteLine("open: {0} {1}, {2} modules, {3} channels", session.Identity.InstrumentManufacturer,
                session.Identity.InstrumentModel, session.Info.ModuleCount, session.Info.ChannelCount);

            // Identity, operation, utility
            session.Pinmap.Load(pinmapFile);
            SelfTestResult selfTest = session.Utility.SelfTest();
            Console.WriteLine("error query: {0}; self-test: {1} {2}", session.Utility.ErrorQuery().Code, selfTest.Code, selfTest.Message);
            session.Utility.Disable();
            Console.WriteLine("disable: SystemEnable {0}", session.Instrument.SystemEnable);
            session.Utility.Reset();
            Console.WriteLine("reset: SystemEnable {0}, static delay {1} s", session.Instrument.SystemEnable, session.Static.Delay.TotalSeconds);
            session.Utility.ResetWithDefaults();
            Console.WriteLine("reset with defaults: pinmap reloaded, DATA at {0}", session.Pinmap.Find("DATA"));
            using (session.Utility.Lock())
            {
                Console.WriteLine("lock: held");
            }

            // Info
            ChannelInfo channelInfo = session.Info.GetChannelInfo(17);
            Console.WriteLine("channel 17: slot {0}, on module {1}, on instrument {2}", channelInfo.Module.Slot,
                channelInfo.IndexOnModule, channelInfo.IndexOnInstrument);

            // Pinmap
            session.Pinmap.Set(20, "LOOPIN", Pinmap.Channel(7));
            session.Pinmap.Set(21, "LOOPOUT", Pinmap.Channel(6));
            session.Pinmap.SetByLocation(22, "M1C0", 3, -1, 0);
            Console.WriteLine("pinmap: DATA {0}; ABUS {1} expands to {2}; B0 on channel {3}; M1C0 on channel {4}",
                session.Pinmap.Find("DATA"), session.Pinmap.GetEntryType(10), string.Join(" ", session.Pinmap.Expand(10)),
                session.Pinmap.GetChannelIndex(11), session.Pinmap.GetChannelIndex(22));
            string savedPinmap = Path.Combine(folder, "saved-pinmap.txt");
            session.Pinmap.Save(savedPinmap);
            Console.WriteLine("pinmap saved: {0} entries", File.ReadAllLines(savedPinmap).Length);

            // Pin settings
            session.Pin.SetChannelMode(ChannelMode.Dynamic, 10);
            session.Pin.SetFormat(Format.ReturnToZero, 0);
            session.Pin.SetDigitalConnect(RelayState.Closed, Pinmap.AllChannels);
            Console.WriteLine("pins: A2 {0}, CLK {1}, DATA {2}", session.Pin.GetChannelMode(4), session.Pin.GetFormat(0),
                session.Pin.GetDigitalConnect(1));

            // Timing
            int edgeSet = session.Timing.CreateEdgeSet();
            ITimingSet timingSet = session.Timing.GetTimingSet(1);
            timingSet.ClockPeriod = PrecisionTimeSpan.FromSeconds(50e-9);
            timingSet.SetDriveTiming(edgeSet, PrecisionTimeSpan.FromSeconds(5e-9), PrecisionTimeSpan.FromSeconds(25e-9));
            timingSet.SetDetectStrobe(edgeSet, PrecisionTimeSpan.FromSeconds(40e-9));
            EdgeSet edges = timingSet.GetEdgeSet(edgeSet);
            session.Timing.ConfigureClockReference(ClockReference.External, ClockEdgeSelect.Falling);
            session.Timing.Alignment.Execute();
            session.Timing.Alignment.WriteFile(Path.Combine(folder, "alignment.txt"));
            Console.WriteLine("timing: edge set {0}, period {1} s, assert {2} s, return {3} s, strobe {4} s; {5} sets; {6} {7}; alignment {8}",
                edgeSet, timingSet.ClockPeriod.TotalSeconds, edges.Assert.TotalSeconds, edges.Return.TotalSeconds,
                edges.DetectStrobe.TotalSeconds, session.Timing.MaxTimingSets, session.Timing.ClockReference,
                session.Timing.ExternalClockEdge, session.Timing.Alignment.Status);

            // Static pattern
            Result result = session.Static.Pattern.SetPinOpcode(PinOpcode.IH, 21).SetPinOpcode(PinOpcode.OH, 20).Run();
            Console.WriteLine("static IH/OH: {0}, LOOPIN {1}, bit {2}, opcode {3}", result, session.Static.FetchPinResult(20),
                session.Static.FetchCapturedData(20), session.Static.Readback.FetchPinOpcode(20));
            result = session.Static.Pattern.SetPinOpcode(PinOpcode.OL, 20).Run();
            Console.WriteLine("static IH/OL: {0}, failing {1}", result, string.Join(" ", session.Static.FetchFailingPins()));
            result = session.Static.Pattern.SetGroupOpcode(GroupOpcode.IG, 10, 0x5u).Run();
            Console.WriteLine("static IG ABUS 0x5: {0}, A0..A3 {1}", result,
                string.Join(" ", new[] { 2, 3, 4, 5 }.Select(pin => session.Static.FetchCapturedData(pin))));

            // Dynamic pattern
            session.Dynamic.NotifyHost += (sender, e) => Console.WriteLine("dynamic: NotifyHost event");
            IDynamicPattern pattern = session.Dynamic.Pattern;
            session.Dynamic.BeginLoad(true);
            pattern.SetPinOpcode(PinOpcode.IL, 21).SetPinOpcode(PinOpcode.OL, 20).Modifiers.SetResultsCapture(true).End();
            pattern.Control.Loop(3).SetPinOpcode(PinOpcode.Toggle, 21).SetPinOpcode(PinOpcode.IOX, 20).Modifiers.SetTimingSet(1).End();
            pattern.SetPinOpcode(PinOpcode.OH, 20).Modifiers.SetResultsCapture(true).Control.EndLoop().End();
            pattern.Modifiers.NotifyHost().Control.Halt().End(TestInstruction.PassFail);
            session.Dynamic.EndLoad();
            DynamicPatternSetResult setResult = session.Dynamic.Run();
            Console.WriteLine("dynamic run: {0}, {1} results, first failure {2}, last pattern {3}, {4} executed, stop {5}",
                setResult.Result, setResult.ResultCount, setResult.FirstFailure, setResult.LastPatternIndex,
                setResult.TotalPatternsExecuted, setResult.StopConditions);
            for (int i = 0; i < setResult.ResultCount; i++)
            {
                Console.WriteLine("dynamic result {0}: pattern {1}, LOOPIN {2}, bit {3}", i, session.Dynamic.FetchPatternResult(i).PatternIndex,
                    session.Dynamic.FetchPinResult(i, 20), session.Dynamic.FetchCapturedData(i, 20));
            }
            session.Dynamic.Timeout = PrecisionTimeSpan.MaxValue;
            Console.WriteLine("dynamic readback: \"{0}\", \"{1}\", timing set {2}, LOOPOUT {3}; timeout infinite {4}",
                session.Dynamic.Readback.FetchPatternControl(1), session.Dynamic.Readback.FetchPatternControl(3),
                session.Dynamic.Readback.FetchPatternModifiers(1).TimingSetIndex, session.Dynamic.Readback.FetchPinOpcode(0, 21),
                session.Dynamic.Timeout == PrecisionTimeSpan.MaxValue);

            // Debug signals, channels, alarm, SystemEnable, trigger
            session.DebugSignals["DEBUG2"].Source = DebugSignalSource.TestEnvelope;
            session.DebugSignals.PulseWidth = PrecisionTimeSpan.FromSeconds(2.5e-6);
            Console.WriteLine("debug signals: {0}; DEBUG2 {1}, pulse width {2} s", string.Join(" ", session.DebugSignals.Select(s => s.Name)),
                session.DebugSignals["DEBUG2"].Source, session.DebugSignals.PulseWidth.TotalSeconds);
            Console.WriteLine("channel CH5: pinmap index {0}", session.Channels["CH5"].PinmapIndex);
            session.Alarm.Handler += (sender, e) => Console.WriteLine("alarm: {0} on {1} {2}", e.Type, e.Source, e.SourceIndex);
            session.Alarm.Simulate(AlarmType.OverCurrent, AlarmSource.Channel, 5);
            session.Instrument.SystemEnable = false;
            Console.WriteLine("SystemEnable: {0}", session.Instrument.SystemEnable);
            session.Trigger.SetSource(TriggerLines.Line0, "TRIG0");
            Console.WriteLine("trigger: Line0 source {0}", session.Trigger.GetSource(TriggerLines.Line0));

            // Setup files, and one as the reset state of a new session
            string setupFile = Path.Combine(folder, "setup.txt");
            session.Setup.Serialize(setupFile);
            session.Pin.SetChannelMode(ChannelMode.Static, 4);
            session.Setup.Deserialize(setupFile);
            Console.WriteLine("setup: {0} lines, A2 back to {1}", File.ReadAllLines(setupFile).Length, session.Pin.GetChannelMode(4));
            session.Close();

            using (var second = new eDigital("SIM::0", false, true, options + "; ResetState=" + setupFile))
            {
                second.Utility.Reset();
                Console.WriteLine("reset state: A2 {0} after Reset", second.Pin.GetChannelMode(4));
            }
            try
            {
                session.Pinmap.Find("DATA");
            }
            catch (ObjectDisposedException)
            {
                Console.WriteLine("close: session disposed");
            }
            return 0;
        }
    }
}
