// Stand-in for the eDigital instrument plug-in library (Syrario.Instruments.eDigital.PlugIn): the
// timing store (clock periods and edges per timing set and edge set) and the timing alignment.
// Own code, written from the driver's calls.
using System;
using System.Collections.Generic;
using System.IO;
using Syrario.eDigital;

namespace Syrario.Instruments.eDigital.PlugIn
{
    public enum AlignmentStatus
    {
        UnAligned = 0, Running = 1, Aligned = 2
    }

    /// <summary>
    /// Edge times in seconds; -1 where no edge was ever set.
    /// </summary>
    public class EdgeSet
    {
        public double Assert = -1.0;
        public double Return = -1.0;
        public double Strobe = -1.0;
    }

    public class Timing
    {
        readonly Dictionary<string, EdgeSet> _edges = new Dictionary<string, EdgeSet>();
        readonly double[] _clockPeriods;
        int _edgeSetCount = 1;

        internal Timing()
        {
            _clockPeriods = new double[TsetCount];
            for (int i = 0; i < TsetCount; i++)
                _clockPeriods[i] = 100e-9;
            Resolution = 1e-9;
        }

        public int TsetCount { get { return 16; } }
        public double Resolution { get; set; }
        public ClockReference ClockReference { get; set; }
        public ClockEdgeSelect ExternalClockEdge { get; set; }

        /// <summary>
        /// Edge set 0 is the default one; created sets count from 1.
        /// </summary>
        public int CreateEdgeSet()
        {
            return _edgeSetCount++;
        }

        public int GetDefaultEdgeSet()
        {
            return 0;
        }

        EdgeSet Edges(int tset, int edgeSet)
        {
            if (tset < 0 || tset >= TsetCount || edgeSet < 0 || edgeSet >= _edgeSetCount)
                throw new ArgumentOutOfRangeException("edgeSet", string.Format("No timing set {0} or edge set {1}", tset, edgeSet));
            string key = tset + "/" + edgeSet;
            EdgeSet edges;
            if (!_edges.TryGetValue(key, out edges))
            {
                edges = new EdgeSet();
                _edges[key] = edges;
            }
            return edges;
        }

        public void SetDriveTiming(int tset, int edgeSet, double assert, double ret)
        {
            EdgeSet edges = Edges(tset, edgeSet);
            edges.Assert = assert;
            edges.Return = ret;
        }

        public void SetDetectStrobe(int tset, int edgeSet, double strobe)
        {
            Edges(tset, edgeSet).Strobe = strobe;
        }

        public EdgeSet GetEdgeSet(int tset, int edgeSet)
        {
            EdgeSet edges = Edges(tset, edgeSet);
            return new EdgeSet { Assert = edges.Assert, Return = edges.Return, Strobe = edges.Strobe };
        }

        public double GetClockPeriod(int tset)
        {
            return _clockPeriods[tset];
        }

        public void SetClockPeriod(int tset, double period)
        {
            _clockPeriods[tset] = period;
        }
    }

    public class Alignment
    {
        public AlignmentStatus Status { get; private set; }

        public void Execute()
        {
            Status = AlignmentStatus.Aligned;
        }

        public void WriteFile(string fileName)
        {
            File.WriteAllText(fileName, Status.ToString());
        }

        public void ReadFile(string fileName)
        {
            Status = (AlignmentStatus)Enum.Parse(typeof(AlignmentStatus), File.ReadAllText(fileName).Trim());
        }
    }
}
