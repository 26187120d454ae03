/*
 * Exposes an interface type T as a Castle DynamicProxy that has no target, so every call on
 * Contract is handled by a UmsInterceptor built around the supplied IUms instance. The constructor
 * forwards the interceptor's Closed, Opened, AbortReceived and EmergencyPowerOffReceived events to
 * private handlers, which re-raise them from this client through the On* methods; those methods
 * log subscriber exceptions instead of letting them propagate. Timeout and retry settings live
 * only on the interceptor, and this class passes them through. Connection details, Open, Close and
 * message creation go straight to the IUms instance, while sends, aborts and power-off requests go
 * through the interceptor. Dispose releases the interceptor once.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Castle.DynamicProxy;
using Torvitec.Logging;

namespace Torvitec.Communication.Rpc
{
    /// <summary>
    /// Wraps a target object with <see cref="IUmsClient"/> capabilities.
    /// </summary>
    /// <typeparam name="T">The type of the proxy object that will be wrapped in the <see cref="IUmsClient"/>.</typeparam>
    public class UmsClient<T> : IUmsClient<T>
        where T : class
    {
        /// <summary>
        /// Proxy returned by Contract; it is created once in the constructor and never replaced.
        /// </summary>
        private T _targetObject;
        /// <summary>
        /// Owns all timeout and retry state and performs the sends; Dispose sets it to null, so the
        /// pass-through members below cannot be used afterwards.
        /// </summary>
        private UmsInterceptor _interceptor;
        private IUms _umsInstance;
        /// <summary>
        /// Stays unassigned until FusionLogManager raises Changed, because the constructor only
        /// subscribes to that event and never fetches a logger itself.
        /// </summary>
        private ILogger _logger;
        /// <summary>
        /// One generator per client, used only during construction to build the proxy.
        /// </summary>
        private ProxyGenerator _proxyGen = new ProxyGenerator();

        /// <summary>
        /// Initializes a new instance of the <see cref="UmsClient{T}" /> class.
        /// </summary>
        /// <param name="umsInstance">The UMS instance.</param>
        /// <exception cref="InvalidOperationException">Cannot proxy an concrete class.</exception>
        /// <exception cref="ArgumentNullException">umsInstance</exception>
        public UmsClient(IUms umsInstance)
        {
            // A null instance is rejected before any subscription, so a failed construction leaves
            // no handler attached to FusionLogManager.
            if (umsInstance == null)
            {
                throw new ArgumentNullException("umsInstance");
            }

            // Each time the logging factory changes, the logger is fetched again under the UMS
            // instance's SenderName, so log output follows the current factory.
            FusionLogManager.Changed += fusionLogFactory =>
                {
                    _logger = fusionLogFactory.GetLogger(umsInstance.SenderName);
                };

            _umsInstance = umsInstance;

            // The interceptor must exist before the proxy is generated, because it is passed in as
            // the proxy's only interceptor.
            _interceptor = new UmsInterceptor(_umsInstance);
            // These subscriptions route interceptor events through the private Interceptor_*
            // handlers to the On* methods, which raise them again with this client as the sender.
            _interceptor.Closed += Interceptor_Closed;
            _interceptor.Opened += Interceptor_Opened;
            _interceptor.AbortReceived += Interceptor_Abort;
            _interceptor.EmergencyPowerOffReceived += Interceptor_EPOReceived;

            // Only interfaces are accepted; a proxy created without a target sends every member
            // call to the interceptor.
            if (typeof(T).IsInterface)
            {
                _targetObject = _proxyGen.CreateInterfaceProxyWithoutTarget<T>(_interceptor);
                // Only events that carry UmsEventAttribute, found with inherited lookup, are
                // registered with the interceptor; other events on T are left unregistered.
                foreach (EventInfo umsEvent in typeof(T).GetEvents())
                {
                    object[] attributes = umsEvent.GetCustomAttributes(typeof(UmsEventAttribute), true);
                    foreach (object eventAttr in attributes)
                    {
                        // The break makes AddEvent run once per event even when the attribute
                        // appears more than once.
                        _interceptor.AddEvent(umsEvent);
                        break;
                    }
                }

            }
            else
            {
                 _targetObject = _proxyGen.CreateClassProxy<T>(_interceptor);
                // For a class type the constructor always ends by throwing, so a UmsClient is
                // never returned for a concrete T.
                throw new InvalidOperationException("Cannot proxy an concrete class.");
            }
        }

        /// <summary>
        /// Occurs when the connection closes.
        /// </summary>
        public event EventHandler<UmsClosedEventArgs> Closed;

        /// <summary>
        /// Occurs when the connection opens.
        /// </summary>
        public event EventHandler<UmsOpenedEventArgs> Opened;

        /// <summary>
        /// Occurs when the connection aborts.
        /// </summary>
        public event EventHandler<UmsAbortEventArgs> AbortReceived;

        /// <summary>
        /// Occurs when an emergency power off is received.
        /// </summary>
        public event EventHandler<UmsEmergencyPowerOffEventArgs> EmergencyPowerOffReceived;

        /// <summary>
        /// Called when an abort has been received.
        /// </summary>
        /// <param name="e">The <see cref="UmsAbortEventArgs"/> instance containing the event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Error in subscriber shouldn't effect this instance")]
        public void OnAbortReceived(UmsAbortEventArgs e)
        {
            // Copying the delegate to a local keeps it from becoming null between the null check
            // and the call if another thread unsubscribes the last handler.
            var ev = AbortReceived;
            if (ev != null)
            {
                try
                {
                    // If one handler in the multicast list throws, the handlers after it are not
                    // invoked, but the exception stops here instead of reaching the interceptor.
                    ev(this, e);
                }
                catch (Exception ex)
                {
                    // Subscriber failures are only logged as warnings; the caller never sees them.
                    _logger.WarnException(ex, "Error invoking 'AbortReceived'");
                }
            }
        }

        /// <summary>
        /// Called when an emergency power off been received.
        /// </summary>
        /// <param name="e">The <see cref="UmsEmergencyPowerOffEventArgs"/> instance containing the event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Error in subscriber shouldn't effect this instance")]
        public void OnEmergencyPowerOffReceived(UmsEmergencyPowerOffEventArgs e)
        {
            // Same pattern as OnAbortReceived: take a local copy, invoke it, and log any
            // subscriber exception.
            var ev = EmergencyPowerOffReceived;
            if (ev != null)
            {
                try
                {
                ev(this, e);
                }
                catch (Exception ex)
                {
                    _logger.WarnException(ex, "Error invoking 'EmergencyPowerOffReceived'");
                }
            }
        }

        /// <summary>
        /// Called when the ums instances opens.
        /// </summary>
        /// <param name="e">The <see cref="UmsOpenedEventArgs" /> instance containing the event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Error in subscriber shouldn't effect this instance")]
        public void OnOpened(UmsOpenedEventArgs e)
        {
            // Same local-copy and catch-and-log pattern, so a failing Opened handler does not
            // disturb the interceptor that raised it.
            var ev = Opened;
            if (ev != null)
            {
                try
                {
                    ev(this, e);
                }
                catch (Exception ex)
                {
                    _logger.WarnException(ex, "Error invoking 'Opened'");
                }
            }
        }

        /// <summary>
        /// Called when the ums instance been closed.
        /// </summary>
        /// <param name="e">The <see cref="UmsClosedEventArgs" /> instance containing the event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Error in subscriber shouldn't effect this instance")]
        public void OnClosed(UmsClosedEventArgs e)
        {
            // Same local-copy and catch-and-log pattern as the other On* methods.
            var ev = Closed;
            if (ev != null)
            {
                try
                {
                    ev(this, e);
                }
                catch (Exception ex)
                {
                    _logger.WarnException(ex, "Error invoking 'Closed'");
                }
            }
        }

        /// <summary>
        /// Gets the object that is being proxied.
        /// </summary>
        public T Contract
        {
            // All calls on the returned proxy are turned into UMS traffic by the interceptor.
            get { return _targetObject; }
        }

        /// <summary>
        /// Gets or sets the timeout to use when closing the connection.
        /// </summary>
        public TimeSpan CloseTimeout
        {
            get
            {
                // No copy is kept here, so a value set on the interceptor by another path is
                // visible at once.
                return _interceptor.CloseTimeout;
            }
            set
            {
                _interceptor.CloseTimeout = value;
            }
        }

        /// <summary>
        /// Gets or sets the timeout to use when opening the connection.
        /// </summary>
        public TimeSpan OpenTimeout
        {
            get
            {
                // Read from and written to the interceptor directly, like CloseTimeout.
                return _interceptor.OpenTimeout;
            }
            set
            {
                _interceptor.OpenTimeout = value;
            }
        }

        /// <summary>
        /// Gets or sets how many times to retry sending the message.
        /// Take the SendTimeout and multiply it to the RetryCount to get the total overall timeout.
        /// </summary>
        /// <value>
        /// The retry count.
        /// </value>
        public int RetryCount
        {
            get
            {
                // Stored only on the interceptor; this client applies no range check, so zero or
                // negative values reach it unchanged.
                return _interceptor.RetryCount;
            }
            set
            {
                _interceptor.RetryCount = value;
            }
        }

        /// <summary>
        /// Controls the send timeout to use.
        /// This controls how long the client will wait for a response.
        /// </summary>
        /// <value>
        /// The send timeout.
        /// </value>
        public TimeSpan SendTimeout
        {
            get
            {
                // Like the other settings, it is applied by the interceptor to later sends, not to
                // requests already in flight.
                return _interceptor.SendTimeout;
            }
            set
            {
                _interceptor.SendTimeout = value;
            }
        }

        /// <summary>
        /// Control the time between retries.
        /// </summary>
        /// <value>
        /// The time between retries.
        /// </value>
        public TimeSpan TimeBetweenRetries
        {
            get
            {
                // Pass-through to the interceptor, which waits this long between retries.
                return _interceptor.TimeBetweenRetries;
            }

            set
            {
                _interceptor.TimeBetweenRetries = value;
            }
        }

        /// <summary>
        /// Gets or sets the working timeout.
        /// </summary>
        public TimeSpan WorkingTimeout
        {
            get
            {
                // Pass-through to the interceptor, which holds the only copy.
                return _interceptor.WorkingTimeout;
            }
            set
            {
                _interceptor.WorkingTimeout = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the ums host.
        /// </summary>
        public String HostName
        {
            get
            {
                // Connection details come from the IUms instance, and every setter in this group
                // throws InvalidOperationException because they cannot be changed through the
                // client.
                return _umsInstance.HostName;
            }
            set
            {
                throw new InvalidOperationException("Cannot assign a Host Name");
            }
        }

        /// <summary>
        /// Gets or sets the ums host port.
        /// </summary>
        public String HostPort
        {
            get
            {
                return _umsInstance.HostPort;
            }
            set
            {
                throw new InvalidOperationException("Cannot assign a Host Port");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this ums instance is open.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                // Read live from the IUms instance, so it reflects Open and Close calls made
                // directly on that instance too.
                return _umsInstance.IsOpened;
            }
        }

        /// <summary>
        /// Gets or sets the type of the ums media.
        /// </summary>
        public String MediaType
        {
            get
            {
                return _umsInstance.MediaType;
            }
            set
            {
                throw new InvalidOperationException("Cannot assign a Media Type");
            }
        }

        /// <summary>
        /// Gets or sets the type of the serializer.
        /// The valid values could be any registered serializer.
        /// </summary>
        public string SerializerType
        {
            get
            {
                // Read-only in practice: the setter always throws, so the serializer is fixed by
                // the IUms instance.
                return _umsInstance.SerializerType;
            }

            set
            {
                throw new InvalidOperationException("Cannot assign a new serializer");
            }
        }

        /// <summary>
        /// Sends the abort message to the remote connection and closes the connection.
        /// The message is not guaranteed to be received if the underlying transport doesn't support it.
        /// </summary>
        public void Abort()
        {
            // Goes through the interceptor, not the IUms instance, so the interceptor handles the
            // abort itself.
            _interceptor.SendAbort();
        }

        /// <summary>
        /// Sends an emergency power off.
        /// </summary>
        /// <param name="level">The EPO level.</param>
        /// <param name="name">The EPO reason.</param>
        public void EmergencyPowerOff(int level, string name)
        {
            // The level and reason are handed to the interceptor unchanged.
            _interceptor.SendEmergencyPowerOff(level, name);
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            // Open and Close bypass the interceptor; the Opened and Closed events still arrive
            // through the interceptor's forwarded events.
            _umsInstance.Close();
        }

        /// <summary>
        /// Opens this instance.
        /// </summary>
        public void Open()
        {
            _umsInstance.Open();
        }

        /// <summary>
        /// The four Interceptor_* handlers drop the interceptor as the sender and re-raise through
        /// the On* methods, so subscribers see this client as the sender.
        /// </summary>
        private void Interceptor_Closed(object sender, UmsClosedEventArgs e)
        {
            OnClosed(e);
        }

        private void Interceptor_Opened(object sender, UmsOpenedEventArgs e)
        {
            OnOpened(e);
        }

        private void Interceptor_EPOReceived(object sender, UmsEmergencyPowerOffEventArgs e)
        {
            OnEmergencyPowerOffReceived(e);
        }

        private void Interceptor_Abort(object sender, UmsAbortEventArgs e)
        {
            OnAbortReceived(e);
        }

        /// <summary>
        /// Creates an UMS flow message.
        /// </summary>
        /// <param name="name">The name of the message.</param>
        /// <param name="messageType">Type of the message.</param>
        /// <returns>A Flow Message.</returns>
        public IUmsMessage CreateMessage(string name, UmsMessageType messageType)
        {
            // Only builds the message through the IUms instance; nothing is sent until one of the
            // SendMessage overloads is called.
            return _umsInstance.CreateMessage(name, messageType);
        }

        /// <summary>
        /// Creates an UMS message parameter.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="type">The type of the parameter.</param>
        /// <param name="units">The units of the parameter.</param>
        /// <param name="value">The value of the parameter.</param>
        /// <returns>UMS message parameter</returns>
        public IUmsMessageParameter CreateParameter(string name, string type, string units, object value)
        {
            return _umsInstance.CreateParameter(name, type, units, value);
        }

        /// <summary>
        /// Sends the message.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="method">The method.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>The response message.</returns>
        public IUmsMessage SendMessage(string service, string method, params IUmsMessageParameter[] parameters)
        {
            // Both SendMessage overloads block in the interceptor and return its response message;
            // the exception contract documented below belongs to the interceptor.
            return _interceptor.SendMessage(service, method, parameters);
        }

        /// <summary>
        /// Sends the message.
        /// </summary>
        /// <param name="message">The message to send.</param>
        /// <exception cref="TimeoutException">The UMS request timed out.</exception>
        /// <exception cref="OperationCanceledException">The UMS request was canceled.</exception>
        /// <exception cref="InvalidOperationException">Server was busy.</exception>
        /// <returns>The response.</returns>
        public IUmsMessage SendMessage(IUmsMessage message)
        {
            return _interceptor.SendMessage(message);
        }

        /// <summary>
        /// Sends a one-way message.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="method">The method.</param>
        /// <param name="parameters">The parameters.</param>
        public void SendOneWayMessage(string service, string method, params IUmsMessageParameter[] parameters)
        {
            // One-way sends return nothing and are delegated to the interceptor, like the
            // request/response sends.
            _interceptor.SendOneWayMessage(service, method, parameters);
        }

        /// <summary>
        /// Sends a one-way message.
        /// </summary>
        /// <param name="message">The message to send.</param>
        public void SendOneWayMessage(IUmsMessage message)
        {
            _interceptor.SendOneWayMessage(message);
        }

        /// <summary>
        /// Add message property
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void AddProperty(string name, Object value)
        {
            // The property is kept by the interceptor.
            _interceptor.AddProperty(name, value);
        }

        #region IDisposable Members

        /// <summary>
        /// Guards Dispose(bool) so the interceptor is disposed at most once, even if Dispose is
        /// called repeatedly.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Disposes the specified is managed.
        /// </summary>
        /// <param name="disposing">If set to <c>true</c>, then it is managed.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The interceptor is managed, so it is touched only when disposing is true; on the
            // finalizer path only the flag is set.
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_interceptor != null)
                    {
                        _interceptor.Dispose();
                        _interceptor = null;
                    }
                }
                _disposed = true;
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        public void Dispose()
        {
            // After an explicit Dispose the finalizer has nothing left to do, so it is suppressed.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~UmsClient()
        {
            // Runs only when Dispose was never called, and passes false so no other managed object
            // is touched from the finalizer thread.
            Dispose(false);
        }
        #endregion
    }
}
