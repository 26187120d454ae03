/*
 * Keeps the instrument's pinmap in a fixed array of slots. Indices below Pinmap.AllModules hold
 * user entries; indices from there upward hold predefined entries for modules, module channels and
 * instrument channels. Initialize builds the predefined part from the instrument, and Reset
 * rebuilds everything, discarding user entries. Two dictionaries run beside the array: one maps
 * names to indices, unique across both parts, and one maps slot-socket-channel keys to predefined
 * channel indices. User entries come in singly through Set or SetByLocation or in bulk through
 * Load, which parses a text file line by line, and Save writes them back in the same syntax.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using Ivi.Driver;
using Hw = Syrario.Instruments.eDigital.PlugIn;

namespace Syrario.eDigital
{
    /// <summary>
    /// IVI-Specific class that allows the driver to read and update an instrument's pinmap
    /// </summary>
	internal class PinmapImpl : IPinmap
	{
		/// <summary>
		/// Accepts one line: index, name optionally quoted (words joined by single spaces), then
		/// exactly one of a bare reference index, (channel), (slot, channel), (slot, socket,
		/// channel) with a possibly negative socket, or a list of two or more items each a bare
		/// index or (channel).
		/// </summary>
		private static Regex _regEx
            = new Regex(@"(?s)^(?<Index>\d+)\s*,\s*\""?(?<Name>\s?\w+(\s\w+)*)\""?\s*,\s*((?<RefIndex>\d+)|\(\s*(?<InstrumentChannel>\d+)\s*\)|\(\s*(?<Slot>\d+)\s*,\s*(?<SlotChannel>\d+)\s*\)|\(\s*(?<SocketSlot>\d+)\s*,\s*(?<Socket>-?\d+)\s*,\s*(?<SocketChannel>\d+)\s*\)|(((?<GroupPin>\d+|\(\s*\d+\s*\))\s*,\s*)+(?<GroupPin>\d+|\(\s*\d+\s*\))))$");

		/// <summary>
		/// 65536 slots: user indices 0 to 32767, predefined ones from Pinmap.AllModules (32768)
		/// upward, e.g. Pinmap.Channel(0) is 33968.
		/// </summary>
		private static Int32 PinmapSize = 0x10000;
		private eDigital _parent;
		private PinmapEntry[] _pinmap;
		/// <summary>
		/// Holds every name, predefined and user, so a user entry can never take a predefined name.
		/// </summary>
		private Dictionary<String, Int32> _nameToIndexMap;
		/// <summary>
		/// Maps "slot,socket,channel" keys to predefined channel indices for lookups by physical
		/// position.
		/// </summary>
		private Dictionary<String, Int32> _positionKeyToIndexMap;

		internal PinmapImpl(eDigital node)
		{
			_parent = node;
			Initialize();
		}

		#region Internal

		/// <summary>
		/// Returns null when the group took no part in the match, which is how Load tells the line
		/// forms apart.
		/// </summary>
		private static String MatchCaptureHelper(Match m, String groupName)
		{
			String retObject = null;
			CaptureCollection captures = m.Groups[groupName].Captures;
			if (captures.Count > 0)
				retObject = captures[0].Value;

			return retObject;
		}

		/// <summary>
		/// Returns every capture of a repeated group in order, e.g. all GroupPin items of a list.
		/// </summary>
		private static String[] MatchCaptureListHelper(Match m, String groupName)
		{
			List<String> values = new List<String>();
			CaptureCollection captures = m.Groups[groupName].Captures;
			foreach (Capture capture in captures)
			{
				values.Add(capture.Value);
			}

			return values.ToArray();
		}

		/// <summary>
		/// Turns an ArgumentException from Set, including an out-of-range index, into a numbered
		/// line in msgBuilder so Load can go on with the next line; other exceptions still
		/// propagate.
		/// </summary>
		private Boolean TrySetFromFile(Int32 lineNum, StringBuilder msgBuilder, Int32 pinmapIndex, String name, params Int32[] pins)
		{
			try
			{
				Set(pinmapIndex, name, pins);
				return true;
			}
			catch (ArgumentException ex)
			{
				if (msgBuilder.Length > 0)
					msgBuilder.AppendLine();
				msgBuilder.AppendFormat("Line {0}: {1}", lineNum, ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Resolves each index with groups allowed and joins the channels in argument order;
		/// duplicates are kept and an empty list yields an empty array.
		/// </summary>
		internal Hw.Channel[] IndexListToChannelList(params Int32[] pinmapIndex)
		{
			List<Hw.Channel> retObject = new List<Hw.Channel>();
			foreach (Int32 index in pinmapIndex)
			{
				Hw.Channel[] entryChannels = _parent._pinmap.FetchEntry(index, false);
				retObject.AddRange(entryChannels);
			}

			return retObject.ToArray();
		}

		/// <summary>
		/// Example: slot 2, socket -1, channel 7 gives "2,-1,7".
		/// </summary>
		private String GetPositionKey(Int32 slot, Int32 socket, Int32 channel)
		{
			return String.Format("{0},{1},{2}", slot, socket, channel);
		}

        /// <summary>
        /// Initializes the pinmap object, reading entries from the instrument
        /// </summary>
		private void Initialize()
		{
			// A fresh array and fresh maps replace the old ones, so every user entry and its name
			// is dropped.
			_pinmap = new PinmapEntry[PinmapSize];
			_nameToIndexMap = new Dictionary<String, Int32>();
			_positionKeyToIndexMap = new Dictionary<String, Int32>();

			// create entries for module global and instrument global channels
			SetPredefinedEntry(Pinmap.AllModules, "ALL MODULES", _parent._instrument.GlobalModule);
			SetPredefinedEntry(Pinmap.AllChannels, "ALL CHANNELS", _parent._instrument.GlobalChannel);

			// create an entry for each module and indexed module channel
			Hw.Module[] modules = _parent._instrument.Modules;
			Int32 i;
			// Module i gets Pinmap.Module(i) and its global channel gets Pinmap.ModuleChannels(i);
			// e.g. module 1 is 32869 and its channel entry is 33769.
			for (i = 0; i < modules.Length; i++)
			{
				SetPredefinedEntry(Pinmap.Module(i), String.Format("MODULE {0}", i), modules[i]);
				SetPredefinedEntry(Pinmap.ModuleChannels(i), String.Format("MODULE CHAN {0}", i), modules[i].GlobalChannel);
			}

			// create an entry for each instrument channel
			Hw.Channel[] channels = _parent._instrument.Channels;
			for (i = 0; i < channels.Length; i++)
			{
				SetPredefinedEntry(Pinmap.Channel(i), String.Format("CH{0}", i), channels[i]);
				// Dictionary.Add throws if two channels report the same slot, socket and channel,
				// so positions must be unique.
				_positionKeyToIndexMap.Add(GetPositionKey(channels[i].Module.Slot, channels[i].Module.Socket, channels[i].IndexOnModule),
					Pinmap.Channel(i));
			}
		}

		private void SetPredefinedEntry(Int32 index, String name, Hw.Channel channel)
		{
			PinmapEntryPredefined entry = new PinmapEntryPredefined(this, index);
			entry.Set(name, channel);
			_pinmap[index] = entry;
			// Add throws on a repeated name, so predefined names must stay distinct.
			_nameToIndexMap.Add(name, index);
		}

		private void SetPredefinedEntry(Int32 index, String name, Hw.Module module)
		{
			PinmapEntryPredefined entry = new PinmapEntryPredefined(this, index);
			entry.Set(name, module);
			_pinmap[index] = entry;
			_nameToIndexMap.Add(name, index);
		}

		/// <summary>
		/// Redefining a slot reuses the existing user entry. A name held by the same slot passes the
		/// duplicate-name check, so an entry can keep its own name.
		/// </summary>
		private void SetUserDefinedEntry(Int32 index, String name, params Int32[] indices)
		{
			if (_nameToIndexMap.ContainsKey(name) && _nameToIndexMap[name] != index)
				throw new ArgumentException(String.Format("A pin with name '{0}' already exists.", name), "Name");

			PinmapEntryUserDefined apiEntry = null;
			if (_pinmap[index] is PinmapEntryUserDefined)
			{
				apiEntry = _pinmap[index] as PinmapEntryUserDefined;
				if (apiEntry != null)
				{
					// The old name is released before the second name check, so renaming an entry
					// frees its former name for other slots.
					if (_nameToIndexMap.ContainsKey(apiEntry.Name))
						_nameToIndexMap.Remove(apiEntry.Name);

					apiEntry.Clear();
				}
			}

			if (_nameToIndexMap.ContainsKey(name))
				throw new ArgumentException(String.Format("A pin with name '{0}' already exists.", name), "Name");

			if (apiEntry == null)
			{
				apiEntry = new PinmapEntryUserDefined(this, index);
				_pinmap[index] = apiEntry;
			}

			apiEntry.Set(name, indices);
			_nameToIndexMap.Add(name, index);
		}

		private void DeleteEntry(Int32 index)
		{
			// Releases the name so it can be reused; clearing an already empty slot only sets it
			// to null again.
			if (_pinmap[index] != null)
				_nameToIndexMap.Remove(_pinmap[index].Name);

			_pinmap[index] = null;
		}

		private void ValidatePinmapIndex(Boolean includePredefined, params Int32[] indices)
		{
			// User slots must be below 32768; with predefined indices allowed the limit is 65535,
			// so the last array slot is also refused.
			Int32 max = includePredefined ? PinmapSize - 1 : Pinmap.AllModules;

			foreach (Int32 index in indices)
			{
				if (index >= max)
					throw new ArgumentOutOfRangeException("PinmapIndex", index, String.Format("Pinmap index must be less than {0}", max));
			}
		}

		internal Boolean IsPredefined(Int32 index)
		{
			return index >= Pinmap.AllModules;
		}

		/// <summary>
		/// noGroups makes a many-channel entry an error, which the single-channel getters depend
		/// on.
		/// </summary>
		internal Hw.Channel[] FetchEntry(Int32 pinmapIndex, Boolean noGroups)
		{
			PinmapEntry entry = GetEntry(true, true, pinmapIndex);
			if (entry == null)
				throw GenerateBadPinmapEntryException(pinmapIndex);

			Hw.Channel[] channelList = entry.GetChannels();
			if (noGroups && (channelList.Length > 1))
				throw new ArgumentException(String.Format("Index '{0}' does not reference a single channel", pinmapIndex), "PinmapIndex");

			return channelList;
		}

		/// <summary>
		/// Predefined indices at or above Pinmap.FirstChannel yield an ArgumentOutOfRangeException
		/// naming the channel, e.g. 33973 reports channel 5; other predefined indices and all user
		/// indices get a plain not-defined ArgumentException.
		/// </summary>
		internal Exception GenerateBadPinmapEntryException(Int32 pinmapIndex)
		{
			Exception badEntryEx = new ArgumentException("Pinmap entry is invalid", "PinmapIndex");
			if (IsPredefined(pinmapIndex))
			{
				Int32 channelFromIndex = -1;
				if (pinmapIndex >= Pinmap.FirstChannel)
					channelFromIndex = pinmapIndex - Pinmap.FirstChannel;

				if (channelFromIndex < 0)
					badEntryEx = new ArgumentException(String.Format("Pinmap entry at index '{0} is not defined", pinmapIndex), "PinmapIndex");
				else
					badEntryEx = new ArgumentOutOfRangeException("Channel", channelFromIndex,
						String.Format("Pinmap entry at index '{0}' references a channel not present in the configuration", pinmapIndex));
			}
			else
			{
				badEntryEx = new ArgumentException(String.Format("Pinmap entry at index '{0} is not defined", pinmapIndex), "PinmapIndex");
			}

			return badEntryEx;
		}

		/// <summary>
		/// validate=false skips the range check; ChannelsFromIndices uses it for indices that Set
		/// already checked when it stored them.
		/// </summary>
		internal PinmapEntry GetEntry(Boolean validate, Boolean includePredefined, Int32 pinmapIndex)
		{
			if (validate)
				ValidatePinmapIndex(includePredefined, pinmapIndex);

			return _pinmap[pinmapIndex];
		}
		#endregion Internal

		#region IPinmap Members

		/// <summary>
		/// Only user slots can be cleared; predefined indices throw ArgumentOutOfRangeException.
		/// </summary>
		public void Clear(int pinmapIndex)
		{
			ValidatePinmapIndex(false, pinmapIndex);
			DeleteEntry(pinmapIndex);
		}

		/// <summary>
		/// The target must be a user slot, while pins may be any index in the predefined range as
		/// well; pins are stored as given and resolved only when channels are requested.
		/// </summary>
		public void Set(int pinmapIndex, string name, params int[] pins)
		{
			ValidatePinmapIndex(false, pinmapIndex);
			ValidatePinmapIndex(true, pins);

			SetUserDefinedEntry(pinmapIndex, name, pins);
		}

		public void Reset()
		{
			Initialize();
		}

		/// <summary>
		/// Load does not reset the map: slots named in the file are redefined and all others keep
		/// their entries.
		/// </summary>
		public void Load(string filename)
		{
			StreamReader sr = null;
			Int32 lineNum = 0;
			StringBuilder msgBuilder = new StringBuilder();
			Boolean goodEntryFound = false;

			try
			{
				sr = new StreamReader(filename);
				String line;
				while ((line = sr.ReadLine()) != null)
				{
					lineNum++;

					String nextEntryText = line.Trim();

					// process out the comments on this line (which can appear as !)
					Int32 exclamIdx = nextEntryText.IndexOf('!');
					if (exclamIdx != -1)
					{
						nextEntryText = nextEntryText.Substring(0, exclamIdx);
					}

					// don't bother looking at empty lines
					nextEntryText = nextEntryText.Trim();
					if (String.IsNullOrEmpty(nextEntryText))
						continue;

					Match m = _regEx.Match(nextEntryText);
					// Lines that do not parse are reported but do not stop the load.
					if (m.Success == false)
					{
						if (msgBuilder.Length > 0)
							msgBuilder.AppendLine();
						msgBuilder.AppendFormat("Error processing line {0}", lineNum);
						continue;
					}

					// For any pinmap entry:
					String indexString = MatchCaptureHelper(m, "Index");
					Int32 entryIndex = Int32.Parse(indexString);
					String entryName = MatchCaptureHelper(m, "Name");

					// See if this entry points at 'another pinmap entry'
					String refIndexString = MatchCaptureHelper(m, "RefIndex");
					// Example: "4, OUT, 9" makes entry 4 refer to pinmap index 9.
					if (refIndexString != null)
					{
						Int32 refIndex = Int32.Parse(refIndexString);
						if (TrySetFromFile(lineNum, msgBuilder, entryIndex, entryName, refIndex))
							goodEntryFound = true;
						continue;
					}

					// See if this entry points at a chnnel via instrum index
					String instrChannelString = MatchCaptureHelper(m, "InstrumentChannel");
					// Example: "5, CLK, (3)" maps to Pinmap.Channel(3), index 33971.
					if (instrChannelString != null)
					{
						Int32 instrChannel = Int32.Parse(instrChannelString);
						if (TrySetFromFile(lineNum, msgBuilder, entryIndex, entryName, Pinmap.Channel(instrChannel)))
							goodEntryFound = true;
						continue;
					}

					// See if this entry points at a chnnel via module, channel index
					String slotString = MatchCaptureHelper(m, "Slot");
					if (slotString != null)
					{
						Int32 slot = Int32.Parse(slotString);
						Int32 slotChan = Int32.Parse(MatchCaptureHelper(m, "SlotChannel"));

						// The two-number form has no socket, so it is looked up with socket -1;
						// only channels whose module reports socket -1 can match.
						String pinmapPositionKey = GetPositionKey(slot, -1, slotChan);
						if (_positionKeyToIndexMap.ContainsKey(pinmapPositionKey))
						{
							if (TrySetFromFile(lineNum, msgBuilder, entryIndex, entryName, _positionKeyToIndexMap[pinmapPositionKey]))
								goodEntryFound = true;
						}
						else
						{
							if (msgBuilder.Length > 0)
								msgBuilder.AppendLine();
							msgBuilder.AppendFormat("Line {0}: Instrument does not contain channel ({1}, {2})", lineNum, slot, slotChan);
						}
						continue;
					}
					// See if this entry points at a chnnel via module, socket, channel index
					String socketSlotString = MatchCaptureHelper(m, "SocketSlot");
					if (socketSlotString != null)
					{
						Int32 slot = Int32.Parse(socketSlotString);
						Int32 socket = Int32.Parse(MatchCaptureHelper(m, "Socket"));
						Int32 socketChan = Int32.Parse(MatchCaptureHelper(m, "SocketChannel"));

						String pinmapPositionKey = GetPositionKey(slot, socket, socketChan);
						if (_positionKeyToIndexMap.ContainsKey(pinmapPositionKey))
						{
							if (TrySetFromFile(lineNum, msgBuilder, entryIndex, entryName, _positionKeyToIndexMap[pinmapPositionKey]))
								goodEntryFound = true;
						}
						else
						{
							if (msgBuilder.Length > 0)
								msgBuilder.AppendLine();
							msgBuilder.AppendFormat("Line {0}: Instrument does not contain channel ({1}, {2}, {3})", lineNum, slot, socket, socketChan);
						}
						continue;
					}

					// See if this entry points at a list of pins or pin references
					String[] pins = MatchCaptureListHelper(m, "GroupPin");
					// Example: "7, BUS, 5, (4)" stores [5, 33972]: items in parentheses become
					// channel indices, bare ones stay pinmap indices.
					if (pins.Length > 0)
					{
						// This pin value could be a direct reference to an instrum index or
						// could be an additional pinmap entry index so we'll check first for
						// the '(' and ')'
						List<Int32> pinIndices = new List<int>();
						foreach (String pin in pins)
						{
							String pinToCheck = pin;
							Boolean pinIsInstrumIndex = false;
							if (pinToCheck.StartsWith("("))
							{
								// Drops the parentheses; the regex makes the closing one the last
								// character.
								pinToCheck = pinToCheck.Substring(1, pinToCheck.Length - 2).Trim();
								pinIsInstrumIndex = true;
							}

							Int32 pinIndex = Int32.Parse(pinToCheck);
							if (pinIsInstrumIndex)
								pinIndex = Pinmap.Channel(pinIndex);

							pinIndices.Add(pinIndex);
						}
						if (TrySetFromFile(lineNum, msgBuilder, entryIndex, entryName, pinIndices.ToArray()))
							goodEntryFound = true;
					}
				}
			}
			finally
			{
				if (sr != null)
					sr.Close();
			}

			// If there were any messages, throw them as an exception.  If any valid
			// entries were found then send a warning
			if (msgBuilder.Length > 0)
			{
                // Errors become a warning through the parent when at least one line was stored,
                // and a FileFormatException otherwise; with no errors, an empty file included,
                // Load simply returns.
                if (goodEntryFound)
                {
                    _parent.SendWarning(msgBuilder.ToString());
                }
				else
					throw new Ivi.Driver.FileFormatException(msgBuilder.ToString());
			}
		}

		public PinmapEntryType GetEntryType(int pinmapIndex)
		{
			PinmapEntry entry = GetEntry(true, true, pinmapIndex);
			if (entry == null)
				return PinmapEntryType.Undefined;

			return entry.Type;
		}

		/// <summary>
		/// A single stored index is returned as is, so a user entry pointing at another entry gives
		/// that entry's index, not a channel; undefined slots give -1.
		/// </summary>
		public int GetValue(int pinmapIndex)
		{
			PinmapEntry entry = GetEntry(true, true, pinmapIndex);

			if (entry != null)
			{
				Int32[] indices = entry.Get();
				if (indices.Length > 1)
					throw new ArgumentException("Pinmap Index does not reference a single pin", "PinmapIndex");

				return indices[0];
			}

			return -1;
		}

		public String GetName(int pinmapIndex)
		{
			PinmapEntry entry = GetEntry(true, true, pinmapIndex);
			if (entry != null)
				return entry.Name;
			else
				return String.Empty;
		}

		public int[] GetGroup(int pinmapIndex)
		{
			PinmapEntry entry = GetEntry(true, true, pinmapIndex);
			if (entry != null)
				return entry.Get();
			else
				return null;
		}

        /// <summary>
        /// Unlike GetValue, this resolves through nested entries down to the hardware channel and
        /// returns its instrument-wide index.
        /// </summary>
        public int GetChannelIndex(int pinmapIndex)
		{
			PinmapEntry entry = GetEntry(true, true, pinmapIndex);

            if (entry != null)
			{
                Hw.Channel[] channels = entry.GetChannels();
                if (channels.Length > 1)
                    throw new ArgumentException("Pinmap Index does not reference a single pin", "PinmapIndex");

                return channels[0].IndexOnInstrument;
			}

			return -1;
		}

		/// <summary>
		/// Exact, case-sensitive lookup over predefined and user names; -1 when absent.
		/// </summary>
		public int Find(string name)
		{
			if (_nameToIndexMap.ContainsKey(name))
				return _nameToIndexMap[name];

			return -1;
		}

		/// <summary>
		/// Scans user slots from initialPinmapIndex upward and returns the first whose stored
		/// indices contain pinmapIndex, or -1. Single-index entries always take part, groups only
		/// with includeGroups, and passing a found index plus one continues the search.
		/// </summary>
		public int Find(int initialPinmapIndex, int pinmapIndex, bool includeGroups)
		{
			Int32 index = -1;

			for (int i = initialPinmapIndex; i < Pinmap.AllModules; i++)
			{
				if (_pinmap[i] != null)
				{
					Boolean match = false;
					List<Int32> entryIndices = new List<Int32>(_pinmap[i].Get());
					if (entryIndices.Count > 1)
					{
						if (includeGroups && entryIndices.Contains(pinmapIndex))
							match = true;
					}
					else if (entryIndices[0] == pinmapIndex)
					{
						match = true;
					}

					if (match)
					{
						index = i;
						break;
					}
				}
			}

			return index;
		}


		/// <summary>
		/// Expands the specified pinmap entries into an array of single pin indices.
		/// </summary>
		/// <param name="pinmapIndices">
		///  Indices of the entries to expand.
		/// </param>
		/// <returns>
		///  Expanded array.
		/// </returns>
		public int[] Expand(params int[] pinmapIndices)
		{
			List<Int32> expandedList = new List<Int32>();
			Expand(pinmapIndices, expandedList);

			return expandedList.ToArray();
		}

		/// <summary>
		/// A Pin-type entry adds its one stored index without following it further, while groups
		/// recurse; module and empty entries throw. Example: if 7 holds [5, 33972] and 5 holds
		/// [33971], Expand(7) gives [33971, 33972].
		/// </summary>
		private void Expand(Int32[] indices, List<Int32> expandedList)
		{
			foreach (Int32 index in indices)
			{
				PinmapEntry entry = _pinmap[index];
				if (entry == null)
					throw GenerateBadPinmapEntryException(index);

				if (entry.Type == PinmapEntryType.Pin)
				{
					expandedList.Add(entry.Get()[0]);
				}
				else if (entry.Type == PinmapEntryType.Group)
				{
					Expand(entry.Get(), expandedList);
				}
				else
				{
					throw GenerateBadPinmapEntryException(index);
				}
			}
		}

		public void Save(string filename)
		{
			StreamWriter sw = null;
			try
			{
				sw = new StreamWriter(filename);
				// Only user slots with at least one stored index are written, each line using
				// ValueAsString so Load accepts it back.
				for (Int32 i = 0; i < Pinmap.AllModules; i++)
				{
					if (this.GetEntryType(i) != PinmapEntryType.Undefined)
					{
						PinmapEntryUserDefined entry = _pinmap[i] as PinmapEntryUserDefined;
						sw.WriteLine("{0}, \"{1}\", {2}", i, _pinmap[i].Name, entry.ValueAsString);
					}
				}
			}
			finally
			{
				if (sw != null)
					sw.Close();
			}
		}

		/// <summary>
		/// Finds the predefined channel at the physical position and stores it as a one-pin user
		/// entry; an unknown position throws ArgumentOutOfRangeException.
		/// </summary>
		public void SetByLocation(int pinmapIndex, string name, int slot, int socket, int channelOnSocket)
		{
			String positionKey = GetPositionKey(slot, socket, channelOnSocket);
			if (_positionKeyToIndexMap.ContainsKey(positionKey))
			{
				Set(pinmapIndex, name, _positionKeyToIndexMap[positionKey]);
			}
			else
			{
				throw new ArgumentOutOfRangeException(String.Format("Instrument does not contain a channel at slot: {0}, socket {1}, channel {2}",
					slot, socket, channelOnSocket));
			}
		}
		#endregion
	}
}
