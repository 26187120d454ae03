/*
 * Represents a fixed pinmap slot, built when the map is initialized, that points straight at one
 * hardware channel or one module rather than at other entries.
 */
using System;
using Ivi.Driver;
using Hw = Syrario.Instruments.eDigital.PlugIn;

namespace Syrario.eDigital
{
	internal class PinmapEntryPredefined : PinmapEntry
	{
		private Hw.Channel _channel;
		private Hw.Module _module;

		/// <summary>
		/// These one-element arrays are filled by Set and returned as the same instances on every
		/// GetChannels and Get call.
		/// </summary>
		private Hw.Channel[] _values = new Hw.Channel[1];
		private Int32[] _indices = new Int32[1];

		public PinmapEntryPredefined(PinmapImpl pinmap, Int32 index)
			: base(pinmap, index)
		{
		}

		public void Set(String name, Hw.Channel channel)
		{
			this.Name = name;
			_indices[0] = this.Index;
			_channel = channel;
			_values[0] = channel;
		}

		/// <summary>
		/// Only the channel overload records the entry's own index in _indices.
		/// </summary>
		public void Set(String name, Hw.Module module)
		{
			this.Name = name;
			_module = module;
		}

		public override Hw.Channel[] GetChannels()
		{
			if (_module != null)
				throw new ArgumentException(String.Format("Pinmap entry at index {0} does not reference a channel", this.Index), "PinmapIndex");

			return _values;
		}

		public override Hw.Module GetModule()
		{
			if (_channel != null)
				throw new ArgumentException(String.Format("Pinmap entry at index {0} does not reference a module", this.Index), "PinmapIndex");

			return _module;
		}

		public override Int32[] Get()
		{
			return _indices;
		}

		/// <summary>
		/// The channel is checked first; with neither a channel nor a module set, the slot reports
		/// Undefined.
		/// </summary>
		public override PinmapEntryType Type
		{
			get
			{
				if (_channel != null)
					return PinmapEntryType.Pin;
				if (_module != null)
					return PinmapEntryType.Module;

				return PinmapEntryType.Undefined;
			}
		}
	}
}
