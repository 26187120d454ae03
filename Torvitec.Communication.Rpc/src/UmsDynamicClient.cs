using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.Logging;

namespace Torvitec.Communication.Rpc
{
    public class UmsDynamicClient : DynamicObject, IUmsClient
    {
        private static ILogger _logger = GetLogger();
        private static object _waitersLock = new object();
        private static object _statusDelegatesLock = new object();

        private static ILogger GetLogger()
        {
            FusionLogManager.Changed += fusionLogFactory => _logger = fusionLogFactory.GetLogger();
            return _logger;
        }

        /// <summary>
        /// Gets or sets the ums instance.
        /// </summary>
        public IUms UmsInstance { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating if the client should close itself after responses.
        /// </summary>
        public bool CloseOnIdle { get; set; }

        private Dictionary<String, UmsWaiter> _waiters = new Dictionary<String, UmsWaiter>();
        private Dictionary<String, HashSet<Delegate>> StatusDelegates = new Dictionary<string, HashSet<Delegate>>();
        private Dictionary<String, Object> Properties = new Dictionary<string, object>();

        /// <summary>
        /// Initializes a new instance of the <see cref="UmsDynamicClient" /> class.
        /// </summary>
        /// <param name="umsInstance">The ums instance to use to communicate.</param>
        public UmsDynamicClient(IUms umsInstance)
        {
            CloseTimeout = TimeSpan.FromSeconds(15);
            OpenTimeout = TimeSpan.FromSeconds(15);
            SendTimeout = TimeSpan.FromSeconds(15);
            TimeBetweenRetries = TimeSpan.FromSeconds(15);
            WorkingTimeout = TimeSpan.FromSeconds(15);

            UmsInstance = umsInstance;

            SubscribeToUms();
        }
        private Stopwatch _idleTimer = new Stopwatch();

        /// <summary>
        /// Occurs when the ETOC is updated.
        /// </summary>
        public event EventHandler<EtocUpdatedEventArgs> EtocUpdated;

        /// <summary>
        /// Occurs when the connection aborts.
        /// </summary>
        public event EventHandler<UmsAbortEventArgs> AbortReceived;

        /// <summary>
        /// Occurs when an emergency power off is received.
        /// </summary>
        public event EventHandler<UmsEmergencyPowerOffEventArgs> EmergencyPowerOffReceived;

        /// <summary>
        /// Called when the ums instances opens.
        /// </summary>
        /// <param name="e">The <see cref="UmsOpenedEventArgs" /> instance containing the event data.</param>
        public void OnOpened(UmsOpenedEventArgs e)
        {
            var ev = Opened;
            if (ev != null)
            {
                ev(this, e);
            }
        }

        /// <summary>
        /// Called when the ums instance been closed.
        /// </summary>
        /// <param name="e">The <see cref="UmsClosedEventArgs" /> instance containing the event data.</param>
        public void OnClosed(UmsClosedEventArgs e)
        {
            var ev = Closed;
            if (ev != null)
            {
                ev(this, e);
            }
        }

        /// <summary>
        /// Called when the ETOC been updated.
        /// </summary>
        /// <param name="e">The <see cref="EtocUpdatedEventArgs" /> instance containing the event data.</param>
        public void OnEtocUpdated(EtocUpdatedEventArgs e)
        {
            var ev = EtocUpdated;
            if (ev != null)
            {
                ev(this, e);
            }
        }

        /// <summary>
        /// Called when an abort has been received.
        /// </summary>
        /// <param name="e">The <see cref="UmsAbortEventArgs" /> instance containing the event data.</param>
        public void OnAbortReceived(UmsAbortEventArgs e)
        {
            var ev = AbortReceived;
            if (ev != null)
            {
                ev(this, e);
            }
        }

        /// <summary>
        /// Called when an emergency power off been received.
        /// </summary>
        /// <param name="e">The <see cref="UmsEmergencyPowerOffEventArgs" /> instance containing the event data.</param>
        public void OnEmergencyPowerOffReceived(UmsEmergencyPowerOffEventArgs e)
        {
            var ev = EmergencyPowerOffReceived;
            if (ev != null)
            {
                ev(this, e);
            }
        }

        private void SubscribeToUms()
        {
            UmsInstance.Abort += UmsInstance_Abort;
            UmsInstance.Closed += UmsInstance_Closed;
            UmsInstance.EmergencyPowerOff += UmsInstance_EmergencyPowerOff;
            UmsInstance.MessageReceived += UmsInstance_MessageReceived;
            UmsInstance.Opened += UmsInstance_Opened;
        }

        private void UmsInstance_Opened(object sender, UmsOpenedEventArgs e)
        {
            OnOpened(e);
        }

        private void UmsInstance_MessageReceived(object sender, UmsMessageReceivedEventArgs e)
        {
            UmsWaiter waiter = null;
            switch (e.Message.MessageType)
            {
                case UmsMessageType.Response:
                    _idleTimer.Restart();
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
                                    if (e.Message.ETOC > 0)
                                    {
                                        waiter.UpdateTimeout(TimeSpan.FromSeconds(e.Message.ETOC));
                                        OnEtocUpdated(new EtocUpdatedEventArgs(e.Message.ETOC));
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
                    Task.Factory.StartNew(() => NotifyStatusListeners(e.Message));
                    break;
            }
        }

        private void UmsInstance_EmergencyPowerOff(object sender, UmsEmergencyPowerOffEventArgs e)
        {
            OnEmergencyPowerOffReceived(e);
        }

        private void UmsInstance_Closed(object sender, UmsClosedEventArgs e)
        {
            OnClosed(e);
        }

        private void UmsInstance_Abort(object sender, UmsAbortEventArgs e)
        {
            OnAbortReceived(e);
        }

        /// <summary>
        /// Forwards an invoked method on to the underlying UMS instance.
        /// </summary>
        /// <param name="binder">Information about the invoked member.</param>
        /// <param name="args">The arguments that get passed into the member.</param>
        /// <param name="result">The result from the operation.</param>
        /// <returns>
        /// <c>false</c> if the member doesn't exist, otherwise <c>true</c>.
        /// </returns>
        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            var handled = base.TryInvokeMember(binder, args, out result);
            if (!handled)
            {
                if (!HandleStatusSubscriptions(binder, args))
                {
                    _idleTimer.Restart();
                    var message = CreateMessage(binder, args);
                    var waiter = SendMessage(binder, message);
                    WaitForResult(message, waiter);
                    ParseResult(binder, waiter, out result);
                }

                CloseIfIdle();
                handled = true;
            }

            return handled;
        }

        private static void ParseResult(InvokeMemberBinder binder, UmsWaiter waiter, out object result)
        {
            result = null;
            if (binder.ReturnType != typeof(void))
            {
                var resultParameter = waiter.ResultMessage.Parameter("Result");

                if (resultParameter != null)
                {
                    result = resultParameter.Value;
                }
            }
        }

        private void WaitForResult(IUmsMessage message, UmsWaiter waiter)
        {
            if (waiter != null)
            {
                waiter.Wait();
                while (waiter.RetryCount < RetryCount
                       && waiter.State != UmsWaiterState.MessageReceived && waiter.State != UmsWaiterState.Canceled)
                {
                    Thread.Sleep(TimeBetweenRetries);
                    waiter.SendMessage();
                    waiter.Wait();
                }


                lock (_waitersLock)
                {
                    _waiters.Remove(message.MessageId);
                }

                if (waiter.State == UmsWaiterState.TimedOut)
                {
                    throw new TimeoutException();
                }

                if (waiter.State == UmsWaiterState.Canceled)
                {
                    throw new OperationCanceledException();
                }

                if (waiter.State == UmsWaiterState.Busy)
                {
                    throw new InvalidOperationException("Server was busy");
                }

                _logger.Debug("Result: " + waiter.ResultMessage.ToLog());
                if (waiter.ResultMessage.ParameterExists("Exception"))
                {
                    ThrowResponseException(waiter.ResultMessage);
                }
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        private static void ThrowResponseException(IUmsMessage iUmsMessage)
        {
            var ex = iUmsMessage.Parameter("Exception").Value as UmsException;
            if (ex == null)
            {
                _logger.Warn("Deserialized exception was null, creating an empty one with the xml of the message.");
                ex = new UmsException(iUmsMessage.ToLog());
            }
            throw new System.ServiceModel.FaultException(ex.Message);
        }

        private UmsWaiter SendMessage(InvokeMemberBinder binder, IUmsMessage message)
        {
            UmsWaiter waiter = null;
            if (binder.ReturnType != typeof(void))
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

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "It is a returned variable.")]
        private UmsWaiter SetupWaiting(IUmsMessage message)
        {
            var waiter = new UmsWaiter(UmsInstance, message, SendTimeout);
            lock (_waitersLock)
            {
                if (_waiters.ContainsKey(message.MessageId))
                {
                    _logger.Error("Duplicate MessageId - {0} |==========| {1}", message.ToLog(), _waiters[message.MessageId].Command.ToLog());
                }
                _waiters.Add(message.MessageId, waiter);
            }
            return waiter;
        }

        private IUmsMessage CreateMessage(InvokeMemberBinder binder, object[] args)
        {
            var message = UmsInstance.CreateMessage(binder.Name, UmsMessageType.Command);
            // ArgumentNames holds the names of the trailing named arguments only; positional
            // arguments before them go without a name.
            var unnamed = binder.CallInfo.ArgumentCount - binder.CallInfo.ArgumentNames.Count;
            for (int i = 0; i < binder.CallInfo.ArgumentCount; i++)
            {
                message.AddParameter(i < unnamed ? string.Empty : binder.CallInfo.ArgumentNames[i - unnamed], string.Empty, string.Empty, args[i]);
            }

            return message;
        }

        private bool HandleStatusSubscriptions(InvokeMemberBinder binder, object[] args)
        {
            bool result = false;
            if (binder.Name.StartsWith("add_"))
            {
                if (args.Length > 0)
                {
                    Delegate del = (Delegate)args[0];
                    this.AddSubscriber(binder.Name.Replace("add_", ""), del);
                }
                result = true;
            }
            else if (binder.Name.StartsWith("remove_"))
            {
                if (args.Length > 0)
                {
                    Delegate del = (Delegate)args[0];
                    this.RemoveSubscriber(binder.Name.Replace("remove_", ""), del);
                }
                result = true;
            }
            return result;
        }

        private void AddSubscriber(string statusName, Delegate d)
        {
            lock (_statusDelegatesLock)
            {
                if (StatusDelegates.ContainsKey(statusName))
                {
                    StatusDelegates[statusName].Add(d);
                }
                else
                {
                    StatusDelegates[statusName] = new HashSet<Delegate> { d };
                }
            }
        }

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

        private void CloseIfIdle()
        {
            if (CloseOnIdle)
            {
                lock (_waitersLock)
                {
                    if (_waiters.Count == 0)
                    {
                        Close();
                    }
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void NotifyStatusListeners(IUmsMessage statusMessage)
        {
            var todo = new HashSet<Delegate>();
            lock (_statusDelegatesLock)
            {
                if (StatusDelegates.ContainsKey(statusMessage.Name))
                {
                    todo = new HashSet<Delegate>(StatusDelegates[statusMessage.Name]);
                }
            }
            var parameters = new List<object>();
            var statusParameters = statusMessage.ParametersByName("Argument");
            foreach (var p in statusParameters)
            {
                try
                {
                    parameters.Add(p.Value);
                }
                catch (Exception ex)
                {
                    _logger.WarnException(ex, "Error adding parameter to status message");
                    parameters.Add(new object());
                }
            }
            Parallel.ForEach(todo, d => d.Method.Invoke(d.Target, parameters.ToArray()));
        }

        /// <summary>
        /// Sends the abort message to the remote connection and closes the connection.
        /// The message is not guaranteed to be received if the underlying transport doesn't support it.
        /// </summary>
        public void Abort()
        {
            var message = UmsInstance.CreateMessage("Abort", UmsMessageType.Command);
            UmsInstance.SendMessage(message);
            CloseIfIdle();
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            UmsInstance.Close();
        }

        /// <summary>
        /// Gets or sets the close timeout that is passed onto the UMS client.
        /// </summary>
        public TimeSpan CloseTimeout { get; set; }

        /// <summary>
        /// Occurs when the connections is closed.
        /// </summary>
        public event EventHandler<UmsClosedEventArgs> Closed;

        /// <summary>
        /// Creates an UMS flow message.
        /// </summary>
        /// <param name="name">The name of the message.</param>
        /// <param name="messageType">Type of the message.</param>
        /// <returns>
        /// A Flow Message.
        /// </returns>
        public IUmsMessage CreateMessage(string name, UmsMessageType messageType)
        {
            return UmsInstance.CreateMessage(name, messageType);
        }

        /// <summary>
        /// Creates an UMS flow parameter.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="type">The type of the parameter.</param>
        /// <param name="units">The units of the parameter.</param>
        /// <param name="value">The value of the parameter.</param>
        /// <returns>UMS flow parameter</returns>
        public IUmsMessageParameter CreateParameter(string name, string type, string units, object value)
        {
            return UmsInstance.CreateParameter(name, type, units, value);
        }

        /// <summary>
        /// Emergencies the power off.
        /// </summary>
        /// <param name="level">The EPO level.</param>
        /// <param name="name">The EPO reason.</param>
        public void EmergencyPowerOff(int level, string name)
        {
            var message = UmsInstance.CreateMessage("EmergencyPowerOff", UmsMessageType.Command);
            message.AddParameter("Level", "Integer", "", level);
            message.AddParameter("Name", "String", "", name);
            UmsInstance.SendMessage(message);
            CloseIfIdle();
        }

        /// <summary>
        /// Gets or sets the name of the ums host.
        /// </summary>
        public String HostName
        {
            get { return UmsInstance.HostName; }
            set { throw new InvalidOperationException("Cannot assign a Host Name"); }
        }

        /// <summary>
        /// Gets or sets the ums host port.
        /// </summary>
        public String HostPort
        {
            get { return UmsInstance.HostPort; }
            set { throw new InvalidOperationException("Cannot assign a Host Port"); }
        }

        /// <summary>
        /// Gets a value indicating whether this ums instance is open.
        /// </summary>
        public bool IsOpen { get { return UmsInstance.IsOpened; } }

        /// <summary>
        /// Gets or sets the type of the ums media.
        /// </summary>
        public String MediaType
        {
            get { return UmsInstance.MediaType; }
            set { throw new InvalidOperationException("Cannot assign a Media Type"); }
        }

        /// <summary>
        /// Opens this instance.
        /// </summary>
        public void Open()
        {
            UmsInstance.Open();
        }

        /// <summary>
        /// Gets or sets the timeout to use when opening the connection.
        /// </summary>
        public TimeSpan OpenTimeout { get; set; }

        /// <summary>
        /// Occurs when the connection opens.
        /// </summary>
        public event EventHandler<UmsOpenedEventArgs> Opened;

        /// <summary>
        /// Gets or sets the retry count.
        /// </summary>
        public int RetryCount { get; set; }

        /// <summary>
        /// Sends the message.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="method">The method.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>Response Flow.</returns>
        public IUmsMessage SendMessage(string service, string method, params IUmsMessageParameter[] parameters)
        {
            var message = UmsInstance.CreateMessage(string.Format("{0}.{1}", service, method), UmsMessageType.Command);

            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    message.AddParameter(parameter);
                }
            }

            return SendMessage(message);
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
            if (message == null)
            {
                throw new ArgumentNullException("message", "Cannot send null message");
            }
            UmsWaiter waiter = null;
            foreach (var prop in Properties)
            {
                message.AddParameter(prop.Key, "", "", prop.Value);
            }
            waiter = SetupWaiting(message);
            waiter.SendMessage();

            WaitForResult(message, waiter);
            return waiter.ResultMessage;
        }

        /// <summary>
        /// Sends a one-way message.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="method">The method.</param>
        /// <param name="parameters">The parameters.</param>
        public void SendOneWayMessage(string service, string method, params IUmsMessageParameter[] parameters)
        {
            var message = UmsInstance.CreateMessage(string.Format("{0}.{1}", service, method), UmsMessageType.Command);

            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    message.AddParameter(parameter);
                }
            }

            SendOneWayMessage(message);
        }

        /// <summary>
        /// Sends a one-way message.
        /// </summary>
        /// <param name="message">The message to send.</param>
        public void SendOneWayMessage(IUmsMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message", "Cannot send null message");
            }
            foreach (var prop in Properties)
            {
                message.AddParameter(prop.Key, "", "", prop.Value);
            }
            UmsInstance.SendMessage(message);
        }

        /// <summary>
        /// Gets or sets the send timeout.
        /// </summary>
        public TimeSpan SendTimeout { get; set; }

        /// <summary>
        /// Gets or sets the type of the serializer.
        /// The valid values could be any registered serializer.
        /// </summary>
        public string SerializerType
        {
            get { return UmsInstance.SerializerType; }
            set { throw new InvalidOperationException("Cannot assign a new serializer"); }
        }

        /// <summary>
        /// Gets or sets the time between retries.
        /// </summary>
        public TimeSpan TimeBetweenRetries { get; set; }

        /// <summary>
        /// Gets or sets the working timeout.
        /// </summary>
        public TimeSpan WorkingTimeout { get; set; }

        /// <summary>
        /// Add Message Property
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void AddProperty(string name, Object value)
        {
            Properties[name] = value;
        }
    }
}
