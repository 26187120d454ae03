// Stand-in for the eDigital instrument plug-in library (Syrario.Instruments.eDigital.PlugIn), which
// can't be had: a plain simulated device with modules of 16 channels, settings that read back what
// was written, and static and dynamic runs computed from the levels on pins looped back in pairs.
// Own code, written from the driver's calls. It compiles into Syrario.eDigital (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Syrario.eDigital;

namespace Syrario.Instruments.eDigital.PlugIn
{
    /// <summary>
    /// Creates the instrument. The plug-in folder is kept; the device is built in this assembly.
    /// </summary>
    public static class Factory
    {
        public static string PlugInFolder { get; set; }

        public static Instrument Create(string family, string model, string option, string resource, int moduleCount, bool reset, bool simulate, int maxPatternDepth, int maxResultsDepth)
        {
            Instrument instrument = new Instrument(family, string.IsNullOrEmpty(model) ? family : model, option, moduleCount, simulate, maxPatternDepth, maxResultsDepth);
            if (reset)
            {
                instrument.Reset();
            }
            return instrument;
        }
    }

    public struct SelfTestResult
    {
        public SelfTestResult(int code, string message)
        {
            Code = code;
            Message = message;
        }

        public int Code { get; private set; }
        public string Message { get; private set; }
    }

    public class PlugInInformation
    {
        internal PlugInInformation(string family)
        {
            Family = family;
        }

        public string Family { get; private set; }
        public string PlugInVersion { get { return "1.0.0"; } }
        public string InterfaceVersion { get { return "1.0"; } }

        public string[] GetSupportedModels()
        {
            return new string[] { Family };
        }
    }

    public class Module
    {
        internal Module(int position, string type, string option, Channel[] channels)
        {
            Chassis = 1;
            Slot = position + 2;
            Socket = -1;
            Index = position + 1;
            Type = type;
            Option = option;
            FirmwareVersion = "1.0";
            SerialNumber = string.Format(CultureInfo.InvariantCulture, "SIM{0:D4}", position + 1);
            Channels = channels;
            GlobalChannel = new Channel(this, -1, -1, channels);
        }

        public int Chassis { get; private set; }
        public int Slot { get; private set; }
        public int Socket { get; private set; }
        public int Index { get; private set; }
        public string Type { get; private set; }
        public string FirmwareVersion { get; private set; }
        public string Option { get; private set; }
        public string SerialNumber { get; private set; }
        public Channel[] Channels { get; private set; }
        public Channel GlobalChannel { get; private set; }
    }

    /// <summary>
    /// One channel, or a global channel that stands for its members: a setting written to it goes
    /// to every member, a read gives the first member's.
    /// </summary>
    public class Channel
    {
        internal readonly Channel[] Members;
        internal Module _module;
        internal RelayState _digitalConnect;
        internal RelayState _hybridConnect;
        internal ChannelMode _channelMode;
        internal Format _format;
        internal bool _freerun;
        internal int _edgeSet;

        internal Channel(Module module, int indexOnModule, int indexOnInstrument, Channel[] members)
        {
            _module = module;
            IndexOnModule = indexOnModule;
            IndexOnInstrument = indexOnInstrument;
            Members = members ?? new Channel[] { this };
        }

        public int IndexOnModule { get; private set; }
        public int IndexOnInstrument { get; private set; }
        public Module Module { get { return _module; } }
        public bool IsStaticOnly { get { return false; } }
        public RelayState DigitalConnect { get { return Members[0]._digitalConnect; } }
        public RelayState HybridConnect { get { return Members[0]._hybridConnect; } }
        public ChannelMode ChannelMode { get { return Members[0]._channelMode; } }
        public Format Format { get { return Members[0]._format; } }
        public bool Freerun { get { return Members[0]._freerun; } }
        public int EdgeSet { get { return Members[0]._edgeSet; } }

        internal void ResetSettings()
        {
            _digitalConnect = RelayState.Open;
            _hybridConnect = RelayState.Open;
            _channelMode = ChannelMode.Static;
            _format = Format.NonReturn;
            _freerun = false;
            _edgeSet = 0;
        }

        /// <summary>
        /// The plain channels behind the given ones, global channels fanned out, each once.
        /// </summary>
        internal static List<Channel> Expand(Channel[] channels)
        {
            List<Channel> list = new List<Channel>();
            foreach (Channel channel in channels)
            {
                foreach (Channel member in channel.Members)
                {
                    if (!list.Contains(member))
                    {
                        list.Add(member);
                    }
                }
            }
            return list;
        }
    }

    public class Alarm
    {
        public bool OverCurrentReportOnly { get; set; }
    }

    public class Instrument
    {
        public const int ChannelsPerModule = 16;

        string _resetStateFile;
        string _disableStateFile;
        bool _systemEnable = true;
        readonly DebugSignalSource[] _debugSignals = new DebugSignalSource[4];
        readonly Dictionary<TriggerLines, string> _triggerSources = new Dictionary<TriggerLines, string>();
        readonly Dictionary<TriggerLines, string> _triggerSinks = new Dictionary<TriggerLines, string>();

        internal Instrument(string family, string model, string option, int moduleCount, bool simulate, int maxPatternDepth, int maxResultsDepth)
        {
            Model = model;
            IsSimulated = simulate;
            PlugInInformation = new PlugInInformation(family);
            Modules = new Module[moduleCount];
            Channels = new Channel[moduleCount * ChannelsPerModule];
            for (int m = 0; m < moduleCount; m++)
            {
                Channel[] onModule = new Channel[ChannelsPerModule];
                Modules[m] = new Module(m, family, option, onModule);
                for (int c = 0; c < ChannelsPerModule; c++)
                {
                    onModule[c] = new Channel(Modules[m], c, m * ChannelsPerModule + c, null);
                    Channels[m * ChannelsPerModule + c] = onModule[c];
                }
            }
            GlobalModule = new Module(-1, family, option, Channels);
            GlobalChannel = GlobalModule.GlobalChannel;
            Static = new StaticPattern(this);
            Dynamic = new DynamicPattern(this, maxPatternDepth, maxResultsDepth);
            Timing = new Timing();
            Alignment = new Alignment();
            Alarm = new Alarm();
        }

        public Channel[] Channels { get; private set; }
        public Module[] Modules { get; private set; }
        public Module GlobalModule { get; private set; }
        public Channel GlobalChannel { get; private set; }
        public string Model { get; private set; }
        public PlugInInformation PlugInInformation { get; private set; }
        public bool IsSimulated { get; private set; }
        public StaticPattern Static { get; private set; }
        public DynamicPattern Dynamic { get; private set; }
        public Timing Timing { get; private set; }
        public Alignment Alignment { get; private set; }
        public Alarm Alarm { get; private set; }

        /// <summary>
        /// Clearing it puts the instrument in its disable state, from the file given for it.
        /// </summary>
        public bool SystemEnable
        {
            get { return _systemEnable; }
            set
            {
                _systemEnable = value;
                if (!value && !string.IsNullOrEmpty(_disableStateFile))
                {
                    Deserialize(_disableStateFile);
                }
            }
        }

        /// <summary>
        /// The simulated device holds no connection or handle to release.
        /// </summary>
        public void Close()
        {
        }

        public SelfTestResult SelfTest()
        {
            return new SelfTestResult(0, "passed");
        }

        /// <summary>
        /// Puts every channel and pin back to its default, then applies the reset-state file.
        /// </summary>
        public void Reset()
        {
            foreach (Channel channel in Channels)
            {
                channel.ResetSettings();
            }
            Static.Reset();
            if (!string.IsNullOrEmpty(_resetStateFile))
            {
                Deserialize(_resetStateFile);
            }
        }

        public void ResetWithDefaults()
        {
            Reset();
        }

        /// <summary>
        /// Settings take effect when written, so there is nothing left to apply or read back.
        /// </summary>
        public void Apply()
        {
        }

        public void Sync()
        {
        }

        /// <summary>
        /// One line per channel: index and its six settings.
        /// </summary>
        public void Serialize(string filename)
        {
            using (StreamWriter writer = new StreamWriter(filename))
            {
                foreach (Channel c in Channels)
                {
                    writer.WriteLine("{0},{1},{2},{3},{4},{5},{6}", c.IndexOnInstrument, c.DigitalConnect, c.HybridConnect, c.ChannelMode, c.Format, c.Freerun, c.EdgeSet);
                }
            }
        }

        public void Deserialize(string filename)
        {
            foreach (string line in File.ReadAllLines(filename))
            {
                string[] parts = line.Split(',');
                if (parts.Length != 7)
                {
                    continue;
                }
                Channel c = Channels[int.Parse(parts[0], CultureInfo.InvariantCulture)];
                c._digitalConnect = (RelayState)Enum.Parse(typeof(RelayState), parts[1]);
                c._hybridConnect = (RelayState)Enum.Parse(typeof(RelayState), parts[2]);
                c._channelMode = (ChannelMode)Enum.Parse(typeof(ChannelMode), parts[3]);
                c._format = (Format)Enum.Parse(typeof(Format), parts[4]);
                c._freerun = bool.Parse(parts[5]);
                c._edgeSet = int.Parse(parts[6], CultureInfo.InvariantCulture);
            }
        }

        public void LoadResetState(string filename)
        {
            _resetStateFile = filename;
        }

        public void LoadDisableState(string filename)
        {
            _disableStateFile = filename;
        }

        public int DebugSignalCount { get { return _debugSignals.Length; } }

        public double DebugSignalPulseWidth { get; set; }

        public DebugSignalSource GetDebugSignalSource(int index)
        {
            return _debugSignals[index];
        }

        public void SetDebugSignalSource(int index, DebugSignalSource source)
        {
            _debugSignals[index] = source;
        }

        public string GetTriggerSource(TriggerLines line)
        {
            string source;
            return _triggerSources.TryGetValue(line, out source) ? source : string.Empty;
        }

        public void SetTriggerSource(TriggerLines line, string source)
        {
            _triggerSources[line] = source;
        }

        public string GetTriggerSink(TriggerLines line)
        {
            string sink;
            return _triggerSinks.TryGetValue(line, out sink) ? sink : string.Empty;
        }

        public void SetTriggerSink(TriggerLines line, string sink)
        {
            _triggerSinks[line] = sink;
        }

        /// <summary>
        /// Nothing here listens to the trigger lines, so the trigger goes nowhere.
        /// </summary>
        public void GenerateSoftwareTrigger()
        {
        }

        public void SetDigitalConnect(RelayState state, params Channel[] channels)
        {
            foreach (Channel c in Channel.Expand(channels)) c._digitalConnect = state;
        }

        public void SetHybridConnect(RelayState state, params Channel[] channels)
        {
            foreach (Channel c in Channel.Expand(channels)) c._hybridConnect = state;
        }

        public void SetChannelMode(ChannelMode mode, params Channel[] channels)
        {
            foreach (Channel c in Channel.Expand(channels)) c._channelMode = mode;
        }

        public void SetFormat(Format format, params Channel[] channels)
        {
            foreach (Channel c in Channel.Expand(channels)) c._format = format;
        }

        public void SetFreerun(bool freerun, params Channel[] channels)
        {
            foreach (Channel c in Channel.Expand(channels)) c._freerun = freerun;
        }

        public void SetEdgeSet(int edgeSet, params Channel[] channels)
        {
            foreach (Channel c in Channel.Expand(channels)) c._edgeSet = edgeSet;
        }
    }
}
