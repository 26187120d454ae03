// Stand-in for the eDigital instrument plug-in library (Syrario.Instruments.eDigital.PlugIn): the
// static and dynamic pattern engines. Each pin has a drive (off, 0, 1), an expected level and a
// mask; a pin's level is its own drive, else that of its loop-back partner (channels 2k and 2k+1),
// else 0. Own code, written from the driver's calls.
using System;
using System.Collections.Generic;
using Syrario.eDigital;

namespace Syrario.Instruments.eDigital.PlugIn
{
    /// <summary>
    /// Numbered as the driver's PinOpcode, then the group opcodes.
    /// </summary>
    public enum PinOpcode
    {
        IOX = 0, IL = 1, IH = 2, OL = 3, OH = 4, ML = 5, MH = 6, ILOH = 7, IHOL = 8, Keep = 9, Toggle = 10,
        Low = 11, High = 12, Mask = 13, Unmask = 14, Off = 15, On = 16
    }

    public enum ControlOpcode
    {
        Nop = 0, BeginCountedLoop = 1, BeginLoop = 2, CountedRepeat = 3, Repeat = 4, EndLoop = 5, Halt = 6
    }

    public enum ControlCondition
    {
        False = 0, True = 1, Fail = 2, Pass = 3, NoTrigger = 4, Trigger = 5, NoTrigger0 = 6, Trigger0 = 7,
        NoTrigger1 = 8, Trigger1 = 9, SoftwareFlagCleared = 10, SoftwareFlagSet = 11
    }

    public enum TestInstruction
    {
        None = 0, PassFail = 1, Conditional = 2
    }

    /// <summary>
    /// State of one pin: drive and expected level are -1 (none), 0 or 1.
    /// </summary>
    internal class PinState
    {
        internal int Drive = -1;
        internal int Expect = -1;
        internal bool Masked;

        internal void Apply(PinOpcode opcode)
        {
            switch (opcode)
            {
                case PinOpcode.IOX: Set(-1, -1, false); break;
                case PinOpcode.IL: case PinOpcode.Low: Set(0, -1, false); break;
                case PinOpcode.IH: case PinOpcode.High: Set(1, -1, false); break;
                case PinOpcode.OL: case PinOpcode.Off: Set(-1, 0, false); break;
                case PinOpcode.OH: case PinOpcode.On: Set(-1, 1, false); break;
                case PinOpcode.ML: Set(-1, 0, true); break;
                case PinOpcode.MH: Set(-1, 1, true); break;
                case PinOpcode.ILOH: Set(0, 1, false); break;
                case PinOpcode.IHOL: Set(1, 0, false); break;
                case PinOpcode.Toggle: if (Drive >= 0) Drive = 1 - Drive; break;
                case PinOpcode.Mask: Masked = true; break;
                case PinOpcode.Unmask: Masked = false; break;
            }
        }

        void Set(int drive, int expect, bool masked)
        {
            Drive = drive;
            Expect = expect;
            Masked = masked;
        }
    }

    /// <summary>
    /// Per-pin results and captured bits of one compare, with the overall result.
    /// </summary>
    internal class Outcome
    {
        internal PinResult[] PinResults;
        internal int[] Captured;
        internal Result Result = Result.None;

        /// <summary>
        /// Compares each expecting, unmasked pin with the level on it.
        /// </summary>
        internal static Outcome Compare(PinState[] pins)
        {
            Outcome outcome = new Outcome { PinResults = new PinResult[pins.Length], Captured = new int[pins.Length] };
            for (int i = 0; i < pins.Length; i++)
            {
                int partner = i ^ 1;
                int level = pins[i].Drive >= 0 ? pins[i].Drive : (partner < pins.Length && pins[partner].Drive >= 0 ? pins[partner].Drive : 0);
                outcome.Captured[i] = level;
                outcome.PinResults[i] = PinResult.None;
                if (pins[i].Expect >= 0 && !pins[i].Masked)
                {
                    outcome.PinResults[i] = level == pins[i].Expect ? PinResult.Pass : PinResult.Fail;
                    if (outcome.PinResults[i] == PinResult.Fail)
                        outcome.Result = Result.Fail;
                    else if (outcome.Result == Result.None)
                        outcome.Result = Result.Pass;
                }
            }
            return outcome;
        }

        internal Channel[] FailingChannels(Instrument instrument)
        {
            List<Channel> failing = new List<Channel>();
            for (int i = 0; i < PinResults.Length; i++)
            {
                if (PinResults[i] == PinResult.Fail)
                    failing.Add(instrument.Channels[i]);
            }
            return failing.ToArray();
        }
    }

    /// <summary>
    /// Static patterns: opcodes act on the pins when set and persist from run to run.
    /// </summary>
    public class StaticPattern
    {
        readonly Instrument _instrument;
        PinState[] _pins;
        PinOpcode[] _opcodes;
        Outcome _outcome;

        internal StaticPattern(Instrument instrument)
        {
            _instrument = instrument;
            Reset();
        }

        internal void Reset()
        {
            int count = _instrument.Channels.Length;
            _pins = new PinState[count];
            _opcodes = new PinOpcode[count];
            for (int i = 0; i < count; i++)
                _pins[i] = new PinState();
            _outcome = Outcome.Compare(new PinState[0]);
        }

        public double Delay { get; set; }

        public Result Result { get { return _outcome.Result; } }

        public void SetChannelOpcode(PinOpcode opcode, params Channel[] channels)
        {
            foreach (Channel c in Channel.Expand(channels))
            {
                _opcodes[c.IndexOnInstrument] = opcode;
                _pins[c.IndexOnInstrument].Apply(opcode);
            }
        }

        public PinOpcode FetchChannelOpcode(Channel channel)
        {
            return _opcodes[channel.Members[0].IndexOnInstrument];
        }

        public void Run()
        {
            _outcome = Outcome.Compare(_pins);
        }

        public PinResult FetchChannelResult(Channel channel)
        {
            int index = channel.Members[0].IndexOnInstrument;
            return index < _outcome.PinResults.Length ? _outcome.PinResults[index] : PinResult.None;
        }

        public int FetchChannelCapturedData(Channel channel)
        {
            int index = channel.Members[0].IndexOnInstrument;
            return index < _outcome.Captured.Length ? _outcome.Captured[index] : 0;
        }

        public Channel[] FetchFailingChannels()
        {
            return _outcome.FailingChannels(_instrument);
        }
    }

    public class DynamicPatternControl
    {
        public ControlOpcode Opcode;
        public int Count;
        public ControlCondition Condition;
    }

    public class DynamicPatternModifiers
    {
        public bool NotifyHost;
        public bool ResultsCapture;
        public TestInstruction TestInstruction;
        public int TimingSetIndex;
        public TriggerLines Trigger;
        public int Cpp;
    }

    public class DynamicPatternResult
    {
        public int PatternIndex;
        public Result Result;
    }

    public class DynamicPatternSetResult
    {
        public Result Result;
        public int ResultCount;
        public int FirstFailure;
        public int LastPatternIndex;
        public long TotalPatternsExecuted;
        public StopConditions StopConditions;
    }

    public class NotifyHostEventArgs : EventArgs
    {
        public NotifyHostEventArgs(int patternIndex)
        {
            PatternIndex = patternIndex;
        }

        public int PatternIndex { get; private set; }
    }

    public delegate void NotifyHostEventHandler(object sender, NotifyHostEventArgs args);

    /// <summary>
    /// Dynamic patterns: a loaded set of rows, each run once in order from all pins IOX. Control
    /// opcodes, timing sets, Cpp and triggers are kept for readback only.
    /// </summary>
    public class DynamicPattern
    {
        class Row
        {
            internal readonly Dictionary<int, PinOpcode> Opcodes = new Dictionary<int, PinOpcode>();
            internal readonly DynamicPatternControl Control = new DynamicPatternControl();
            internal readonly DynamicPatternModifiers Modifiers = new DynamicPatternModifiers();
        }

        class Captured
        {
            internal DynamicPatternResult Result;
            internal Outcome Outcome;
        }

        readonly Instrument _instrument;
        readonly List<Row> _rows = new List<Row>();
        readonly List<Captured> _results = new List<Captured>();
        Row _row = new Row();
        DynamicPatternSetResult _setResult = new DynamicPatternSetResult { Result = Result.None, FirstFailure = -1, LastPatternIndex = -1 };

        internal DynamicPattern(Instrument instrument, int maxPatternDepth, int maxResultsDepth)
        {
            _instrument = instrument;
            MaxPatterns = maxPatternDepth < 0 ? 65536 : maxPatternDepth;
            MaxResults = maxResultsDepth < 0 ? 4096 : maxResultsDepth;
            Timeout = 10.0;
        }

        public NotifyHostEventHandler NotifyHostEventDelegate { private get; set; }
        public double Timeout { get; set; }
        public bool ExpandLoops { get; set; }
        public DynamicTimeoutBehavior TimeoutBehavior { get; set; }
        public int PassFailPipeline { get; set; }
        public bool PatternControllerSoftwareFlag { get; private set; }
        public int MaxPatterns { get; private set; }
        public int MaxResults { get; private set; }

        public void SetPatternControllerSoftwareFlag()
        {
            PatternControllerSoftwareFlag = true;
        }

        public void BeginLoad(bool initialize)
        {
            if (initialize)
                _rows.Clear();
            _row = new Row();
        }

        public void EndLoad()
        {
        }

        /// <summary>
        /// Commits the row being built.
        /// </summary>
        public void End(TestInstruction test)
        {
            if (_rows.Count >= MaxPatterns)
                throw new InvalidOperationException("The pattern memory is full");
            _row.Modifiers.TestInstruction = test;
            _rows.Add(_row);
            _row = new Row();
        }

        public void SetChannelOpcode(PinOpcode opcode, params Channel[] channels)
        {
            foreach (Channel c in Channel.Expand(channels))
                _row.Opcodes[c.IndexOnInstrument] = opcode;
        }

        public void SetPatternControl(ControlOpcode opcode, int count, ControlCondition condition)
        {
            _row.Control.Opcode = opcode;
            _row.Control.Count = count;
            _row.Control.Condition = condition;
        }

        public void SetTimingSet(int index) { _row.Modifiers.TimingSetIndex = index; }
        public void SetResultsCapture(bool capture) { _row.Modifiers.ResultsCapture = capture; }
        public void GenerateTrigger(TriggerLines trigger) { _row.Modifiers.Trigger = trigger; }
        public void NotifyHost() { _row.Modifiers.NotifyHost = true; }
        public void SetCpp(int cpp) { _row.Modifiers.Cpp = cpp; }

        public void Initiate()
        {
            PinState[] pins = new PinState[_instrument.Channels.Length];
            for (int i = 0; i < pins.Length; i++)
                pins[i] = new PinState();
            _results.Clear();
            DynamicPatternSetResult set = new DynamicPatternSetResult { Result = Result.None, FirstFailure = -1, LastPatternIndex = _rows.Count - 1, TotalPatternsExecuted = _rows.Count, StopConditions = StopConditions.None };
            for (int r = 0; r < _rows.Count; r++)
            {
                Row row = _rows[r];
                foreach (KeyValuePair<int, PinOpcode> pin in row.Opcodes)
                    pins[pin.Key].Apply(pin.Value);
                Outcome outcome = Outcome.Compare(pins);
                if (outcome.Result == Result.Fail)
                {
                    set.Result = Result.Fail;
                    if (set.FirstFailure < 0)
                        set.FirstFailure = r;
                }
                else if (outcome.Result == Result.Pass && set.Result == Result.None)
                {
                    set.Result = Result.Pass;
                }
                if (row.Modifiers.ResultsCapture && _results.Count < MaxResults)
                    _results.Add(new Captured { Result = new DynamicPatternResult { PatternIndex = r, Result = outcome.Result }, Outcome = outcome });
                if (row.Modifiers.NotifyHost && NotifyHostEventDelegate != null)
                    NotifyHostEventDelegate(this, new NotifyHostEventArgs(r));
            }
            set.ResultCount = _results.Count;
            _setResult = set;
        }

        public void WaitForCompletion()
        {
        }

        public void Stop()
        {
        }

        public bool IsRunning()
        {
            return false;
        }

        public DynamicPatternSetResult Run()
        {
            Initiate();
            return FetchResult();
        }

        public DynamicPatternSetResult FetchResult()
        {
            return _setResult;
        }

        public DynamicPatternResult FetchPatternResult(int resultIndex)
        {
            return _results[resultIndex].Result;
        }

        public PinResult FetchChannelResult(int resultIndex, Channel channel)
        {
            return _results[resultIndex].Outcome.PinResults[channel.Members[0].IndexOnInstrument];
        }

        public int FetchChannelCapturedData(int resultIndex, Channel channel)
        {
            return _results[resultIndex].Outcome.Captured[channel.Members[0].IndexOnInstrument];
        }

        public Channel[] FetchFailingChannels(int resultIndex)
        {
            return _results[resultIndex].Outcome.FailingChannels(_instrument);
        }

        /// <summary>
        /// A pin that the row leaves unset keeps its state: Keep.
        /// </summary>
        public PinOpcode FetchChannelOpcode(int patternIndex, Channel channel)
        {
            PinOpcode opcode;
            return _rows[patternIndex].Opcodes.TryGetValue(channel.Members[0].IndexOnInstrument, out opcode) ? opcode : PinOpcode.Keep;
        }

        public DynamicPatternControl FetchPatternControl(int patternIndex)
        {
            return _rows[patternIndex].Control;
        }

        public DynamicPatternModifiers FetchPatternModifiers(int patternIndex)
        {
            return _rows[patternIndex].Modifiers;
        }
    }
}
