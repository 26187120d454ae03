/*
 * Passes each setup operation straight to the parent's instrument, adding no checks or
 * translation: applying or syncing settings, saving and restoring them through files, and loading
 * reset and disable states.
 */
using Ivi.Driver;
using Hw = Syrario.Instruments.eDigital.PlugIn;

namespace Syrario.eDigital
{
	internal class Setup : ISetup
	{
		private eDigital _parent;

		internal Setup(eDigital node)
		{
			_parent = node;
		}

		#region ISetup

		public void Apply()
		{
			_parent._instrument.Apply();
		}

		public void Sync()
		{
			_parent._instrument.Sync();
		}


		public void Serialize(string filename)
		{
			_parent._instrument.Serialize(filename);
		}

		public void Deserialize(string filename)
		{
			_parent._instrument.Deserialize(filename);
		}

		public void LoadResetState(string filename)
		{
			_parent._instrument.LoadResetState(filename);
		}

		public void LoadDisableState(string filename)
		{
			_parent._instrument.LoadDisableState(filename);
		}
		#endregion
	}
}
