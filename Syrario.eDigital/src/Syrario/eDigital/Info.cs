using Syrario.Instruments.eDigital.PlugIn;

namespace Syrario.eDigital
{
    /// <summary>
    /// Implements access to driver information as a separate node.
    /// </summary>
    class Info : IInfo
    {
        /// <summary>
        /// All values are read live from the parent driver and its instrument, not copied when the
        /// Info is made.
        /// </summary>
        eDigital _parent = null;
        internal Info(eDigital node)
        {
            _parent = node;
        }

        /// <summary>
        /// channelIndex is a zero-based position in the parent's channel array. It is not range
        /// checked here, so it must lie between 0 and ChannelCount-1.
        /// </summary>
        public ChannelInfo GetChannelInfo(int channelIndex)
        {
            Channel channel = _parent._channels[channelIndex];
            return new ChannelInfo(channel);
        }

        public int ModuleCount
        {
            get
            {
                return _parent._modules.Length;
            }
        }

        public int ChannelCount
        {
            get
            {
                return _parent._channels.Length;
            }
        }

        /// <summary>
        /// moduleIndex is a zero-based position in the parent's module array. It is not
        /// ModuleInfo.Index, and it is not range checked here.
        /// </summary>
        public ModuleInfo GetModuleInfo(int moduleIndex)
        {
            Module module = _parent._modules[moduleIndex];
            return new ModuleInfo(module);
        }

        #region Read-only plug-in info
        /// <summary>
        /// Reports whether eDigital is communicating with a simulated instrument.
        /// </summary>
        /// <value>
        /// Returns <c>true</c> if eDigital is communicating with a simulation.
        /// Returns <c>false</c> if eDigital is communicating with a instrument.
        /// </value>
        public bool IsSimulated
        {
            // This and the plug-in details below are forwarded from the instrument on every read.
            get { return _parent._instrument.IsSimulated; }
        }
        /// <summary>
        /// Returns the Syrario instrument family name of the plug-in driver.
        /// </summary>
        /// <value>The family name.</value>
        public string Family
        {
            get { return _parent._instrument.PlugInInformation.Family; }
        }
        /// <summary>
        /// Returns the version of the eDigital plug-in driver.
        /// </summary>
        /// <value>The version string.</value>
        public string PlugInVersion
        {
            get { return _parent._instrument.PlugInInformation.PlugInVersion; }
        }
        /// <summary>
        /// Returns the version of the interface that is supported by the plug-in.
        /// </summary>
        /// <value>The version string.</value>
        public string PlugInInterfaceVersion
        {
            get { return _parent._instrument.PlugInInformation.InterfaceVersion; }
        }
        #endregion
    }
}
