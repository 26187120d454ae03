/*
 * Exposes one timing set of the instrument reached through the parent node by passing the stored
 * set index into each call on the instrument's Timing object. Time spans are converted to seconds
 * when written and back from seconds when the clock period is read.
 */
using Ivi.Driver;

namespace Syrario.eDigital
{
	internal class TimingSet : ITimingSet
	{
		private eDigital _parent;
		private int _tsetIndex;


		#region public methods

		internal TimingSet(eDigital node, int tsetIndex)
		{
			_parent = node;
			_tsetIndex = tsetIndex;
		}
		public void SetDriveTiming(int edgeSet, PrecisionTimeSpan assertEdge, PrecisionTimeSpan returnEdge)
		{
			_parent._instrument.Timing.SetDriveTiming(_tsetIndex, edgeSet, assertEdge.TotalSeconds, returnEdge.TotalSeconds);
		}
		public void SetDetectStrobe(int edgeSet, PrecisionTimeSpan strobe)
		{
			_parent._instrument.Timing.SetDetectStrobe(_tsetIndex, edgeSet, strobe.TotalSeconds);
		}
		/// <summary>
		/// Drive timing and detect strobe are written by two separate instrument calls, so if the
		/// strobe call throws, the new assert and return edges have already been applied.
		/// </summary>
		public void SetTiming(int edgeSet, EdgeSet timingValues)
		{
			_parent._instrument.Timing.SetDriveTiming(_tsetIndex, edgeSet, timingValues.Assert.TotalSeconds, timingValues.Return.TotalSeconds);
			_parent._instrument.Timing.SetDetectStrobe(_tsetIndex, edgeSet, timingValues.DetectStrobe.TotalSeconds);
		}
		public EdgeSet GetEdgeSet(int edgeSet)
		{
			return new EdgeSet(_parent._instrument.Timing.GetEdgeSet(_tsetIndex, edgeSet));
		}

		#endregion public methods

		#region public properties

		public PrecisionTimeSpan ClockPeriod
		{
			get { return PrecisionTimeSpan.FromSeconds(_parent._instrument.Timing.GetClockPeriod(_tsetIndex)); }
			set { _parent._instrument.Timing.SetClockPeriod(_tsetIndex, value.TotalSeconds); }
		}

		#endregion public properties
	}
}
