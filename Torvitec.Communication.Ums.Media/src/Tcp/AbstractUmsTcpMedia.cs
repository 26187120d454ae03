/*
 * Shared base for the TCP media. It holds the host address and port that the client and the server
 * each set in their constructors, reports the media type as TCP, and gives the same host values
 * back as its local identifier and port. It declares the four media events and raises them through
 * protected On methods, which the subclasses call from their background reader, writer and accept
 * tasks. Each raiser copies the delegate first and catches whatever a handler throws, logging it,
 * so a failing subscriber cannot end the task that raised the event. Connecting, sending, closing
 * and disposal are left to the subclasses.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

using Torvitec.Communication.Media;
using Torvitec.Logging;

namespace Torvitec.Communication.Ums.Media.Tcp
{
    internal abstract class AbstractUmsTcpMedia : IUmsMedia
    {
        /// <summary>
        /// One logger shared by every TCP media instance, because the field is static; it is
        /// replaced whenever the log manager signals a change.
        /// </summary>
        protected static ILogger _logger = GetLogger();
        private static ILogger GetLogger()
        {
            // The subscription is made once, during static initialisation, so each later Changed
            // notification swaps the new manager's logger in for all instances at once.
            FusionLogManager.Changed += (l) => _logger = l.GetLogger();
            return _logger;
        }

        #region IUmsMedia Members

        public abstract void Close();
        public abstract void Connect();
        public abstract UmsGenderType Gender { get; }
        public abstract bool IsConnected();
        public abstract void SendMessage(byte[] message);
        public abstract void Dispose();

        #endregion

        #region IUmsMedia Members


        public string MediaType
        {
            get { return "TCP"; }
        }

        public string HostIdentifier { get; protected set; }
        public string HostPort { get; protected set; }

        /// <summary>
        /// The local values mirror the host values. For a server they are the address and port it
        /// listens on, and for a client they are the remote end it connects to.
        /// </summary>
        public string LocalIdentifier
        {
            get { return this.HostIdentifier; }
        }

        public string LocalPort
        {
            get { return this.HostPort; }
        }

        public event EventHandler<UmsMediaBytesReceivedEventArgs> BytesReceived;
        public event EventHandler<UmsMediaClosedEventArgs> Closed;
        public event EventHandler<UmsMediaOpenedEventArgs> Connected;
        public event EventHandler<UmsMediaMessageSentEventArgs> MessageSent;

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected void OnConnected(UmsMediaOpenedEventArgs e)
        {
            // The delegate is copied to a local first, so a subscriber removed on another thread
            // between the null check and the call cannot turn the call into a null dereference.
            EventHandler<UmsMediaOpenedEventArgs> h = Connected;
            if (h != null)
            {
                try
                {
                    h(this, e);
                }
                catch (Exception ex)
                {
                    // GetCurrentMethod here names this raiser, for example OnConnected, so the log
                    // line shows which event's handler threw.
                    string message = string.Format("Error calling : {0}", MethodBase.GetCurrentMethod().Name);
                    _logger.ErrorException(ex, message);
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected void OnClosed(UmsMediaClosedEventArgs e)
        {
            EventHandler<UmsMediaClosedEventArgs> h = Closed;
            if (h != null)
            {
                try
                {
                    h(this, e);
                }
                catch (Exception ex)
                {
                    string message = string.Format("Error calling : {0}", MethodBase.GetCurrentMethod().Name);
                    _logger.ErrorException(ex, message);
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected void OnBytesReceived(UmsMediaBytesReceivedEventArgs e)
        {
            // Called from the client's reader task for each chunk read; a handler exception is
            // logged and the read loop carries on.
            EventHandler<UmsMediaBytesReceivedEventArgs> h = BytesReceived;
            if (h != null)
            {
                try
                {
                    h(this, e);
                }
                catch (Exception ex)
                {
                    string message = string.Format("Error calling : {0}", MethodBase.GetCurrentMethod().Name);
                    _logger.ErrorException(ex, message);
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected void OnMessageSent(UmsMediaMessageSentEventArgs e)
        {
            // Raised from the writer task once per message, both after a successful write and,
            // carrying the exception, after a failed one.
            EventHandler<UmsMediaMessageSentEventArgs> h = MessageSent;
            if (h != null)
            {
                try
                {
                    h(this, e);
                }
                catch (Exception ex)
                {
                    string message = string.Format("Error calling : {0}", MethodBase.GetCurrentMethod().Name);
                    _logger.ErrorException(ex, message);
                }
            }
        }
        #endregion
    }
}
