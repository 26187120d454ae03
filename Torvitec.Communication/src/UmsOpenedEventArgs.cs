namespace Torvitec.Communication
{
    /// <summary>
    /// The UMS opened event argument.
    /// </summary>
    public class UmsOpenedEventArgs : System.EventArgs
    {
        #region Fields
        #endregion

        #region Handlers
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="UmsOpenedEventArgs"/> class.
        /// </summary>
        public UmsOpenedEventArgs()
        {
        }

        #endregion

        #region Properties
        #endregion
    }
}
