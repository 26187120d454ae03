/*
 * Drives the instrument's static pattern: opcodes are set on pins, the pattern is run, and results
 * are read back per pin. Setters pass pinmap indices through IndexListToChannelList, which expands
 * groups into all their channels. Single-pin reads use FetchEntry with noGroups true, so a group
 * index throws. Group opcodes with a data value go through the parent's SetGroupOpcodeHelper,
 * which is handed the static engine's SetChannelOpcode. Failing channels are mapped back to pinmap
 * indices with Pinmap.Find.
 */
using System;
using System.Collections.Generic;
using Ivi.Driver;
using Hw = Syrario.Instruments.eDigital.PlugIn;

namespace Syrario.eDigital
{
	/// <summary>
	/// Returns itself for both Pattern and Readback. All work passes through to the instrument's
	/// static engine.
	/// </summary>
	internal class StaticPattern : IStatic, IStaticPattern, IStaticReadback
	{
		private eDigital _parent;

		internal StaticPattern(eDigital node)
		{
			_parent = node;
		}

		#region IStatic

		IStaticPattern IStatic.Pattern
		{
			get
			{
				return this;
			}
		}

		IStaticReadback IStatic.Readback
		{
			get
			{
				return this;
			}
		}
		#endregion

		#region IStaticPattern

		public PinOpcode FetchPinOpcode(int pinmapIndex)
		{
			Hw.Channel[] channelList = _parent._pinmap.FetchEntry(pinmapIndex, true);
			// The enum cast goes by numeric value, so the hardware and driver PinOpcode enums must
			// keep matching values.
			return (PinOpcode)_parent._instrument.Static.FetchChannelOpcode(channelList[0]);
		}

		public PrecisionTimeSpan Delay
		{
			get
			{
				// The instrument holds the delay as seconds in a double; for example, a 2 ms span
				// is stored as 0.002.
				return PrecisionTimeSpan.FromSeconds(_parent._instrument.Static.Delay);
			}
			set
			{
				_parent._instrument.Static.Delay = value.TotalSeconds;
			}
		}

		/// <summary>
		/// Returns this so that several opcode settings can be chained.
		/// </summary>
		public IStaticPattern SetPinOpcode(PinOpcode opcode, params int[] pinmapIndex)
		{
			Hw.Channel[] hwChannelList = _parent._pinmap.IndexListToChannelList(pinmapIndex);

			_parent._instrument.Static.SetChannelOpcode((Hw.PinOpcode)opcode, hwChannelList);

			return this;
		}

		public IStaticPattern SetGroupOpcode(GroupOpcode opcode, int pinmapIndex, params byte[] value)
		{
			_parent.SetGroupOpcodeHelper(_parent._instrument.Static.SetChannelOpcode, opcode, pinmapIndex, value);
			return this;
		}

		public IStaticPattern SetGroupOpcode(GroupOpcode opcode, int pinmapIndex, uint value)
		{
			_parent.SetGroupOpcodeHelper(_parent._instrument.Static.SetChannelOpcode, opcode, pinmapIndex, value);
			return this;
		}

		public IStaticPattern SetGroupOpcode(GroupOpcode opcode, int pinmapIndex, ulong value)
		{
			_parent.SetGroupOpcodeHelper(_parent._instrument.Static.SetChannelOpcode, opcode, pinmapIndex, value);
			return this;
		}

		public Result Run()
		{
			_parent._instrument.Static.Run();
			// Result is read only after Run returns; FetchResult reads the same property without
			// running again.
			return _parent._instrument.Static.Result;
		}

		public Result FetchResult()
		{
			return _parent._instrument.Static.Result;
		}

		public PinResult FetchPinResult(int pinmapIndex)
		{
			Hw.Channel[] channelList = _parent._pinmap.FetchEntry(pinmapIndex, true);
			return _parent._instrument.Static.FetchChannelResult(channelList[0]);
		}

		public int FetchCapturedData(int pinmapIndex)
		{
			Hw.Channel[] channelList = _parent._pinmap.FetchEntry(pinmapIndex, true);
			return _parent._instrument.Static.FetchChannelCapturedData(channelList[0]);
		}

		/// <summary>
		/// Each failing channel is reported under the first user pin that maps to it alone. If no
		/// such pin exists, its predefined channel index is used instead.
		/// </summary>
		public int[] FetchFailingPins()
		{
			Hw.Channel[] failingChannels = _parent._instrument.Static.FetchFailingChannels();

			List<Int32> pinList = new List<int>();
			foreach (Hw.Channel failingChannel in failingChannels)
			{
				// For example, instrument channel 3 gives 0x8000 + 1200 + 3 = 33971.
				Int32 channelIndex = Pinmap.Channel(failingChannel.IndexOnInstrument);
				// With includeGroups false, groups never match, so a channel that appears only
				// inside a group falls through to the predefined index.
				Int32 pinmapIndex = _parent._pinmap.Find(0, channelIndex, false);
				if (pinmapIndex != -1)
				{
					pinList.Add(pinmapIndex);
				}
				else
				{
					pinList.Add(channelIndex);
				}
			}

			return pinList.ToArray();
		}
		#endregion
	}
}
