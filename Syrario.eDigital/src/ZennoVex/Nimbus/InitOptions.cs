/*
 * Holds six session initialization flags. The defaults method turns caching and range checking on
 * and every other flag off, and Clone gives a memberwise copy, which for these bool properties is
 * independent of the source.
 */
using System;

namespace ZennoVex.Nimbus
{
	internal class InitOptions : ICloneable
	{
		public bool QueryInstrumentStatusEnabled { get; set; }
		public bool CachingEnabled { get; set; }
		public bool InterchangeCheckingEnabled { get; set; }
		public bool RangeCheckingEnabled { get; set; }
		public bool CoercionRecordingEnabled { get; set; }
		public bool SimulationEnabled { get; set; }

		public void InitializeToIviDefinedDefaults()
		{
			CachingEnabled = true;
			InterchangeCheckingEnabled = false;
			QueryInstrumentStatusEnabled = false;
			RangeCheckingEnabled = true;
			CoercionRecordingEnabled = false;
			SimulationEnabled = false;
		}

		#region ICloneable Members

		public object Clone()
		{
			return MemberwiseClone();
		}

		#endregion
	}
}
