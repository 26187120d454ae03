/*
 * Represents a user-defined slot holding a list of other pinmap indices, which may name predefined
 * channels or further user entries. The channel list is resolved recursively on first request and
 * cached until the next Set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ivi.Driver;
using Hw = Syrario.Instruments.eDigital.PlugIn;

namespace Syrario.eDigital
{
	internal class PinmapEntryUserDefined : PinmapEntry
	{
		private List<Hw.Channel> _value;
		private List<Int32> _indices = new List<Int32>();

		public PinmapEntryUserDefined(PinmapImpl pinmap, Int32 index)
			: base(pinmap, index)
		{
		}

		/// <summary>
		/// Set appends rather than replaces, so a redefinition must call Clear first; the channel
		/// cache is reset by Set, not here.
		/// </summary>
		public void Clear()
		{
			_indices.Clear();
		}

		public void Set(String name, params Int32[] indices)
		{
			this.Name = name;
			_indices.AddRange(indices);
			_value = null;
		}

		public override Hw.Channel[] GetChannels()
		{
			if (_value == null)
			{
				_value = new List<Hw.Channel>();
				ChannelsFromIndices(_value, _indices.ToArray());
			}

			return _value.ToArray();
		}

		public override Hw.Module GetModule()
		{
			throw new ArgumentException("User defined pinmap entries can not reference modules");
		}

		/// <summary>
		/// Predefined entries add their own channels, while user entries are walked through their
		/// stored indices, so nested groups flatten in order; an empty slot throws the bad-entry
		/// exception.
		/// </summary>
		private void ChannelsFromIndices(List<Hw.Channel> channels, params Int32[] indices)
		{
			foreach (Int32 index in indices)
			{
				PinmapEntry entry = _pinmap.GetEntry(false, false, index);
				if (entry == null)
					throw _pinmap.GenerateBadPinmapEntryException(index);

				if (entry is PinmapEntryPredefined)
				{
					PinmapEntryPredefined predefined = (entry as PinmapEntryPredefined);
					channels.AddRange(predefined.GetChannels());
				}
				else
				{
					PinmapEntryUserDefined userDefined = (entry as PinmapEntryUserDefined);
					ChannelsFromIndices(channels, userDefined._indices.ToArray());
				}
			}
		}

		public override Int32[] Get()
		{
			return _indices.ToArray();
		}

		/// <summary>
		/// A single stored index reports Pin even when it names a group, since only the count is
		/// checked.
		/// </summary>
		public override PinmapEntryType Type
		{
			get
			{
				if ((_indices == null) || (_indices.Count == 0))
					return PinmapEntryType.Undefined;

				if (_indices.Count > 1)
					return PinmapEntryType.Group;

				return PinmapEntryType.Pin;
			}
		}

		/// <summary>
		/// Writes the indices in the syntax Load reads: channel indices as their channel number in
		/// parentheses, anything else as a bare index, e.g. [3, Pinmap.Channel(2)] gives "3, (2)".
		/// </summary>
		public String ValueAsString
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				for (Int32 i = 0; i < _indices.Count; i++)
				{
					Int32 index = _indices[i];
					if (i > 0)
						sb.Append(", ");

					if (index >= Pinmap.FirstChannel)
						sb.AppendFormat("({0})", index - Pinmap.FirstChannel);
					else
						sb.Append(index);
				}

				return sb.ToString();
			}
		}
	}
}
