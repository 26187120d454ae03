/*
 * Presents the instrument's timing and alignment controls through two interfaces, forwarding most
 * calls to the parent's instrument. It keeps one lazily created TimingSet wrapper per timing-set
 * slot, sized once from the instrument's count. Repeated GetTimingSet calls with the same index
 * therefore return the same object. The Alignment property returns this same instance.
 */
using System;
using Ivi.Driver;
using Hw = Syrario.Instruments.eDigital.PlugIn;

namespace Syrario.eDigital
{
	internal class Timing : ITiming, ITimingAlignment
	{
		private eDigital _parent;
		private TimingSet[] _tsets;

        internal Timing(eDigital node)
		{
			_parent = node;
			_tsets = new TimingSet[_parent._instrument.Timing.TsetCount];
		}

		#region ITiming

		public Int32 CreateEdgeSet()
		{
			return _parent._instrument.Timing.CreateEdgeSet();
		}

		public Int32 GetDefaultEdgeSet()
		{
			return _parent._instrument.Timing.GetDefaultEdgeSet();
		}

		/// <summary>
		/// The instrument holds resolution as seconds in a double, and PrecisionTimeSpan converts
		/// both ways.
		/// </summary>
		public PrecisionTimeSpan Resolution
		{
			get
			{
				return PrecisionTimeSpan.FromSeconds(_parent._instrument.Timing.Resolution);
			}
			set
			{
				_parent._instrument.Timing.Resolution = value.TotalSeconds;
			}
		}

		public ITimingSet GetTimingSet(Int32 tsetIndex)
		{
			// An index outside 0 to TsetCount-1 throws from the array access.
			if (_tsets[tsetIndex] == null)
				_tsets[tsetIndex] = new TimingSet(_parent, tsetIndex);

			return _tsets[tsetIndex];
		}

		public ITimingAlignment Alignment
		{
			get
			{
				return this;
			}
		}

		public ClockReference ClockReference
		{
			get
			{
				return _parent._instrument.Timing.ClockReference;
			}
			set
			{
				_parent._instrument.Timing.ClockReference = value;
			}
		}

		public ClockEdgeSelect ExternalClockEdge
		{
			get
			{
				return _parent._instrument.Timing.ExternalClockEdge;
			}
			set
			{
				_parent._instrument.Timing.ExternalClockEdge = value;
			}
		}

		public void ConfigureClockReference(ClockReference reference, ClockEdgeSelect edge)
		{
			_parent._instrument.Timing.ClockReference = reference;
			_parent._instrument.Timing.ExternalClockEdge = edge;
		}
		#endregion

		#region ITimingAlignment
		public void Execute()
		{
			_parent._instrument.Alignment.Execute();
		}

		public AlignmentStatus Status
		{
			get
			{
				// The cast maps the instrument's status onto the driver enum by underlying value.
				return (AlignmentStatus)_parent._instrument.Alignment.Status;
			}
		}

		public Int32 MaxTimingSets
		{
			get
			{
				return _tsets.Length;
			}
		}

		public void WriteFile(String fileName)
		{
			// Only an Aligned status allows writing; ReadFile makes no such check.
			if (_parent._instrument.Alignment.Status == Hw.AlignmentStatus.Aligned)
				_parent._instrument.Alignment.WriteFile(fileName);
			else
				throw new InvalidOperationException("Can not write alignment data file, instrument is not aligned");
		}

		public void ReadFile(String fileName)
		{
			_parent._instrument.Alignment.ReadFile(fileName);
		}
		#endregion
	}
}
