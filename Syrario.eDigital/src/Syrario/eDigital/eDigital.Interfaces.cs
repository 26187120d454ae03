namespace Syrario.eDigital
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using ZennoVex.Nimbus;
	using Ivi.Driver;
	using Syrario.Instruments.eDigital;

	#region Interfaces

	/// <summary>
	/// Specifies whether alarms are driven by individual channels or entire modules.
	/// </summary>
	public enum AlarmSource
	{
		/// <summary>
		/// One or more channels on a module are driving the alarm.
		/// </summary>
		Channel = 0,

		/// <summary>
		/// A module is driving the alarm.
		/// </summary>
		Module = 1
	}

	/// <summary>
	/// Specifies the type of alarm being described.
	/// </summary>
	public enum AlarmType
	{
		/// <summary>
		/// The driver has lost its ground reference.
		/// </summary>
		ExternalGroundReference = 0,

		/// <summary>
		/// A channel or module is drawing high current from its main power supply.
		/// </summary>
		OverCurrent = 1,

		/// <summary>
		/// A channel or module main power supply is strong driven in the wrong direction.
		/// </summary>
		OverVoltage = 2,

		/// <summary>
		/// A channel or module has experienced a temperature condition outside its specified operating range.
		/// </summary>
		OverTemperature = 3
	}

	/// <summary>
	/// Specifies the timing alignment status of the channel.
	/// </summary>
	public enum AlignmentStatus
	{
		/// <summary>
		/// The channel timing options have been changed and the channel has not been aligned since the change.
		/// </summary>
		UnAligned = 0,

		/// <summary>
		/// A timing alignment process is running.
		/// </summary>
		Running = 1,

		/// <summary>
		/// The channel timing options have not been changed since the last alignment process.
		/// </summary>
		Aligned = 2
	}

	/// <summary>
	/// Gets/sets the common operating mode of the signal channel.
	/// </summary>
	public enum ChannelMode
	{
		/// <summary>
		/// Signal channel is configured for low data rate static testing.
		/// Signals are applied on the microsecond and millisecond timescales.
		/// In this mode, imprecise SMU-like functionality is achieved and the
		/// device pin voltage levels can be controlled and monitored.
		/// </summary>
		Static = 0,

		/// <summary>
		/// Signal channel is configured for high data rate dynamic testing.
		/// Signals are applied on the nanosecond timescale and derive precision
		/// timing from the Digital Driver Input (DDI). In this mode common digital
		/// functional tests are possible as well as AC parametric tests and AC/DC
		/// at-speed scan-tests using vectors ported from third-party tools.
		/// The device pin voltage levels
		/// are not directly controlled by programming signal channel output levels, but
		/// rather by establishing the reference voltage of the attached PPMU modules.
		/// </summary>
		Dynamic = 1
	}

	/// <summary>
	/// Gets/sets the clock reference edge.
	/// </summary>
	public enum ClockEdgeSelect
	{
		/// <summary>
		/// Transition from low to high.
		/// </summary>
		Rising = 0,

		/// <summary>
		/// Transition from high to low.
		/// </summary>
		Falling = 1
	}

	/// <summary>
	/// Gets/sets the clock reference for timing operations.
	/// </summary>
	public enum ClockReference
	{
		/// <summary>
		/// Signal channel clock is generated within the driver.
		/// </summary>
		Internal = 0,

		/// <summary>
		/// Signal channel clock is generated using a clock provided by an RF source.
		/// </summary>
		External = 1
	}

	/// <summary>
	/// Specifies the condition associated with a control statement.
	/// </summary>
	public enum ControlCondition
	{
		/// <summary>
		/// Condition shall be true when the Boolean value is <b>true</b>. 
		/// </summary>
		True = 1,

		/// <summary>
		/// Condition shall be true when the Boolean value is <b>false</b>. 
		/// </summary>
		False = 0,

		/// <summary>
		/// Condition shall be true when the test result is <b>Pass</b>. 
		/// </summary>
		Pass = 3,

		/// <summary>
		/// Condition shall be true when the test result is <b>Fail</b>. 
		/// </summary>
		Fail = 2,

		/// <summary>
		/// Condition shall be true when both trigger lines 0 and 1 are high simultaneously. 
		/// </summary>
		Trigger0 = 7,

		/// <summary>
		/// Condition shall be true when the selected trigger line is high during a control statement. 
		/// </summary>
		Trigger = 5,

		/// <summary>
		/// Condition shall be true when both trigger lines 0 and 1 are low simultaneously. 
		/// </summary>
		Trigger1 = 9,

		/// <summary>
		/// Condition shall be true when the selected trigger line is low during a control statement. 
		/// </summary>
		NoTrigger = 4,

		/// <summary>
		/// Condition shall be true when one but not both trigger lines 0 and 1 are high simultaneously. 
		/// </summary>
		NoTrigger0 = 6,

		/// <summary>
		/// Condition shall be true when both trigger lines 0 and 1 are high simultaneously. 
		/// </summary>
		NoTrigger1 = 8,

		/// <summary>
		/// Condition shall be true when the global software flag is set. 
		/// </summary>
		SoftwareFlagSet = 11,

		/// <summary>
		/// Condition shall be true when the global software flag is cleared. 
		/// </summary>
		SoftwareFlagCleared = 10
	}

	/// <summary>
	/// Specifies the opcode field for a control statement.
	/// </summary>
	public enum ControlOpcode
	{
		/// <summary>
		/// Nop
		/// </summary>
		Nop = 0,

		/// <summary>
		/// BeginCountedLoop
		/// </summary>
		BeginCountedLoop = 1,

		/// <summary>
		/// BeginLoop
		/// </summary>
		BeginLoop = 2,

		/// <summary>
		/// CountedRepeat
		/// </summary>
		CountedRepeat = 3,

		/// <summary>
		/// Repeat
		/// </summary>
		Repeat = 4,

		/// <summary>
		/// EndLoop
		/// </summary>
		EndLoop = 5,

		/// <summary>
		/// Halt
		/// </summary>
		Halt = 6
	}

	/// <summary>
	/// Specified the debug signal configuration.
	/// </summary>
	public enum DebugSignalSource
	{
		/// <summary>
		/// Debug signal disabled.
		/// </summary>
		None = 0,

		/// <summary>
		/// Debug test clock.
		/// </summary>
		TestClock = 1,

		/// <summary>
		/// Debug master clock.
		/// </summary>
		MasterClock = 2,

		/// <summary>
		/// Debug test envelope signal.
		/// </summary>
		TestEnvelope = 3
	}

	/// <summary>
	/// Specifies that driving edges that shall be removed only when
	/// the channel experiences a fatal timeout error.
	/// </summary>
	public enum DynamicTimeoutBehavior
	{
		/// <summary>
		/// When a timeout occurs drive edges shall be removed shortly after the pattern completes.
		/// Setting this configuration shall guarantee that whenever a pattern execution timeout error
		/// occurs the channel driving edges are restored to their inactive (tristate) condition,
		/// regardless of the format or pin opcode.
		/// </summary>
		Tristate = 0,

		/// <summary>
		/// When a timeout occurs drive edges shall keep whatever value was applied last, limited
		/// by the maximum toggle rate.
		/// </summary>
		Keep = 1
	}

	/// <summary>
	/// Specifies the driving format.
	/// </summary>
	public enum Format
	{
		/// <summary>
		/// No edges. The ddi2 thru pin and the ddi2 tristate pin are at the inactive level. To drive
		/// a high, low, or toggle, the format must be changed to return to one, return to zero, non-return,
		/// or return to off.
		/// </summary>
		NonReturn = 0,

		/// <summary>
		/// Two edges per cycle - both of which are resets to zero. A zero pin opcode results in one
		/// edge per cycle.
		/// </summary>
		ReturnToZero = 1,

		/// <summary>
		/// Two edges per cycle - both of which are resets to one. A one pin opcode results in one
		/// edge per cycle.
		/// </summary>
		ReturnToOne = 2,

		/// <summary>
		/// Two edges per cycle. Reset to one to drive a high. Return to zero to drive a zero. Return
		/// to the inactive level if driving keep. 
		/// </summary>
		ReturnToOff = 3
	}

	/// <summary>
	/// GroupOpcode
	/// </summary>
	public enum GroupOpcode
	{
		/// <summary>
		/// Set opcode on all pins in group to pin opcode IOX without
		/// changing the direction of the pins. 
		/// </summary>
		IG = 0,

		/// <summary>
		/// Set opcode on all pins in group to pin opcode IL. 
		/// </summary>
		OG = 1,

		/// <summary>
		/// Set opcode on all pins in group to pin opcode ML. 
		/// </summary>
		MG = 2
	}

	/// <summary>
	/// Alarm handling.
	/// </summary>
	public interface IAlarm
	{
		bool OverCurrentReportOnly { get; set; }

		event EventHandler<AlarmEventArgs> Handler;

		/// <summary>
		/// The alarm type and source are given by the AlarmType and AlarmSource enums, whose values
		/// start at 0.
		/// </summary>
		void Simulate(AlarmType type, AlarmSource source, int sourceIndex);
	}

	/// <summary>
	/// A single signal channel.
	/// </summary>
	public interface IChannel : IIviRepeatedCapabilityIdentification
	{
		/// <summary>
		/// Read-only, so a channel cannot be moved to another pinmap entry through this interface.
		/// </summary>
		int PinmapIndex { get; }
	}

	/// <summary>
	/// Dynamic (pattern based) testing.
	/// </summary>
	public interface IDynamic
	{
		int[] FetchFailingPins(int resultIndex);

		DynamicPatternResult FetchPatternResult(int resultIndex);

		PinResult FetchPinResult(int resultIndex, int pinmapIndex);

		DynamicPatternSetResult FetchResult();

		void BeginLoad(bool initialize);

		PrecisionTimeSpan Timeout { get; set; }

		bool ExpandLoops { get; set; }

		void EndLoad();

		/// <summary>
		/// Chooses what drive edges do when a timeout occurs: Tristate returns them to the inactive
		/// level, and Keep holds the last applied value.
		/// </summary>
		DynamicTimeoutBehavior TimeoutBehavior { get; set; }

		IDynamicPattern Pattern { get; }

		IDynamicReadback Readback { get; }

		/// <summary>
		/// Run returns the result of the whole pattern set. The Fetch methods above take a result
		/// index to read a single pattern or pin from it.
		/// </summary>
		DynamicPatternSetResult Run();

		IDynamicExecution Execution { get; }

		int FetchCapturedData(int resultIndex, int pinmapIndex);

		/// <summary>
		/// Read-only here. SetPatternControllerSoftwareFlag sets the flag, and this interface
		/// offers no member to clear it.
		/// </summary>
		bool PatternControllerSoftwareFlag { get; }

		void SetPatternControllerSoftwareFlag();

		int PassFailPipeline { get; set; }

		int MaxPatterns { get; }

		int MaxResults { get; }

		event EventHandler<eDigitalNotifyHostEventArgs> NotifyHost;
	}

	/// <summary>
	/// Dynamic pattern execution control.
	/// </summary>
	public interface IDynamicExecution
	{
		void Initiate();

		void WaitForCompletion();

		void Stop();

		bool IsRunning();
	}

	/// <summary>
	/// Dynamic pattern construction.
	/// </summary>
	public interface IDynamicPattern
	{
		void End();

		IDynamicPatternControl Control { get; }

		IDynamicPatternModifiers Modifiers { get; }

		IDynamicPattern SetPinOpcode(PinOpcode opcode, params int[] pinmapIndex);

		/// <summary>
		/// The ulong overload carries at most 64 bits of group value and the uint overload at most
		/// 32. The byte array overload takes a value of any length.
		/// </summary>
		IDynamicPattern SetGroupOpcode(GroupOpcode opcode, int pinmapIndex, ulong value);

		IDynamicPattern SetGroupOpcode(GroupOpcode opcode, int pinmapIndex, uint value);

		IDynamicPattern SetGroupOpcode(GroupOpcode opcode, int pinmapIndex, params byte[] value);

		/// <summary>
		/// Overload of End that carries a TestInstruction. TestInstruction.None is 0.
		/// </summary>
		void End(TestInstruction test);
	}

	/// <summary>
	/// Control statements of a dynamic pattern.
	/// </summary>
	public interface IDynamicPatternControl
	{
		/// <summary>
		/// Every control statement returns the IDynamicPattern, so a chain goes on after it, as in
		/// pattern.Control.Loop(4).SetPinOpcode(PinOpcode.IH, 2).
		/// </summary>
		IDynamicPattern Repeat(int count, ControlCondition condition);

		IDynamicPattern Repeat(int count);

		IDynamicPattern Repeat(ControlCondition condition);

		IDynamicPattern Repeat();

		IDynamicPattern Loop(int count);

		IDynamicPattern Loop();

		IDynamicPattern Halt();

		IDynamicPattern Halt(ControlCondition condition);

		IDynamicPattern EndLoop();

		IDynamicPattern EndLoop(ControlCondition condition);
	}

	/// <summary>
	/// Modifiers of a dynamic pattern.
	/// </summary>
	public interface IDynamicPatternModifiers
	{
		/// <summary>
		/// Modifiers also return the IDynamicPattern, so a modifier and the pin opcodes of the same
		/// step can be written as one chain.
		/// </summary>
		IDynamicPattern SetTimingSet(int index);

		IDynamicPattern SetResultsCapture(bool capture);

		/// <summary>
		/// TriggerLines is a flags enum in which Both (3) equals Line0 | Line1 (1 | 2), so either
		/// form selects both lines.
		/// </summary>
		IDynamicPattern GenerateTrigger(TriggerLines trigger);

		IDynamicPattern NotifyHost();

		IDynamicPattern SetCpp(int cpp);
	}

	/// <summary>
	/// Readback of loaded dynamic patterns.
	/// </summary>
	public interface IDynamicReadback
	{
		PinOpcode FetchPinOpcode(int patternIndex, int pinmapIndex);

		DynamicPatternControl FetchPatternControl(int patternIndex);

		DynamicPatternModifiers FetchPatternModifiers(int patternIndex);
	}

	/// <summary>
	/// Instrument information.
	/// </summary>
	public interface IInfo
	{
		int ChannelCount { get; }

		int ModuleCount { get; }

		ChannelInfo GetChannelInfo(int channelIndex);

		ModuleInfo GetModuleInfo(int moduleIndex);

		bool IsSimulated { get; }

		string Family { get; }

		string PlugInVersion { get; }

		string PlugInInterfaceVersion { get; }
	}

	/// <summary>
	/// Instrument wide settings.
	/// </summary>
	public interface IInstrument
	{
		bool SystemEnable { get; set; }
	}

	/// <summary>
	/// Per pin settings.
	/// </summary>
	public interface IPin
	{
		/// <summary>
		/// Each Set method here applies one value to all the pinmap indices passed, while the
		/// matching Get method reads a single index.
		/// </summary>
		void SetDigitalConnect(RelayState relayState, params int[] pinmapIndex);

		RelayState GetDigitalConnect(int pinmapIndex);

		void SetHybridConnect(RelayState relayState, params int[] pinmapIndex);

		RelayState GetHybridConnect(int pinmapIndex);

		void SetChannelMode(ChannelMode channelMode, params int[] pinmapIndex);

		ChannelMode GetChannelMode(int pinmapIndex);

		void SetFormat(Format format, params int[] pinmapIndex);

		Format GetFormat(int pinmapIndex);

		void SetFreerun(bool freerun, params int[] pinmapIndex);

		bool GetFreerun(int pinmapIndex);

		int GetEdgeSet(int pinmapIndex);

		void SetEdgeSet(int edgeSet, params int[] pinmapIndex);
	}

	/// <summary>
	/// Pin map management.
	/// </summary>
	public interface IPinmap
	{
		void Clear(int pinmapIndex);

		int[] Expand(params int[] pinmapIndices);

		int Find(int initialPinmapIndex, int pinmapIndex, bool includeGroups);

		int Find(string name);

		int GetChannelIndex(int pinmapIndex);

		int[] GetGroup(int pinmapIndex);

		string GetName(int pinmapIndex);

		int GetValue(int pinmapIndex);

		PinmapEntryType GetEntryType(int pinmapIndex);

		void Load(string filename);

		void Reset();

		void Set(int pinmapIndex, string name, params int[] pins);

		void Save(string filename);

		void SetByLocation(int pinmapIndex, string name, int slot, int socket, int channelOnModule);
	}

	/// <summary>
	/// Setup state management.
	/// </summary>
	public interface ISetup
	{
		void Apply();

		void Deserialize(string filename);

		void LoadDisableState(string filename);

		void LoadResetState(string filename);

		void Serialize(string filename);

		void Sync();
	}

	/// <summary>
	/// Static testing.
	/// </summary>
	public interface IStatic
	{
		PinResult FetchPinResult(int pinmapIndex);

		Result FetchResult();

		int[] FetchFailingPins();

		IStaticPattern Pattern { get; }

		PrecisionTimeSpan Delay { get; set; }

		IStaticReadback Readback { get; }

		int FetchCapturedData(int pinmapIndex);
	}

	/// <summary>
	/// Static pattern construction.
	/// </summary>
	public interface IStaticPattern
	{
		/// <summary>
		/// Same three group value widths as the dynamic pattern. The static builder returns
		/// IStaticPattern, so its chain ends with Run rather than End.
		/// </summary>
		IStaticPattern SetGroupOpcode(GroupOpcode opcode, int pinmapIndex, params byte[] value);

		IStaticPattern SetGroupOpcode(GroupOpcode opcode, int pinmapIndex, uint value);

		IStaticPattern SetGroupOpcode(GroupOpcode opcode, int pinmapIndex, ulong value);

		IStaticPattern SetPinOpcode(PinOpcode opcode, params int[] pinmapIndex);

		/// <summary>
		/// Static Run returns a plain Result, while dynamic Run returns a DynamicPatternSetResult.
		/// </summary>
		Result Run();
	}

	/// <summary>
	/// Readback of the static pattern.
	/// </summary>
	public interface IStaticReadback
	{
		PinOpcode FetchPinOpcode(int pinmapIndex);
	}

	/// <summary>
	/// Timing configuration.
	/// </summary>
	public interface ITiming
	{
		int CreateEdgeSet();

		int GetDefaultEdgeSet();

		PrecisionTimeSpan Resolution { get; set; }

		ITimingSet GetTimingSet(int timingSetIndex);

		ITimingAlignment Alignment { get; }

		int MaxTimingSets { get; }

		ClockReference ClockReference { get; set; }

		ClockEdgeSelect ExternalClockEdge { get; set; }

		/// <summary>
		/// Takes the same two values as the ClockReference and ExternalClockEdge properties, so
		/// both can be set in one call.
		/// </summary>
		void ConfigureClockReference(ClockReference reference, ClockEdgeSelect edge);
	}

	/// <summary>
	/// Timing alignment.
	/// </summary>
	public interface ITimingAlignment
	{
		void Execute();

		AlignmentStatus Status { get; }

		void WriteFile(string fileName);

		void ReadFile(string fileName);
	}

	/// <summary>
	/// A timing set.
	/// </summary>
	public interface ITimingSet
	{
		void SetDriveTiming(int edgeSet, PrecisionTimeSpan assertEdge, PrecisionTimeSpan returnEdge);

		void SetDetectStrobe(int edgeSet, PrecisionTimeSpan strobe);

		EdgeSet GetEdgeSet(int edgeSet);

		PrecisionTimeSpan ClockPeriod { get; set; }

		void SetTiming(int edgeSet, EdgeSet timingValues);
	}

	/// <summary>
	/// Trigger routing.
	/// </summary>
	public interface ITrigger
	{
		void SetSource(TriggerLines line, string source);

		void SendSoftwareTrigger();

		string GetSource(TriggerLines line);

		void SetSink(TriggerLines line, string sink);

		string GetSink(TriggerLines line);
	}

	/// <summary>
	/// Root interface of the driver.
	/// </summary>
	public interface IeDigital : IIviDriver
	{
		IPinmap Pinmap { get; }

		IStatic Static { get; }

		ISetup Setup { get; }

		IInfo Info { get; }

		IChannelCollection Channels { get; }

		IPin Pin { get; }

		IAlarm Alarm { get; }

		IInstrument Instrument { get; }

		IDynamic Dynamic { get; }

		ITiming Timing { get; }

		IeDigitalDebugSignalCollection DebugSignals { get; }

		ITrigger Trigger { get; }
	}

	/// <summary>
	/// A debug signal.
	/// </summary>
	public interface IeDigitalDebugSignal : IIviRepeatedCapabilityIdentification
	{
		DebugSignalSource Source { get; set; }
	}

	/// <summary>
	/// The channels, by name.
	/// </summary>
	public interface IChannelCollection : IIviRepeatedCapabilityCollection<IChannel>, IEnumerable<IChannel>, IEnumerable
	{
	}

	/// <summary>
	/// The debug signals.
	/// </summary>
	public interface IeDigitalDebugSignalCollection : IIviRepeatedCapabilityCollection<IeDigitalDebugSignal>, IEnumerable<IeDigitalDebugSignal>, IEnumerable
	{
		/// <summary>
		/// The pulse width sits on the collection, not on each signal, so one value covers every
		/// debug signal, and each signal has only its own Source.
		/// </summary>
		PrecisionTimeSpan PulseWidth { get; set; }
	}

	/// <summary>
	/// IOX is 0, so an unset PinOpcode reads as IOX. Values run from 0 to 10 without gaps.
	/// </summary>
	public enum PinOpcode
	{
		/// <summary>
		/// IOX
		/// </summary>
		IOX = 0,

		/// <summary>
		/// IL
		/// </summary>
		IL = 1,

		/// <summary>
		/// IH
		/// </summary>
		IH = 2,

		/// <summary>
		/// OL
		/// </summary>
		OL = 3,

		/// <summary>
		/// OH
		/// </summary>
		OH = 4,

		/// <summary>
		/// ML
		/// </summary>
		ML = 5,

		/// <summary>
		/// MH
		/// </summary>
		MH = 6,

		/// <summary>
		/// ILOH
		/// </summary>
		ILOH = 7,

		/// <summary>
		/// IHOL
		/// </summary>
		IHOL = 8,

		/// <summary>
		/// Keep
		/// </summary>
		Keep = 9,

		/// <summary>
		/// Toggle
		/// </summary>
		Toggle = 10
	}

	/// <summary>
	/// With no explicit values the members number in order: Pass is 0, Fail is 1 and None is 2, so
	/// default(PinResult) and an uninitialised field read as Pass, not None.
	/// </summary>
	public enum PinResult
	{
		Pass,
		Fail,
		None
	}

	/// <summary>
	/// Values are explicit and not consecutive: Group is -2, Undefined is -1, Pin is 0 and Module
	/// is 1. Code that stores or compares these as integers must use these numbers, and
	/// default(PinmapEntryType) is Pin, not Undefined.
	/// </summary>
	public enum PinmapEntryType
	{
		Pin = 0,
		Group = -2,
		Undefined = -1,
		Module = 1
	}

	/// <summary>
	/// Specifies the relay state of the channel or pin. Relays states are
	/// physically configured to connect to the peripherals of the pin.
	/// </summary>
	public enum RelayState
	{
		/// <summary>
		/// Open the pin's relays to isolate the pin's external connection.
		/// </summary>
		Open = 0,

		/// <summary>
		/// Close the pin's relays to connect the pin's external connection.
		/// </summary>
		Closed = 1
	}

	/// <summary>
	/// Numbered like PinResult: Pass is 0, Fail is 1, None is 2, so default(Result) is Pass.
	/// </summary>
	public enum Result
	{
		Pass,
		Fail,
		None
	}

	/// <summary>
	/// Specifies the stop conditions of a pattern execution.
	/// </summary>
	[Flags]
	public enum StopConditions
	{
		/// <summary>
		/// A halt flag was encountered while running the pattern.
		/// </summary>
		Halt = 1,

		/// <summary>
		/// The pattern execution failed to complete before the fatal timeout occurred.
		/// The timeout threshold period has expired. Timing edges have been removed shortly thereafter.
		/// </summary>
		MaxTimeExceeded = 2,

		/// <summary>
		/// The pattern execution failed to complete before the user-specified software maximum
		/// time (timeout.) period has expired. The timing edges have not been removed.
		/// </summary>
		SoftwareMaxTimeExceeded = 4,

		/// <summary>
		/// No stop condition occurred. The pattern completed execution normally.
		/// </summary>
		None = 0
	}

	/// <summary>
	/// Specifies the test instruction.
	/// </summary>
	public enum TestInstruction
	{
		/// <summary>
		/// None
		/// </summary>
		None = 0,

		/// <summary>
		/// Perform the specified PassFail instruction.
		/// </summary>
		PassFail = 1,

		/// <summary>
		/// Perform the specified Conditional instruction.
		/// </summary>
		Conditional = 2
	}

	/// <summary>
	/// Obsolete.
	/// </summary>
	[Flags]
	public enum TriggerLines
	{
		/// <summary>
		/// TriggerLines.None
		/// </summary>
		None = 0,

		/// <summary>
		/// TriggerLines.Line0
		/// </summary>
		Line0 = 1,

		/// <summary>
		/// TriggerLines.Line1
		/// </summary>
		Line1 = 2,

		/// <summary>
		/// TriggerLines.Both
		/// </summary>
		Both = 3
	}

	#endregion

	#region IVI Specific Private Implementation Classes

	[InstrumentModels("eDigital")]
	internal static class Models
	{
		/// <summary>
		/// Kept equal to the string passed to InstrumentModels on this class.
		/// </summary>
		internal const string eDigital = "eDigital";
		internal const string Any = "";
	}
	#endregion
}
