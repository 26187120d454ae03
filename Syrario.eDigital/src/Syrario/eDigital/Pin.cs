/*
 * Exposes per-pin channel settings by turning pinmap indices into hardware channels through the
 * parent's pinmap and handing the work to the parent's instrument. Every getter resolves one index
 * with FetchEntry in no-groups mode and reads the property from the single channel it yields. An
 * undefined index, or one that covers several channels, throws before anything is read. Every
 * setter takes any number of indices and lets groups through. It flattens them with
 * IndexListToChannelList into one array in argument order and makes a single instrument call for
 * the whole set.
 */
using System;
using Ivi.Driver;
using Hw = Syrario.Instruments.eDigital.PlugIn;

namespace Syrario.eDigital
{
	internal class Pin : IPin
	{
		/// <summary>
		/// Owner whose _pinmap resolves indices and whose _instrument applies settings; both are
		/// read on every call, not kept here.
		/// </summary>
		private eDigital _parent;

		internal Pin(eDigital node)
		{
			_parent = node;
		}

		#region IPin

		public RelayState GetDigitalConnect(Int32 pinmapIndex)
		{
			Hw.Channel[] channelList = _parent._pinmap.FetchEntry(pinmapIndex, true);

			return channelList[0].DigitalConnect;
		}

		public RelayState GetHybridConnect(Int32 pinmapIndex)
		{
			Hw.Channel[] channelList = _parent._pinmap.FetchEntry(pinmapIndex, true);

			return channelList[0].HybridConnect;
		}

		/// <summary>
		/// Example: if entry 7 groups two channels, passing 7 and Pinmap.Channel(2) sends a
		/// three-channel array to the instrument in one call.
		/// </summary>
		public void SetDigitalConnect(RelayState relayState, params Int32[] pinmapIndex)
		{
			Hw.Channel[] channelList = _parent._pinmap.IndexListToChannelList(pinmapIndex);

			_parent._instrument.SetDigitalConnect(relayState, channelList);
		}

		public void SetHybridConnect(RelayState relayState, params Int32[] pinmapIndex)
		{
			Hw.Channel[] channelList = _parent._pinmap.IndexListToChannelList(pinmapIndex);

			_parent._instrument.SetHybridConnect(relayState, channelList);
		}

		public void SetChannelMode(ChannelMode channelMode, params Int32[] pinmapIndex)
		{
			Hw.Channel[] channelList = _parent._pinmap.IndexListToChannelList(pinmapIndex);

			_parent._instrument.SetChannelMode(channelMode, channelList);
		}

		public ChannelMode GetChannelMode(Int32 pinmapIndex)
		{
			Hw.Channel[] channelList = _parent._pinmap.FetchEntry(pinmapIndex, true);

			return channelList[0].ChannelMode;
		}

		public void SetFormat(Format format, params Int32[] pinmapIndex)
		{
			Hw.Channel[] channelList = _parent._pinmap.IndexListToChannelList(pinmapIndex);

			_parent._instrument.SetFormat(format, channelList);
		}

		public Format GetFormat(Int32 pinmapIndex)
		{
			Hw.Channel[] channelList = _parent._pinmap.FetchEntry(pinmapIndex, true);

			return channelList[0].Format;
		}

		public void SetFreerun(Boolean freerun, params Int32[] pinmapIndex)
		{
			Hw.Channel[] channelList = _parent._pinmap.IndexListToChannelList(pinmapIndex);

			_parent._instrument.SetFreerun(freerun, channelList);
		}

		public Boolean GetFreerun(Int32 pinmapIndex)
		{
			Hw.Channel[] channelList = _parent._pinmap.FetchEntry(pinmapIndex, true);

			return channelList[0].Freerun;
		}

		public Int32 GetEdgeSet(Int32 pinmapIndex)
		{
			Hw.Channel[] channelList = _parent._pinmap.FetchEntry(pinmapIndex, true);

			return channelList[0].EdgeSet;
		}


		public void SetEdgeSet(Int32 edgeSet, params Int32[] pinmapIndex)
		{
			Hw.Channel[] channelList = _parent._pinmap.IndexListToChannelList(pinmapIndex);

			_parent._instrument.SetEdgeSet(edgeSet, channelList);
		}
		#endregion
	}
}
