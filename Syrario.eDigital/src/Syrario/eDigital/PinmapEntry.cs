/*
 * Defines the common shape of a pinmap slot: its owning map, its index and a name that starts
 * empty, plus abstract ways to resolve it to channels, a module, stored indices or a type.
 */
using System;
using Ivi.Driver;
using Hw = Syrario.Instruments.eDigital.PlugIn;

namespace Syrario.eDigital
{
	internal abstract class PinmapEntry
	{
		protected PinmapImpl _pinmap;

		public PinmapEntry(PinmapImpl pinmap, Int32 index)
		{
			_pinmap = pinmap;
			this.Name = String.Empty;
			this.Index = index;
		}

		public String Name { get; set; }

		public Int32 Index { get; set; }

		public abstract Hw.Channel[] GetChannels();

		public abstract Hw.Module GetModule();

		public abstract Int32[] Get();

		public abstract PinmapEntryType Type { get; }
	}
}
