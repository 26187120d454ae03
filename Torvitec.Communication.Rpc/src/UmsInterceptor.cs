using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Castle.DynamicProxy;
using Torvitec.Logging;

namespace Torvitec.Communication.Rpc
{
    /// <summary>
    /// A dynamic proxy class that is used to hook into the Castle.DynamicProxy factory. It
    /// provides a way to use a POCO interface to send UMS messages. Use 'UmsCommand'
    /// attributes to provide the necessary information to know how to
    /// get a method call to a UMS message in a service.
    /// </summary>
    internal class UmsInterceptor : IInterceptor, IDisposable, IUmsClient
    {
        #region Fields

        private static ILogger _logger = GetLogger();
        private bool _disposed = false;
        /// <summary>
        /// These locks are static, so all interceptors in the process share them even though the
        /// dictionaries they guard belong to each instance.
        /// </summary>
        private static object _waitersLock = new object();
        private static object _statusDelegatesLock = new object();

        #endregion Fields

        #region Private Methods

        /// <summary>
        /// Gets a logger using Fusion, and subscribes to changes from Fusion.
        /// </summary>
        /// <returns>A logger.</returns>
        private static ILogger GetLogger()
        {
            // Every instance shares this static logger. A Fusion change, or the constructor that
            // takes a logger, replaces it for all instances.
            FusionLogManager.Changed += l => _logger = l.GetLogger();
            return _logger;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the Ums instance.
        /// </summary>
        /// <value>The Ums instance.</value>
        public IUms UmsInstance { get; private set; }
        /// <summary>
        /// Gets or sets a value indicating whether [close on idle].
        /// </summary>
        /// <value><c>true</c> if [close on idle]; otherwise, <c>false</c>.</value>
        public bool CloseOnIdle { get; set; }
        /// <summary>
        /// Gets the idle time.
        /// </summary>
        /// <value>The idle time.</value>
        public TimeSpan IdleTime { get { return _idleTimer.Elapsed; } }
        /// <summary>
        /// Gets or sets the close timeout.
        /// </summary>
        /// <value>The close timeout.</value>
        public TimeSpan CloseTimeout { get; set; }
        /// <summary>
        /// Gets or sets the open timeout.
        /// </summary>
        /// <value>The open timeout.</value>
        public TimeSpan OpenTimeout { get; set; }
        /// <summary>
        /// Gets or sets the retry count.
        /// </summary>
        /// <value>The retry count.</value>
        public int RetryCount { get; set; }
        /// <summary>
        /// Gets or sets the send timeout.
        /// </summary>
        /// <value>The send timeout.</value>
        public TimeSpan SendTimeout { get; set; }
        /// <summary>
        /// Gets or sets the time between retries.
        /// </summary>
        /// <value>The time between retries.</value>
        public TimeSpan TimeBetweenRetries { get; set; }
        /// <summary>
        /// Gets or sets the working timeout.
        /// </summary>
        /// <value>The working timeout.</value>
        public TimeSpan WorkingTimeout { get; set; }
        #endregion

        #region Event Raising

        /// <summary>
        /// Occurs when [closed].
        /// </summary>
        public event EventHandler<UmsClosedEventArgs> Closed;

        /// <summary>
        /// Raises the <see cref="E:Closed"/> event.
        /// </summary>
        /// <param name="e">The <see cref="UmsClosedEventArgs"/> instance containing the event data.</param>
        private void OnClosed(UmsClosedEventArgs e)
        {
            var h = Closed;
            if (h != null)
            {
                // Handlers are started asynchronously through BeginInvoke, so the raising thread
                // never blocks on them. This only works with a single-subscriber delegate; a
                // multicast delegate throws ArgumentException here.
                h.BeginInvoke(this, e, null, null);
            }
        }

        /// <summary>
        /// Occurs when [opened].
        /// </summary>
        public event EventHandler<UmsOpenedEventArgs> Opened;

        /// <summary>
        /// Raises the <see cref="E:Opened"/> event.
        /// </summary>
        /// <param name="e">The <see cref="UmsOpenedEventArgs"/> instance containing the event data.</param>
        private void OnOpened(UmsOpenedEventArgs e)
        {
            var h = Opened;
            if (h != null)
            {
                h.BeginInvoke(this, e, null, null);
            }
        }

        /// <summary>
        /// Occurs when [etoc updated].
        /// </summary>
        public event EventHandler<EtocUpdatedEventArgs> EtocUpdated;

        /// <summary>
        /// Raises the <see cref="E:EtocUpdated"/> event.
        /// </summary>
        /// <param name="e">The <see cref="EtocUpdatedEventArgs"/> instance containing the event data.</param>
        private void OnEtocUpdated(EtocUpdatedEventArgs e)
        {
            var h = EtocUpdated;
            if (h != null)
            {
                h.BeginInvoke(this, e, null, null);
            }
        }

        /// <summary>
        /// Occurs when [abort received].
        /// </summary>
        public event EventHandler<UmsAbortEventArgs> AbortReceived;

        /// <summary>
        /// Occurs when [emergency power off received].
        /// </summary>
        public event EventHandler<UmsEmergencyPowerOffEventArgs> EmergencyPowerOffReceived;

        /// <summary>
        /// Raises the <see cref="E:AbortReceived"/> event.
        /// </summary>
        /// <param name="e">The <see cref="UmsAbortEventArgs"/> instance containing the event data.</param>
        private void OnAbortReceived(UmsAbortEventArgs e)
        {
            var h = AbortReceived;
            if (h != null)
            {
                h.BeginInvoke(this, e, null, null);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:EmergencyPowerOffReceived"/> event.
        /// </summary>
        /// <param name="e">The <see cref="UmsEmergencyPowerOffEventArgs"/> instance containing the event data.</param>
        private void OnEmergencyPowerOffReceived(UmsEmergencyPowerOffEventArgs e)
        {
            var h = EmergencyPowerOffReceived;
            if (h != null)
            {
                h.BeginInvoke(this, e, null, null);
            }
        }
        #endregion

        #region Notification Methods

        /// <summary>
        /// Notifies the status listeners.
        /// </summary>
        /// <param name="statusMessage">The status message.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void NotifyStatusListeners(IUmsMessage statusMessage)
        {
            HashSet<Delegate> listeners = new HashSet<Delegate>();
            lock (_statusDelegatesLock)
            {
                // A notification name with no registered event leaves the set empty, and nothing
                // is invoked. Arguments are still read from the message.
                if (StatusDelegates.ContainsKey(statusMessage.Name))
                {
                    // The shared set is used after the lock is released, so subscriptions added or
                    // removed while this runs share that set with the enumeration below.
                    listeners = StatusDelegates[statusMessage.Name];
                }
            }
            List<object> parameters = new List<object>();
            foreach (IUmsMessageParameter p in statusMessage.ParametersByName("Argument"))
            {
                try
                {
                    parameters.Add(p.Value);
                }
                catch (Exception ex)
                {
                    _logger.WarnException(ex, ex.Message);
                    // An argument that cannot be read is replaced by a placeholder object. This
                    // keeps argument positions aligned with the delegate's parameters, although
                    // invoking a typed delegate may then fail and be logged.
                    parameters.Add(new object());
                }
            }
            // Subscribers run concurrently and in no fixed order. An exception from one is logged
            // and does not stop the others.
            Parallel.ForEach(listeners, d =>
            {
                try
                {
                    d.Method.Invoke(d.Target, parameters.ToArray());
                }
                catch (Exception ex)
                {
                    _logger.WarnException(ex, "Error calling status delegate");
                }
            });
        }

        /// <summary>
        /// Adds the subscriber.
        /// </summary>
        /// <param name="statusName">Name of the status.</param>
        /// <param name="d">The d.</param>
        private void AddSubscriber(string statusName, Delegate d)
        {
            lock (_statusDelegatesLock)
            {
                // A subscription is stored only for event names registered earlier through
                // AddEvent. Any other name is silently ignored.
                if (StatusDelegates.ContainsKey(statusName))
                {
                    StatusDelegates[statusName].Add(d);
                }
            }
        }

        /// <summary>
        /// Removes the subscriber.
        /// </summary>
        /// <param name="statusName">Name of the status.</param>
        /// <param name="d">The d.</param>
        private void RemoveSubscriber(string statusName, Delegate d)
        {
            lock (_statusDelegatesLock)
            {
                if (StatusDelegates.ContainsKey(statusName))
                {
                    StatusDelegates[statusName].Remove(d);
                }
            }
        }

        #endregion

        #region Data Structures
        private Dictionary<string, UmsWaiter> _waiters = new Dictionary<string, UmsWaiter>();
        private Dictionary<string, HashSet<Delegate>> StatusDelegates = new Dictionary<string, HashSet<Delegate>>();
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UmsInterceptor"/> class.
        /// </summary>
        /// <param name="ums">The ums.</param>
        public UmsInterceptor(IUms ums)
        {
            UmsInstance = ums;
            CloseOnIdle = false;
            CloseTimeout = TimeSpan.FromSeconds(15);
            OpenTimeout = TimeSpan.FromSeconds(15);
            SendTimeout = TimeSpan.FromSeconds(15);
            TimeBetweenRetries = TimeSpan.FromSeconds(15);
            WorkingTimeout = TimeSpan.FromSeconds(15);
            // The subscriptions made here keep this instance reachable from the IUms. Dispose
            // removes them.
            SubscribeToUmsEvents(UmsInstance);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UmsInterceptor"/> class.
        /// </summary>
        /// <param name="ums">The ums.</param>
        /// <param name="logger">The logger.</param>
        public UmsInterceptor(IUms ums, ILogger logger)
            : this(ums)
        {
            // This overwrites the static logger shared by every instance.
            _logger = logger;
        }

        #endregion

        #region Event Methods

        /// <summary>
        /// Adds the event.
        /// </summary>
        /// <param name="ei">The ei.</param>
        public void AddEvent(EventInfo ei)
        {
            lock (_statusDelegatesLock)
            {
                if (!StatusDelegates.ContainsKey(ei.Name))
                {
                    StatusDelegates.Add(ei.Name, new HashSet<Delegate>());
                }
            }
        }

        #endregion

        #region Private Methods

        #region Interceptor

        /// <summary>
        /// Intercepts the specified invocation.
        /// </summary>
        /// <param name="invocation">The invocation.</param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public void Intercept(IInvocation invocation)
        {
            var s = Stopwatch.StartNew();
            if (invocation == null)
            {
                throw new ArgumentNullException("invocation");
            }
            try
            {
                // Interface calls that this class also implements (IUmsClient members) run
                // directly on this instance. Any other interface method makes MethodInfo.Invoke
                // throw TargetException, because the proxy's interface is not implemented here,
                // and that exception is the signal to treat the call as a remote command.
                invocation.ReturnValue = invocation.Method.Invoke(this, invocation.Arguments);
            }
            catch (TargetInvocationException ex)
            {
                // This unwraps the reflection wrapper so the caller sees the exception thrown by
                // the member itself. The rethrow starts a new stack trace at this line.
                throw ex.GetBaseException();
            }
            catch (TargetException)
            {
                try
                {
                    _logger.Trace("Intercepted invocation");
                    // Event add_/remove_ accessors on the proxied interface only update the local
                    // subscriber table. They never reach the messaging service and never restart
                    // the idle timer.
                    if (!HandleStatusSubscriptions(invocation))
                    {
                        _idleTimer.Restart();
                        //get the umscommand now so we can determine if we need to contact the ums and block
                        UmsCommandAttribute command;
                        string umsCommand;
                        ValidateInvocation(invocation, out command, out umsCommand);

                        //create the message
                        _logger.Trace("Creating message");
                        IUmsMessage message = CreateMessage(invocation, umsCommand);

                        //send the message and setup our return variables, if necessary
                        UmsWaiter waiter = SendMessage(command, message);
                        _logger.Debug("Message setup took {0}", s.Elapsed.ToString("G"));
                        
                        // For one-way commands the waiter is null, so this returns immediately and
                        // ParseResult skips its work too.
                        WaitForResult(message, waiter);
                        _logger.Debug("Waited for result {0}", s.Elapsed.ToString("G"));
                        ParseResult(invocation, command, waiter);
                    }
                    CloseIfIdle();
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    _logger.Debug("'{0}' took {1}", invocation.Method.Name, s.Elapsed.ToString("G"));
                }
            }
        }

        /// <summary>
        /// Parses the result.
        /// </summary>
        /// <param name="invocation">The invocation.</param>
        /// <param name="command">The command.</param>
        /// <param name="waiter">The waiter.</param>
        private static void ParseResult(IInvocation invocation, UmsCommandAttribute command, UmsWaiter waiter)
        {
            if (!command.IsOneWay)
            {
                if (invocation.Method.ReturnType != typeof(void))
                {
                    var p = waiter.ResultMessage.Parameter("Result");
                    if (p != null)
                    {
                        // If the result has no "Result" parameter, the return value stays at the
                        // default left by the proxy.
                        invocation.ReturnValue = p.Value;
                    }
                }

                ParameterInfo[] parameters = invocation.Method.GetParameters();
                foreach (ParameterInfo parameter in parameters)
                {
                    // By-ref and out arguments are copied back by parameter name. A result that
                    // lacks any one of them fails the whole call, even when the return value is
                    // present.
                    if (parameter.IsOut || parameter.ParameterType.IsByRef)
                    {
                        var p = waiter.ResultMessage.Parameter(parameter.Name);
                        if (p != null)
                        {
                            invocation.Arguments[parameter.Position] = p.Value;
                        }
                        else
                        {
                            throw new System.Reflection.TargetParameterCountException(string.Format("Out parameter '{0}' is missing", parameter.Name));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Waits for result.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="waiter">The waiter.</param>
        private void WaitForResult(IUmsMessage message, UmsWaiter waiter)
        {
            if (waiter != null)
            {
                //wait for ack
                waiter.Wait();
                // The first Wait counts as the initial attempt. Resends continue while the waiter
                // has neither a final message nor a cancellation, up to RetryCount times. For
                // example, with RetryCount 2 and TimeBetweenRetries 15s, a silent server is tried
                // three times with 15s pauses between attempts.
                while (waiter.RetryCount < RetryCount && waiter.State != UmsWaiterState.MessageReceived && waiter.State != UmsWaiterState.Canceled)
                {
                    _logger.Info("Resending message after {0}ms", TimeBetweenRetries.TotalMilliseconds);
                    Thread.Sleep(TimeBetweenRetries);
                    waiter.SendMessage();
                    waiter.Wait();
                }
                lock (_waitersLock)
                {
                    // The waiter must leave the table before any exception is thrown below.
                    // Otherwise CloseIfIdle would always see an open waiter, and a later message
                    // reusing the id would be logged as a duplicate.
                    _waiters.Remove(message.MessageId);
                }
                if (waiter.State == UmsWaiterState.TimedOut)
                {
                    throw new TimeoutException();
                }
                else if (waiter.State == UmsWaiterState.Canceled)
                {
                    throw new OperationCanceledException();
                }
                else if (waiter.State == UmsWaiterState.Busy)
                {
                    throw new InvalidOperationException("Server was busy");
                }
                _logger.Debug("Result: " + waiter.ResultMessage.ToLog());
                // A result carrying an "Exception" parameter is turned into a FaultException on
                // the caller's thread, even though the waiter finished normally.
                if (waiter.ResultMessage.ParameterExists("Exception"))
                {
                    ThrowResponseException(waiter.ResultMessage);
                }
            }
        }

        /// <summary>
        /// Sends the message.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        private UmsWaiter SendMessage(UmsCommandAttribute command, IUmsMessage message)
        {
            UmsWaiter waiter = null;
            if (!command.IsOneWay)
            {
                waiter = SetupWaiting(message);
                waiter.SendMessage();
            }
            else
            {
                UmsInstance.SendMessage(message);
            }
            return waiter;
        }

        /// <summary>
        /// Creates the UMS message.
        /// </summary>
        /// <param name="invocation">The invocation.</param>
        /// <param name="umsCommand">The commands name.</param>
        /// <returns>A IUmsMessage.</returns>
        private IUmsMessage CreateMessage(IInvocation invocation, string umsCommand)
        {
            IUmsMessage message = UmsInstance.CreateMessage(umsCommand, UmsMessageType.Command);

            var param_info = invocation.Method.GetParameters();
            var args = invocation.Arguments;
            // Argument values are matched to parameter metadata by position, so the two arrays
            // must be the same length.
            if (args.Length != param_info.Length)
            {
                throw new ArgumentException("The arguments passed to the function don't match the method arguments");
            }

            for (int x = 0; x < args.Length; x++)
            {
                message.AddParameter(
                    param_info[x].Name,
                    param_info[x].ParameterType.ToString(),
                    string.Empty,
                    args[x]);
            }
            // Properties added through AddProperty go on every request after the method arguments,
            // with empty type and units. If a property shares a name with a method parameter, both
            // entries are sent.
            foreach (var p in Properties)
            {
                message.AddParameter(p.Key, "", "", p.Value);
            }
            return message;
        }

        /// <summary>
        /// Validates the invocation.
        /// </summary>
        /// <param name="invocation">The invocation.</param>
        /// <param name="command">The command.</param>
        /// <param name="umsCommand">The UMS command.</param>
        /// <exception cref="Torvitec.Communication.Rpc.UnknownCommandException"></exception>
        /// <exception cref="System.InvalidOperationException"></exception>
        private void ValidateInvocation(IInvocation invocation, out UmsCommandAttribute command, out string umsCommand)
        {
            command = GetUmsCommand(invocation);
            if (command == null)
            {
                throw new UnknownCommandException(invocation.Method.Name);
            }
            // When CommandName is blank, the wire name becomes "Interface.Method", taken from the
            // declaring interface's simple name. Renaming either the interface or the method
            // changes what the server receives.
            umsCommand = string.IsNullOrWhiteSpace(command.CommandName) ? string.Format("{0}.{1}", invocation.Method.DeclaringType.Name, invocation.Method.Name) : command.CommandName;
            if (!UmsInstance.IsOpened)
            {
                // Only commands marked initiating may open a closed connection implicitly. Any
                // other command fails fast instead of waiting on a closed link.
                if (command.IsInitiating)
                {
                    UmsInstance.Open();
                }
                else
                {
                    throw new System.InvalidOperationException(
                        string.Format("The client is not open and {0} is not marked as an initiating call.", umsCommand));
                }
            }

        }

        /// <summary>
        /// Handles manual status subscriptions
        /// </summary>
        /// <param name="invocation">The invocation.</param>
        /// <returns>True if this was a add_ or remove_ invocation, otherwise false.</returns>
        private bool HandleStatusSubscriptions(IInvocation invocation)
        {
            bool result = false;
            if (invocation.Method.Name.StartsWith("add_"))
            {
                if (invocation.Arguments.Length > 0)
                {
                    var d = (Delegate)invocation.GetArgumentValue(0);
                    AddSubscriber(invocation.Method.Name.Replace("add_", ""), d);
                }
                result = true;
            }
            else if (invocation.Method.Name.StartsWith("remove_"))
            {
                if (invocation.Arguments.Length > 0)
                {
                    var d = (Delegate)invocation.GetArgumentValue(0);
                    RemoveSubscriber(invocation.Method.Name.Replace("remove_", ""), d);
                }
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Gets the ums command.
        /// </summary>
        /// <param name="invocation">The invocation.</param>
        /// <returns>The UmsCommand attribute, or null if there is none.</returns>
        private static UmsCommandAttribute GetUmsCommand(IInvocation invocation)
        {
            var attributes = invocation.Method.GetCustomAttributes(typeof(UmsCommandAttribute), true);
            // Only the first attribute is used. An inherited attribute counts, because the lookup
            // is called with inherit set to true.
            foreach (var item in attributes)
            {
                return (UmsCommandAttribute)item;
            }
            return null;
        }

        /// <summary>
        /// Throws the response exception.
        /// </summary>
        /// <param name="iUmsMessage">The i ums message.</param>
        /// <exception cref="System.ServiceModel.FaultException">An error occurred at the UMS endpoint. If this service
        /// is throwing a string, just make sure you have a 'throw contract' in your WCF service.</exception>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        private static void ThrowResponseException(IUmsMessage iUmsMessage)
        {

            var exParam = iUmsMessage.Parameter("Exception").Value as UmsException;
            if (exParam == null)
            {
                _logger.Warn("Deserialized exception was null, creating an empty one with the xml of the message.");
                var errorParam = iUmsMessage.Parameter("Error");
                if (errorParam != null)
                {
                    exParam = new UmsException(errorParam.Value as string);
                }
                else
                {
                    exParam = new UmsException(iUmsMessage.ToLog());
                }

            }
            throw new System.ServiceModel.FaultException(new FaultReason(exParam.Message));
        }
        #endregion

        #region Underlying UMS Handling.

        /// <summary>
        /// Setups the waiting.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>A new UmsWaiter.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "It is a returned variable.")]
        private UmsWaiter SetupWaiting(IUmsMessage message)
        {
            var waiter = new UmsWaiter(UmsInstance, message, SendTimeout);
            lock (_waitersLock)
            {
                if (_waiters.ContainsKey(message.MessageId))
                {
                    // A duplicate id is only logged. Dictionary.Add on the next line then throws
                    // ArgumentException, and the earlier waiter keeps its entry.
                    _logger.Error("Duplicate MessageId - {0} |==========| {1}", message.ToLog(), _waiters[message.MessageId].Command.ToLog());
                }
                _waiters.Add(message.MessageId, waiter);
            }
            return waiter;
        }
        #endregion

        /// <summary>
        /// Sends an abort message to the UMS instance.
        /// </summary>
        public void SendAbort()
        {
            var msg = UmsInstance.CreateMessage("Abort", UmsMessageType.Command);
            UmsInstance.SendMessage(msg);
            // When CloseOnIdle is set and no request is pending, sending an abort also closes the
            // connection.
            CloseIfIdle();
        }

        /// <summary>
        /// Sends an emergency power off command to the current UMS instance.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="name">The name of the operator sending the command.</param>
        public void SendEmergencyPowerOff(int level, string name)
        {
            var msg = UmsInstance.CreateMessage("EmergencyPowerOff", UmsMessageType.Command);
            msg.AddParameter("Level", "Integer", "", level);
            msg.AddParameter("Name", "String", "", name);
            UmsInstance.SendMessage(msg);
            CloseIfIdle();
        }

        /// <summary>
        /// Opens the UMS instance.
        /// </summary>
        public void Open()
        {
            UmsInstance.Open();
            _idleTimer.Restart();
        }

        /// <summary>
        /// Closes the UMS instance.
        /// </summary>
        public void Close()
        {
            UmsInstance.Close();
        }

        private void CloseIfIdle()
        {
            if (CloseOnIdle)
            {
                // Closing under the waiters lock means no new waiter can be registered between the
                // empty check and the close.
                lock (_waitersLock)
                {
                    if (_waiters.Count == 0)
                    {
                        Close();
                    }
                }
            }
        }

        private void SubscribeToUmsEvents(IUms ums)
        {
            ums.Abort += ums_Abort;
            ums.Closed += ums_Closed;
            ums.EmergencyPowerOff += ums_EmergencyPowerOff;
            ums.MessageReceived += ums_MessageReceived;
            ums.Opened += ums_Opened;
        }

        private void UnsubscribeFromUmsEvents()
        {
            UmsInstance.Abort -= ums_Abort;
            UmsInstance.Closed -= ums_Closed;
            UmsInstance.EmergencyPowerOff -= ums_EmergencyPowerOff;
            UmsInstance.MessageReceived -= ums_MessageReceived;
            UmsInstance.Opened -= ums_Opened;
        }

        #endregion

        #region UMS Events

        private void ums_MessageReceived(object sender, UmsMessageReceivedEventArgs e)
        {
            UmsWaiter waiter = null;
            switch (e.Message.MessageType)
            {
                case UmsMessageType.Response:
                    _idleTimer.Restart();
                    // Response names are compared case-insensitively. "ok" is the acknowledgement;
                    // "complete", "error" and "aborted" are final results; "busy" asks the client
                    // to back off.
                    switch (e.Message.Name.ToLower())
                    {
                        case "complete":
                        case "error":
                        case "aborted":
                            lock (_waitersLock)
                            {
                                if (_waiters.TryGetValue(e.Message.MessageId, out waiter))
                                {
                                    waiter.MessageReceived(e.Message);
                                }
                            }
                            break;
                        case "busy":
                            lock (_waitersLock)
                            {
                                _waiters.TryGetValue(e.Message.MessageId, out waiter);
                            }
                            if (waiter != null)
                            {
                                // While the server reports busy and retries remain, this event
                                // handler sleeps for TimeBetweenRetries and then resends.
                                // Receiving other messages on the same thread is therefore delayed
                                // for that whole time. Once retries run out, the busy state is
                                // handed to the waiter, and WaitForResult turns it into
                                // InvalidOperationException.
                                if (waiter.RetryCount < RetryCount)
                                {
                                    waiter.AckReceived();
                                    waiter.StopTimers();
                                    Thread.Sleep(TimeBetweenRetries);
                                    waiter.SendMessage();
                                }
                                else
                                {
                                    waiter.BusyResponse(e.Message);
                                }

                            }
                            break;
                        case "ok":
                            lock (_waitersLock)
                            {
                                if (_waiters.TryGetValue(e.Message.MessageId, out waiter))
                                {
                                    waiter.AckReceived();
                                    // ETOC is taken as seconds and becomes the new wait timeout.
                                    // When it is zero or less, WorkingTimeout is used instead. For
                                    // example, ETOC 40 extends the wait to 40s.
                                    if (e.Message.ETOC > 0)
                                    {
                                        waiter.UpdateTimeout(TimeSpan.FromSeconds(e.Message.ETOC));
                                        // The event reports 10 here, not the ETOC value used for
                                        // the timeout on the line above.
                                        OnEtocUpdated(new EtocUpdatedEventArgs(10));
                                    }
                                    else
                                    {
                                        waiter.UpdateTimeout(WorkingTimeout);
                                        OnEtocUpdated(new EtocUpdatedEventArgs((int)WorkingTimeout.TotalSeconds));
                                    }                                    
                                }
                            }
                            break;
                        default:
                            _logger.Debug("Non-message flow type received: {0}", e.Message.Name);
                            break;
                    }
                    break;
                case UmsMessageType.Status:
                    // Notifications are dispatched off the receiving thread, so a slow subscriber
                    // cannot delay acknowledgements or results.
                    Task.Factory.StartNew(() => NotifyStatusListeners(e.Message));
                    break;
            }
        }

        private void ums_Opened(object sender, UmsOpenedEventArgs e)
        {
            OnOpened(e);
        }

        private void ums_EmergencyPowerOff(object sender, UmsEmergencyPowerOffEventArgs e)
        {
            OnEmergencyPowerOffReceived(e);
        }

        private void ums_Closed(object sender, UmsClosedEventArgs e)
        {
            lock (_waitersLock)
            {
                if (_waiters.Count > 0)
                {
                    _logger.Warn("Ums closed with waiters open");
                }
                // When the connection closes, every pending waiter is cancelled, so blocked
                // callers get OperationCanceledException instead of waiting for their timeouts.
                // The waiters stay in the table until each caller removes its own.
                foreach (var w in _waiters)
                {
                    w.Value.Cancel();
                }
            }
            OnClosed(e);
        }

        private void ums_Abort(object sender, UmsAbortEventArgs e)
        {
            OnAbortReceived(e);
        }
        #endregion

        #region IUms Implementation
        /// <summary>
        /// Creates the message.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="messageType">Type of the message.</param>
        /// <returns></returns>
        public IUmsMessage CreateMessage(string name, UmsMessageType messageType)
        {
            return UmsInstance.CreateMessage(name, messageType);
        }

        /// <summary>
        /// Creates the parameter.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="type">The type.</param>
        /// <param name="units">The units.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public IUmsMessageParameter CreateParameter(string name, string type, string units, object value)
        {
            return UmsInstance.CreateParameter(name, type, units, value);
        }

        /// <summary>
        /// Sends the message.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="method">The method.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        public IUmsMessage SendMessage(string service, string method, params IUmsMessageParameter[] parameters)
        {
            IUmsMessage message = CreateServiceMessage(service, method, parameters);
            return SendMessage(message);
        }

        /// <summary>
        /// Creates the service message.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="method">The method.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        private IUmsMessage CreateServiceMessage(string service, string method, IUmsMessageParameter[] parameters)
        {
            IUmsMessage message = CreateMessage(string.Format("{0}.{1}", service, method), UmsMessageType.Command);
            foreach (var parameter in parameters)
            {
                message.AddParameter(parameter);
            }
            return message;
        }

        /// <summary>
        /// Sends the message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        public IUmsMessage SendMessage(IUmsMessage message)
        {
            UmsWaiter waiter = null;
            // This always waits for a reply, whatever the command's attributes say. Use
            // SendOneWayMessage for fire-and-forget sends.
            waiter = SetupWaiting(message);
            waiter.SendMessage();
            WaitForResult(message, waiter);
            return waiter.ResultMessage;
        }

        /// <summary>
        /// Sends a one way message.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="method">The method.</param>
        /// <param name="parameters">The parameters.</param>
        public void SendOneWayMessage(string service, string method, params IUmsMessageParameter[] parameters)
        {
            IUmsMessage message = CreateServiceMessage(service, method, parameters);
            SendOneWayMessage(message);
        }


        /// <summary>
        /// Sends a one way message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void SendOneWayMessage(IUmsMessage message)
        {
            UmsInstance.SendMessage(message);
        }
        #endregion

        #region IDisposable Support

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Close runs before the event handlers are detached, so ums_Closed still
                    // cancels any pending waiters and raises Closed. The finalizer path does none
                    // of this.
                    Close();
                    if (_waiters != null)
                    {
                        _waiters.Clear();
                        // After Dispose the table is null, so any later send, receive or close
                        // callback that uses it throws NullReferenceException.
                        _waiters = null;
                    }
                    UnsubscribeFromUmsEvents();
                }
                _disposed = true;
            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="UmsInterceptor" /> class.
        /// </summary>
        ~UmsInterceptor()
        {
            Dispose(false);
        }

        /// <summary>
        /// Sends an Abort message.
        /// </summary>
        public void Abort()
        {
            SendAbort();
        }

        /// <summary>
        /// Sends an EmergencyPowerOff message.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="name">The name.</param>
        public void EmergencyPowerOff(int level, string name)
        {
            SendEmergencyPowerOff(level, name);
        }

        /// <summary>
        /// Cleanup. Closes UMS and releases all non-managed resources.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Gets or sets the name of the host.
        /// </summary>
        /// <value>The name of the host.</value>
        /// <exception cref="System.InvalidOperationException"></exception>
        public string HostName
        {
            get { return UmsInstance.HostName; }
            // The connection settings come from the wrapped IUms and are read-only here.
            set { throw new System.InvalidOperationException(); }
        }

        /// <summary>
        /// Gets or sets the host port.
        /// </summary>
        /// <value>The host port.</value>
        /// <exception cref="System.InvalidOperationException"></exception>
        public string HostPort
        {
            get { return UmsInstance.HostPort; }
            set { throw new System.InvalidOperationException(); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is open.
        /// </summary>
        /// <value><c>true</c> if this instance is open; otherwise, <c>false</c>.</value>
        public bool IsOpen { get { return UmsInstance.IsOpened; } }

        /// <summary>
        /// Gets or sets the type of the media.
        /// </summary>
        /// <value>The type of the media.</value>
        /// <exception cref="System.InvalidOperationException"></exception>
        public string MediaType
        {
            get { return UmsInstance.MediaType; }
            set { throw new System.InvalidOperationException(); }
        }

        /// <summary>
        /// Gets or sets the type of the serializer.
        /// </summary>
        /// <value>The type of the serializer.</value>
        /// <exception cref="System.InvalidOperationException"></exception>
        public string SerializerType
        {
            get { return UmsInstance.SerializerType; }
            set { throw new System.InvalidOperationException(); }
        }

        private System.Diagnostics.Stopwatch _idleTimer = new Stopwatch();
        private Dictionary<string, object> Properties = new Dictionary<string, object>();
        public void AddProperty(string name, object value)
        {
            // This adds or replaces a property by name. The value is sent with every later
            // intercepted request.
            Properties[name] = value;
        }
    }
}
