/*
 * Carries the plug-in's dynamic pattern engine over to the driver's own types. DynamicPatternSet
 * is one object behind six interfaces: the Pattern, Control, Modifiers, Readback and Execution
 * properties all return the object itself. Each pattern-building call forwards to the instrument's
 * Dynamic object, held by the parent eDigital, and returns the object so that calls can be
 * chained. Pinmap indexes from callers become plug-in channels through the parent's pinmap before
 * the call. Values read back are copied into the structs here, which compare by all their fields,
 * and the device's notify-host callback is relayed as a driver event.
 */
namespace Syrario.eDigital
{
    using Ivi.Driver;
    using System;
    using System.Collections.Generic;
    using SIG_COM_OBJ = Syrario.Instruments.eDigital.PlugIn;

    /// <summary>
    /// Read-only copy of one pattern's control word as read back from the instrument. The
    /// constructor casts the plug-in opcode and condition to the driver enums, so both enum sets
    /// must share numeric values.
    /// </summary>
    public struct DynamicPatternControl
    {
        private ControlOpcode _opcode;
        private ControlCondition _condition;
        private int _count;

        internal DynamicPatternControl(SIG_COM_OBJ.DynamicPatternControl control)
        {
            this._opcode = (ControlOpcode) control.Opcode;
            this._count = control.Count;
            this._condition = (ControlCondition) control.Condition;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is DynamicPatternControl))
            {
                return false;
            }
            DynamicPatternControl control = (DynamicPatternControl) obj;
            return (((control.Opcode == this.Opcode) && (control.Count == this.Count)) && (control.Condition == this.Condition));
        }

        public override int GetHashCode()
        {
            return ((this.Opcode.GetHashCode() ^ this.Count.GetHashCode()) ^ this.Condition.GetHashCode());
        }

        public static bool operator ==(DynamicPatternControl obj1, DynamicPatternControl obj2)
        {
            return obj1.Equals(obj2);
        }

        public static bool operator !=(DynamicPatternControl obj1, DynamicPatternControl obj2)
        {
            return !(obj1 == obj2);
        }

        public Syrario.eDigital.ControlOpcode Opcode
        {
            get
            {
                return this._opcode;
            }
        }

        public int Count
        {
            get
            {
                return this._count;
            }
        }

        public Syrario.eDigital.ControlCondition Condition
        {
            get
            {
                return this._condition;
            }
        }

        /// <summary>
        /// Gives the control word as short text. Nop and any opcode not listed give an empty
        /// string. BeginCountedLoop with count 3 gives "LOOP 3", and CountedRepeat with count 5 and
        /// condition False gives "REPEAT 5 until False", with the condition printed by its enum
        /// name. Count appears only for the counted opcodes.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            switch (this._opcode)
            {
                case ControlOpcode.Nop:
                    break;

                case ControlOpcode.BeginCountedLoop:
                    builder.AppendFormat("LOOP {0}", this._count);
                    break;

                case ControlOpcode.BeginLoop:
                    // The empty array only satisfies the params signature of AppendFormat; the
                    // text has no placeholders.
                    builder.AppendFormat("LOOP", new object[0]);
                    break;

                case ControlOpcode.CountedRepeat:
                    builder.AppendFormat("REPEAT {0} until {1}", this._count, this._condition);
                    break;

                case ControlOpcode.EndLoop:
                    builder.AppendFormat("ENDLOOP {0}", this._condition);
                    break;

                case ControlOpcode.Halt:
                    builder.AppendFormat("HALT {0}", this._condition);
                    break;

                case ControlOpcode.Repeat:
                    builder.AppendFormat("REPEAT until {0}", this._condition);
                    break;

                default:
                    break;
            }
            return builder.ToString();
        }
    }

    /// <summary>
    /// Read-only copy of one pattern's modifiers as read back from the instrument. Trigger and
    /// TestInstruction are cast from plug-in values, so they rely on matching numeric values in the
    /// driver enums.
    /// </summary>
    public struct DynamicPatternModifiers
    {
        private Syrario.eDigital.TriggerLines _triggerLines;
        private Syrario.eDigital.TestInstruction _testInstruction;
        private int _timingSetIndex;
        private bool _resultsCapture;
        private bool _notifyHost;
        private int _cpp;

        internal DynamicPatternModifiers(SIG_COM_OBJ.DynamicPatternModifiers modifiers)
        {
            this._notifyHost = modifiers.NotifyHost;
            this._resultsCapture = modifiers.ResultsCapture;
            this._testInstruction = (Syrario.eDigital.TestInstruction) modifiers.TestInstruction;
            this._timingSetIndex = modifiers.TimingSetIndex;
            this._triggerLines = (Syrario.eDigital.TriggerLines) modifiers.Trigger;
            this._cpp = modifiers.Cpp;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is DynamicPatternModifiers))
            {
                return false;
            }
            DynamicPatternModifiers modifiers = (DynamicPatternModifiers) obj;
            return (((((modifiers.NotifyHost == this.NotifyHost) && (modifiers.ResultsCapture == this.ResultsCapture)) && (modifiers.TestInstruction == this.TestInstruction)) && ((modifiers.TimingSetIndex == this.TimingSetIndex) && (modifiers.Trigger == this.Trigger))) && (modifiers.Cpp == this.Cpp));
        }

        public override int GetHashCode()
        {
            // XOR lets fields cancel: true hashes to 1, so NotifyHost and ResultsCapture both true
            // give the same contribution, 1^1 = 0, as both false. Equal values still always hash
            // alike, because the same six fields decide Equals.
            return (((((this.NotifyHost.GetHashCode() ^ this.ResultsCapture.GetHashCode()) ^ this.TestInstruction.GetHashCode()) ^ this.TimingSetIndex.GetHashCode()) ^ this.Trigger.GetHashCode()) ^ this.Cpp.GetHashCode());
        }

        public static bool operator ==(DynamicPatternModifiers obj1, DynamicPatternModifiers obj2)
        {
            return obj1.Equals(obj2);
        }

        public static bool operator !=(DynamicPatternModifiers obj1, DynamicPatternModifiers obj2)
        {
            return !(obj1 == obj2);
        }

        public Syrario.eDigital.TriggerLines Trigger
        {
            get
            {
                return this._triggerLines;
            }
        }

        public Syrario.eDigital.TestInstruction TestInstruction
        {
            get
            {
                return this._testInstruction;
            }
        }

        public int TimingSetIndex
        {
            get
            {
                return this._timingSetIndex;
            }
        }

        public bool ResultsCapture
        {
            get
            {
                return this._resultsCapture;
            }
        }

        public bool NotifyHost
        {
            get
            {
                return this._notifyHost;
            }
        }

        public int Cpp
        {
            get
            {
                return this._cpp;
            }
        }
    }

    /// <summary>
    /// Pairs a pattern index with the Result the instrument recorded for it, as returned by
    /// FetchPatternResult; equality uses both fields.
    /// </summary>
    public struct DynamicPatternResult
    {
        private Syrario.eDigital.Result _result;
        private int _patternIndex;

        internal DynamicPatternResult(SIG_COM_OBJ.DynamicPatternResult result)
        {
            this._patternIndex = result.PatternIndex;
            this._result = (Syrario.eDigital.Result) result.Result;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is DynamicPatternResult))
            {
                return false;
            }
            DynamicPatternResult result = (DynamicPatternResult) obj;
            return ((result.PatternIndex == this.PatternIndex) && (result.Result == this.Result));
        }

        public static bool operator ==(DynamicPatternResult obj1, DynamicPatternResult obj2)
        {
            return obj1.Equals(obj2);
        }

        public static bool operator !=(DynamicPatternResult obj1, DynamicPatternResult obj2)
        {
            return !(obj1 == obj2);
        }

        public override int GetHashCode()
        {
            return (this.PatternIndex.GetHashCode() ^ this.Result.GetHashCode());
        }

        public Syrario.eDigital.Result Result
        {
            get
            {
                return this._result;
            }
        }

        public int PatternIndex
        {
            get
            {
                return this._patternIndex;
            }
        }
    }

    /// <summary>
    /// Keeps no device state of its own, only the parent. Every call reaches the device through
    /// _parent._instrument.Dynamic, so any DynamicPatternSet over the same parent sees and changes
    /// the same device state.
    /// </summary>
    internal class DynamicPatternSet : IDynamic, IDynamicPattern, IDynamicPatternControl, IDynamicPatternModifiers, IDynamicReadback, IDynamicExecution
    {
        private Syrario.eDigital.eDigital _parent;

        internal DynamicPatternSet(Syrario.eDigital.eDigital node)
        {
            this._parent = node;
            // The delegate is assigned with =, not combined with +=, so any handler set there
            // before is replaced by this instance's relay.
            this._parent._instrument.Dynamic.NotifyHostEventDelegate = new SIG_COM_OBJ.NotifyHostEventHandler(this.MyNotifyHostEventHandler);
        }

        /// <summary>
        /// Maps the failing channels of one result back to indexes that callers can use, in the
        /// order the plug-in returns them. Each channel's instrument index goes through
        /// Pinmap.Channel, and the parent pinmap is then searched for an entry holding it. A found
        /// entry index is reported; otherwise the index from Pinmap.Channel is reported as it is.
        /// An empty channel list gives an empty array, and two failing channels in one entry add
        /// that entry index twice.
        /// </summary>
        public int[] FetchFailingPins(int resultIndex)
        {
            SIG_COM_OBJ.Channel[] channelList = this._parent._instrument.Dynamic.FetchFailingChannels(resultIndex);
            List<int> failingPins = new List<int>();
            foreach (SIG_COM_OBJ.Channel channel in channelList)
            {
                int channelPinmapIndex = Pinmap.Channel(channel.IndexOnInstrument);
                // The check below treats a return of -1 as no matching entry.
                int pinmapIndex = this._parent._pinmap.Find(0, channelPinmapIndex, false);
                if (pinmapIndex != -1)
                {
                    failingPins.Add(pinmapIndex);
                }
                else
                {
                    failingPins.Add(channelPinmapIndex);
                }
            }
            return failingPins.ToArray();
        }

        public DynamicPatternResult FetchPatternResult(int resultIndex)
        {
            SIG_COM_OBJ.DynamicPatternResult result = this._parent._instrument.Dynamic.FetchPatternResult(resultIndex);
            return new DynamicPatternResult(result);
        }

        public Syrario.eDigital.PinResult FetchPinResult(int resultIndex, int pinmapIndex)
        {
            // Only the first channel of the pinmap entry is queried, so for an entry with several
            // channels the result covers that channel alone.
            SIG_COM_OBJ.Channel[] channelList = this._parent._pinmap.FetchEntry(pinmapIndex, true);
            return this._parent._instrument.Dynamic.FetchChannelResult(resultIndex, channelList[0]);
        }

        public int FetchCapturedData(int resultIndex, int pinmapIndex)
        {
            SIG_COM_OBJ.Channel[] channelList = this._parent._pinmap.FetchEntry(pinmapIndex, true);
            // As in FetchPinResult, only channelList[0] is read, and the captured value comes back
            // as an int.
            return this._parent._instrument.Dynamic.FetchChannelCapturedData(resultIndex, channelList[0]);
        }

        public DynamicPatternSetResult FetchResult()
        {
            SIG_COM_OBJ.DynamicPatternSetResult result = this._parent._instrument.Dynamic.FetchResult();
            return new DynamicPatternSetResult(result);
        }

        public void BeginLoad(bool initialize)
        {
            this._parent._instrument.Dynamic.BeginLoad(initialize);
        }

        /// <summary>
        /// The plug-in holds the timeout as seconds. The getter maps any negative value to MaxValue
        /// and exactly 0.0 to Zero, so -1.0 reads as MaxValue and 2.5 reads as a 2.5 s span.
        /// </summary>
        public Ivi.Driver.PrecisionTimeSpan Timeout
        {
            get
            {
                double totalSeconds = this._parent._instrument.Dynamic.Timeout;
                Ivi.Driver.PrecisionTimeSpan maxValue;
                if (totalSeconds < 0.0)
                {
                    maxValue = PrecisionTimeSpan.MaxValue;
                }
                else if (totalSeconds == 0.0)
                {
                    maxValue = PrecisionTimeSpan.Zero;
                }
                else
                {
                    maxValue = Ivi.Driver.PrecisionTimeSpan.FromSeconds(totalSeconds);
                }
                return maxValue;
            }
            set
            {
                // Reverses the getter's mapping: MaxValue is written as -1.0 and Zero as 0.0, so
                // either survives a round trip. Any other span is sent as its TotalSeconds. A
                // negative span is sent as a negative number and therefore reads back as MaxValue.
                double totalSeconds;
                if (value == PrecisionTimeSpan.MaxValue)
                {
                    totalSeconds = -1.0;
                }
                else if (value == PrecisionTimeSpan.Zero)
                {
                    totalSeconds = 0.0;
                }
                else
                {
                    totalSeconds = value.TotalSeconds;
                }
                this._parent._instrument.Dynamic.Timeout = totalSeconds;
            }
        }

        public bool ExpandLoops
        {
            get
            {
                return this._parent._instrument.Dynamic.ExpandLoops;
            }
            set
            {
                this._parent._instrument.Dynamic.ExpandLoops = value;
            }
        }

        public void EndLoad()
        {
            this._parent._instrument.Dynamic.EndLoad();
        }

        public Syrario.eDigital.DynamicTimeoutBehavior TimeoutBehavior
        {
            get
            {
                return this._parent._instrument.Dynamic.TimeoutBehavior;
            }
            set
            {
                this._parent._instrument.Dynamic.TimeoutBehavior = value;
            }
        }

        /// <summary>
        /// Pattern, Readback, Execution, Control and Modifiers each return this object under
        /// another interface, so the views share all state and chaining across them stays on one
        /// object.
        /// </summary>
        public IDynamicPattern Pattern
        {
            get
            {
                return this;
            }
        }

        public IDynamicReadback Readback
        {
            get
            {
                return this;
            }
        }

        public IDynamicExecution Execution
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Run gives the summary in one call. Initiate, WaitForCompletion and FetchResult forward
        /// separately, and FetchResult builds the same DynamicPatternSetResult from whatever the
        /// device reports at that moment.
        /// </summary>
        public DynamicPatternSetResult Run()
        {
            SIG_COM_OBJ.DynamicPatternSetResult result = this._parent._instrument.Dynamic.Run();
            return new DynamicPatternSetResult(result);
        }

        public void Initiate()
        {
            this._parent._instrument.Dynamic.Initiate();
        }

        public void WaitForCompletion()
        {
            this._parent._instrument.Dynamic.WaitForCompletion();
        }

        public void Stop()
        {
            this._parent._instrument.Dynamic.Stop();
        }

        public bool IsRunning()
        {
            return this._parent._instrument.Dynamic.IsRunning();
        }

        /// <summary>
        /// Ends with TestInstruction.None; the End(test) overload passes a chosen instruction
        /// instead.
        /// </summary>
        public void End()
        {
            this._parent._instrument.Dynamic.End(SIG_COM_OBJ.TestInstruction.None);
        }

        public IDynamicPatternControl Control
        {
            get
            {
                return this;
            }
        }

        public IDynamicPatternModifiers Modifiers
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Turns the params pinmap indexes into a single channel list through the parent pinmap and
        /// sets the same opcode on all of them in one device call. The cast to the plug-in
        /// PinOpcode relies on matching numeric values.
        /// </summary>
        public IDynamicPattern SetPinOpcode(Syrario.eDigital.PinOpcode opcode, params int[] pinmapIndex)
        {
            SIG_COM_OBJ.Channel[] channelList = this._parent._pinmap.IndexListToChannelList(pinmapIndex);
            this._parent._instrument.Dynamic.SetChannelOpcode((SIG_COM_OBJ.PinOpcode) opcode, channelList);
            return this;
        }

        /// <summary>
        /// The three SetGroupOpcode overloads differ only in how the value arrives: as a byte
        /// array, a uint or a ulong. Each hands the device's SetChannelOpcode method to the
        /// parent's SetGroupOpcodeHelper as the call to make.
        /// </summary>
        public IDynamicPattern SetGroupOpcode(GroupOpcode opcode, int pinmapIndex, params byte[] value)
        {
            this._parent.SetGroupOpcodeHelper(this._parent._instrument.Dynamic.SetChannelOpcode, opcode, pinmapIndex, value);
            return this;
        }

        public IDynamicPattern SetGroupOpcode(GroupOpcode opcode, int pinmapIndex, uint value)
        {
            this._parent.SetGroupOpcodeHelper(this._parent._instrument.Dynamic.SetChannelOpcode, opcode, pinmapIndex, value);
            return this;
        }

        public IDynamicPattern SetGroupOpcode(GroupOpcode opcode, int pinmapIndex, ulong value)
        {
            this._parent.SetGroupOpcodeHelper(this._parent._instrument.Dynamic.SetChannelOpcode, opcode, pinmapIndex, value);
            return this;
        }

        public void End(Syrario.eDigital.TestInstruction test)
        {
            this._parent._instrument.Dynamic.End((SIG_COM_OBJ.TestInstruction) test);
        }

        /// <summary>
        /// A counted repeat sends the count and condition with opcode CountedRepeat. Repeat(count)
        /// fills in ControlCondition.False, so Repeat(4) equals Repeat(4, ControlCondition.False).
        /// </summary>
        public IDynamicPattern Repeat(int count, ControlCondition condition)
        {
            this._parent._instrument.Dynamic.SetPatternControl(SIG_COM_OBJ.ControlOpcode.CountedRepeat, count, (SIG_COM_OBJ.ControlCondition) condition);
            return this;
        }

        public IDynamicPattern Repeat(int count)
        {
            return this.Repeat(count, Syrario.eDigital.ControlCondition.False);
        }

        /// <summary>
        /// An uncounted repeat sends 0 as the count. The parameterless Repeat() uses
        /// ControlCondition.True, the opposite default to Repeat(count).
        /// </summary>
        public IDynamicPattern Repeat(Syrario.eDigital.ControlCondition condition)
        {
            this._parent._instrument.Dynamic.SetPatternControl(SIG_COM_OBJ.ControlOpcode.Repeat, 0, (SIG_COM_OBJ.ControlCondition) condition);
            return this;
        }

        public IDynamicPattern Repeat()
        {
            return this.Repeat(Syrario.eDigital.ControlCondition.True);
        }

        /// <summary>
        /// Loop(count) sends BeginCountedLoop with condition False, and Loop() sends BeginLoop with
        /// count 0. FetchPatternControl reads them back, and ToString shows them as "LOOP n" and
        /// "LOOP".
        /// </summary>
        public IDynamicPattern Loop(int count)
        {
            this._parent._instrument.Dynamic.SetPatternControl(SIG_COM_OBJ.ControlOpcode.BeginCountedLoop, count, SIG_COM_OBJ.ControlCondition.False);
            return this;
        }

        public IDynamicPattern Loop()
        {
            this._parent._instrument.Dynamic.SetPatternControl(SIG_COM_OBJ.ControlOpcode.BeginLoop, 0, SIG_COM_OBJ.ControlCondition.False);
            return this;
        }

        /// <summary>
        /// Halt and EndLoop differ in their default condition: Halt() uses True while EndLoop()
        /// uses False.
        /// </summary>
        public IDynamicPattern Halt()
        {
            return this.Halt(Syrario.eDigital.ControlCondition.True);
        }

        public IDynamicPattern Halt(Syrario.eDigital.ControlCondition condition)
        {
            this._parent._instrument.Dynamic.SetPatternControl(SIG_COM_OBJ.ControlOpcode.Halt, 0, (SIG_COM_OBJ.ControlCondition) condition);
            return this;
        }

        public IDynamicPattern EndLoop()
        {
            return this.EndLoop(Syrario.eDigital.ControlCondition.False);
        }

        public IDynamicPattern EndLoop(Syrario.eDigital.ControlCondition condition)
        {
            this._parent._instrument.Dynamic.SetPatternControl(SIG_COM_OBJ.ControlOpcode.EndLoop, 0, (SIG_COM_OBJ.ControlCondition) condition);
            return this;
        }

        /// <summary>
        /// SetTimingSet, SetResultsCapture, GenerateTrigger, NotifyHost and SetCpp forward their
        /// argument unchanged. Their settings come back as the fields of DynamicPatternModifiers
        /// through FetchPatternModifiers.
        /// </summary>
        public IDynamicPattern SetTimingSet(int index)
        {
            this._parent._instrument.Dynamic.SetTimingSet(index);
            return this;
        }

        public IDynamicPattern SetResultsCapture(bool capture)
        {
            this._parent._instrument.Dynamic.SetResultsCapture(capture);
            return this;
        }

        public IDynamicPattern GenerateTrigger(Syrario.eDigital.TriggerLines trigger)
        {
            this._parent._instrument.Dynamic.GenerateTrigger(trigger);
            return this;
        }

        public IDynamicPattern NotifyHost()
        {
            this._parent._instrument.Dynamic.NotifyHost();
            return this;
        }

        public IDynamicPattern SetCpp(int cpp)
        {
            this._parent._instrument.Dynamic.SetCpp(cpp);
            return this;
        }

        /// <summary>
        /// Reads the opcode of one pin in a loaded pattern. As with the result fetches, only the
        /// first channel of the pinmap entry is read, and the cast back relies on matching enum
        /// values.
        /// </summary>
        public Syrario.eDigital.PinOpcode FetchPinOpcode(int patternIndex, int pinmapIndex)
        {
            SIG_COM_OBJ.Channel[] channelList = this._parent._pinmap.FetchEntry(pinmapIndex, true);
            return (Syrario.eDigital.PinOpcode) this._parent._instrument.Dynamic.FetchChannelOpcode(patternIndex, channelList[0]);
        }

        /// <summary>
        /// FetchPatternControl and FetchPatternModifiers return copies made in the struct
        /// constructors. A change to the device after the fetch does not show in a value already
        /// returned.
        /// </summary>
        public DynamicPatternControl FetchPatternControl(int patternIndex)
        {
            SIG_COM_OBJ.DynamicPatternControl control = this._parent._instrument.Dynamic.FetchPatternControl(patternIndex);
            return new DynamicPatternControl(control);
        }

        public DynamicPatternModifiers FetchPatternModifiers(int patternIndex)
        {
            SIG_COM_OBJ.DynamicPatternModifiers modifiers = this._parent._instrument.Dynamic.FetchPatternModifiers(patternIndex);
            return new DynamicPatternModifiers(modifiers);
        }

        public bool PatternControllerSoftwareFlag
        {
            get
            {
                return this._parent._instrument.Dynamic.PatternControllerSoftwareFlag;
            }
        }

        public void SetPatternControllerSoftwareFlag()
        {
            this._parent._instrument.Dynamic.SetPatternControllerSoftwareFlag();
        }

        public int PassFailPipeline
        {
            get
            {
                return this._parent._instrument.Dynamic.PassFailPipeline;
            }
            set
            {
                this._parent._instrument.Dynamic.PassFailPipeline = value;
            }
        }

        public int MaxPatterns
        {
            get
            {
                return this._parent._instrument.Dynamic.MaxPatterns;
            }
        }

        public int MaxResults
        {
            get
            {
                return this._parent._instrument.Dynamic.MaxResults;
            }
        }

        /// <summary>
        /// Private backing event for the explicit IDynamic.NotifyHost, which callers can reach only
        /// through an IDynamic reference.
        /// </summary>
        private event EventHandler<eDigitalNotifyHostEventArgs> _notifyHost;

        event EventHandler<eDigitalNotifyHostEventArgs> IDynamic.NotifyHost
        {
            add
            {
                this._notifyHost += value;
            }
            remove
            {
                this._notifyHost -= value;
            }
        }

        /// <summary>
        /// Copies the event into a local first, so that a handler removed on another thread between
        /// the null test and the call cannot lead to a call on null. The event is raised with the
        /// parent eDigital as sender. The plug-in's args are not passed on; the new args carry only
        /// the parent.
        /// </summary>
        private void MyNotifyHostEventHandler(object sender, SIG_COM_OBJ.NotifyHostEventArgs args)
        {
            EventHandler<eDigitalNotifyHostEventArgs> notifyHost = this._notifyHost;
            if (notifyHost != null)
            {
                eDigitalNotifyHostEventArgs e = new eDigitalNotifyHostEventArgs(this._parent);
                notifyHost(this._parent, e);
            }
        }
    }

    /// <summary>
    /// Summary of a whole run as returned by Run and FetchResult. All six values are copied when
    /// the struct is built, so a fetched summary does not change afterwards.
    /// </summary>
    public struct DynamicPatternSetResult
    {
        private Syrario.eDigital.Result _result;
        private int _resultCount;
        private int _firstFailure;
        private int _lastPatternIndex;
        private long _totalPatternsExecuted;
        private Syrario.eDigital.StopConditions _stopConditions;

        internal DynamicPatternSetResult(SIG_COM_OBJ.DynamicPatternSetResult result)
        {
            this._result = (Syrario.eDigital.Result) result.Result;
            this._resultCount = result.ResultCount;
            this._firstFailure = result.FirstFailure;
            this._lastPatternIndex = result.LastPatternIndex;
            this._totalPatternsExecuted = result.TotalPatternsExecuted;
            this._stopConditions = result.StopConditions;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is DynamicPatternSetResult))
            {
                return false;
            }
            DynamicPatternSetResult result = (DynamicPatternSetResult) obj;
            // All six fields must match, so two runs that differ only in TotalPatternsExecuted
            // compare unequal.
            return ((((result.Result == this.Result) && (result.ResultCount == this.ResultCount)) && ((result.FirstFailure == this.FirstFailure) && (result.LastPatternIndex == this.LastPatternIndex))) && ((result.TotalPatternsExecuted == this.TotalPatternsExecuted) && (result.StopConditions == this.StopConditions)));
        }

        public override int GetHashCode()
        {
            return (((((this.Result.GetHashCode() ^ this.ResultCount.GetHashCode()) ^ this.FirstFailure.GetHashCode()) ^ this.LastPatternIndex.GetHashCode()) ^ this.TotalPatternsExecuted.GetHashCode()) ^ this.StopConditions.GetHashCode());
        }

        public static bool operator ==(DynamicPatternSetResult obj1, DynamicPatternSetResult obj2)
        {
            return obj1.Equals(obj2);
        }

        public static bool operator !=(DynamicPatternSetResult obj1, DynamicPatternSetResult obj2)
        {
            return !(obj1 == obj2);
        }

        public Syrario.eDigital.Result Result
        {
            get
            {
                return this._result;
            }
        }

        public int ResultCount
        {
            get
            {
                return this._resultCount;
            }
        }

        public int FirstFailure
        {
            get
            {
                return this._firstFailure;
            }
        }

        public Syrario.eDigital.StopConditions StopConditions
        {
            get
            {
                return this._stopConditions;
            }
        }

        public long TotalPatternsExecuted
        {
            get
            {
                return this._totalPatternsExecuted;
            }
        }

        public int LastPatternIndex
        {
            get
            {
                return this._lastPatternIndex;
            }
        }
    }
}
