namespace Torvitec.Communication
{
    /// <summary>
    /// The event argument that delivers UMS messages.
    /// </summary>
    public class UmsMessageReceivedEventArgs : System.EventArgs
    {
        #region Fields

        /// <summary>
        /// The message is held by reference, not copied, so handlers see any later changes made to
        /// the same message object.
        /// </summary>
        private IUmsMessage _message;
        
        #endregion

        #region Handlers
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="UmsMessageReceivedEventArgs"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public UmsMessageReceivedEventArgs(IUmsMessage message)
        {
            // No null check is made; a null message is passed through to Message unchanged.
            _message = message;
        }
        
        #endregion

        #region Properties

        /// <summary>
        /// Gets the UMS message.
        /// </summary>
        public IUmsMessage Message
        {
            get { return _message; }
        }
        
        #endregion
    }
}
