namespace Torvitec.Communication
{
    /// <summary>
    /// The UMS Abort event argument.
    /// </summary>
    public class UmsAbortEventArgs : System.EventArgs
    {
        #region Fields

        /// <summary>
        /// The abort message is kept by reference; handlers share the same object the raiser passed
        /// in.
        /// </summary>
        private IUmsMessage _abortMessage;

        #endregion
        
        #region Handlers
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="UmsAbortEventArgs"/> class.
        /// </summary>
        /// <param name="abortMessage">The abort message.</param>
        public UmsAbortEventArgs(IUmsMessage abortMessage)
        {
            // A null abort message is accepted and returned as is by Message.
            _abortMessage = abortMessage;
        }
        
        #endregion

        #region Properties

        /// <summary>
        /// Gets the message that caused this abort.
        /// </summary>
        public IUmsMessage Message
        {
            get { return _abortMessage; }
        }
        
        #endregion
    }
}
