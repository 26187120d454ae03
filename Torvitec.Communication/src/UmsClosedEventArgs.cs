namespace Torvitec.Communication
{
    /// <summary>
    /// The UMS closed event argument.
    /// </summary>
    public class UmsClosedEventArgs : System.EventArgs
    {
        #region Fields
        #endregion

        #region Handlers
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="UmsClosedEventArgs"/> class.
        /// </summary>
        public UmsClosedEventArgs()
        {
        }
        
        #endregion

        #region Properties
        #endregion
    }
}
