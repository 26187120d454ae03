namespace Torvitec.Communication
{
    /// <summary>
    /// The emergency power off event arguments that describes the source.
    /// The UMS instances get this information by the UMS Control and can take his own actions.
    /// </summary>
    public class UmsEmergencyPowerOffEventArgs : System.EventArgs
    {
        #region Fields

        /// <summary>
        /// State is derived once from the level in the constructor and never updated, so State and
        /// Level always agree for the lifetime of the instance.
        /// </summary>
        private bool _emergencyState;
        private int _emergencyLevel;

        private string _name = string.Empty;
        
        #endregion

        #region Handlers
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="UmsEmergencyPowerOffEventArgs"/> class.
        /// </summary>
        /// <param name="level">The emergency power off level.</param>
        /// <param name="name">The emergency power off source
        /// Format <c>hostname:port</c></param>
        public UmsEmergencyPowerOffEventArgs(int level, string name)
        {
            _emergencyLevel = level;
            // Only a positive level counts as on; zero and negative levels both give State false,
            // e.g. level 2 gives true, level 0 or -1 gives false.
            _emergencyState = _emergencyLevel > 0;
            // The name is stored as given, so a null argument replaces the empty-string default
            // and Name then returns null.
            _name = name;
        }
        
        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether emergency power off is on or off.
        /// </summary>
        public bool State
        {
            get { return _emergencyState; }
        }

        /// <summary>
        /// Gets the emergency power off level.
        /// </summary>
        public int Level
        {
            get { return _emergencyLevel; }
        }

        /// <summary>
        /// Gets the emergency power off source.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }
        
        #endregion
    }
}
