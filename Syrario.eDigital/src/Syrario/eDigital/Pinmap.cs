using System;
using Ivi.Driver;
using Hw = Syrario.Instruments.eDigital.PlugIn;

namespace Syrario.eDigital
{
    /// <summary>
    ///  Contains static methods for obtaining specialized indices for use in SetChannlMode, SetFormat, and other methods that require the PinmapIndex parameter.
    /// </summary>
	public static class Pinmap
    {
		/// <summary>
		/// Predefined indices start here. User entries must stay below this value, which is checked
		/// by ValidatePinmapIndex.
		/// </summary>
		public static Int32 AllModules = 0x8000;
		public static Int32 AllChannels = AllModules + 1;
		/// <summary>
		/// Module entries take offset 100 and module-channel entries take offset 1000. With more
		/// than 900 modules, a module index would run into the module-channel range.
		/// </summary>
		public static Int32 FirstModule = AllModules + 100;
		public static Int32 FirstModuleChannels = AllModules + 1000;
		/// <summary>
		/// Channel n maps to 0x8000 + 1200 + n. For example, channel 5 gives 33973. The pinmap
		/// holds 0x10000 slots, so at most 31568 channels fit.
		/// </summary>
		public static Int32 FirstChannel = AllModules + 1200;

        /// <summary>
        ///  Obtains the predefined pinmap index for the specified channel number
        /// </summary>
        /// <param name="channelIndex">
        ///  Channel number.
        /// </param>
        /// <returns>
        ///  Specialized pinmap index for the specified channel number.
        /// </returns>
		public static Int32 Channel(Int32 channelIndex)
		{
			return FirstChannel + channelIndex;
		}

        /// <summary>
        ///  Obtains the predefined pinmap index for the specified module number
        /// </summary>
        /// <param name="moduleIndex">
        ///  Module number.
        /// </param>
        /// <returns>
        ///  Specialized pinmap index for the specified module number.
        /// </returns>
		public static Int32 Module(Int32 moduleIndex)
		{
			return FirstModule + moduleIndex;
		}

        /// <summary>
        ///  Obtains the predefined pinmap index for all channles on specified module
        /// </summary>
        /// <param name="moduleIndex">
        ///  Module number.
        /// </param>
        /// <returns>
        ///  Specialized pinmap index for the specified module.
        /// </returns>
		public static Int32 ModuleChannels(Int32 moduleIndex)
		{
			return FirstModuleChannels + moduleIndex;
		}
    }
}
