/*
 * Exposes handler objects as remotely callable commands over an IUms message channel. Registration
 * methods fill name-keyed tables of reflected operations and raw handlers, and wire the handlers'
 * events so that status, ETOC and emergency-power-off notifications become outgoing messages. When
 * a Command message arrives, its name is looked up and the call runs on a thread-pool task that
 * answers with Complete, Busy or Error. A reflected call is also acknowledged and gets its message
 * parameters matched to method parameters by name. Each running call gets its own
 * SynchronizationContext, recorded against the incoming message under a lock, so ETOC updates
 * raised during the call can be answered against that request. Abort and emergency-power-off
 * notifications from the channel are passed to the registered contract handlers in turn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Torvitec.Logging;

namespace Torvitec.Communication.Rpc
{
    public class UmsRpcHost : IUmsRpcHost
    {
        /// <summary>
        /// Set through GetLogger, which also hooks FusionLogManager.Changed, so this static field
        /// is reassigned each time the log manager raises Changed.
        /// </summary>
        static ILogger _logger = GetLogger();
        private IUms _umsHost;
        /// <summary>
        /// Static, so a single lock is shared by every host in the process; it guards only the adds
        /// to and removes from _taskMessageLookup.
        /// </summary>
        private static object _taskMessageLock = new object();
        /// <summary>
        /// Command name to reflected operation. It is consulted before _rawHandlers, so an
        /// operation hides a raw handler registered under the same name.
        /// </summary>
        private Dictionary<string, UmsOperation> _operationMap = new Dictionary<string, UmsOperation>();
        /// <summary>
        /// Command name to raw handler. A later registration under the same name replaces the
        /// earlier one.
        /// </summary>
        private Dictionary<string, IUmsRawHandler> _rawHandlers = new Dictionary<string, IUmsRawHandler>();
        /// <summary>
        /// Contract handlers keyed by their Name, or by their type's full name when Name is null;
        /// these are the handlers told about Abort and EmergencyPowerOff.
        /// </summary>
        private Dictionary<string, IUmsContractHandler> _umsContractHandlers = new Dictionary<string, IUmsContractHandler>();
        private Dictionary<UmsContractImplementation, bool> _busyStatus = new Dictionary<UmsContractImplementation, bool>();

        /// <summary>
        /// Maps the SynchronizationContext installed for one running call to the message that
        /// started it; entries exist only while the call runs, and ETOC updates use them to find
        /// their request.
        /// </summary>
        private Dictionary<SynchronizationContext, IUmsMessage> _taskMessageLookup =
            new Dictionary<SynchronizationContext, IUmsMessage>();

        /// <summary>
        /// Runs during static initialization. The Changed subscription lasts for the process, and
        /// each later Changed event overwrites _logger for every instance.
        /// </summary>
        private static ILogger GetLogger()
        {
            FusionLogManager.Changed += l => { _logger = l.GetLogger(); };
            
            return _logger;
        }

        /// <summary>
        /// Contract handlers whose EtocUpdated, EpoDetected and NotifyStatus events are already
        /// hooked, so registering a handler for several contracts subscribes it only once.
        /// </summary>
        private HashSet<IUmsContractHandler> _subscribedHandlers = new HashSet<IUmsContractHandler>();
        /// <summary>
        /// The handlers exported from each composed assembly, kept so that UnregisterForContracts
        /// can undo exactly what RegisterForContracts added.
        /// </summary>
        private Dictionary<Assembly, List<IUmsContractHandler>> _assemblyHandlers = new Dictionary<Assembly, List<IUmsContractHandler>>();

        /// <summary>
        /// Read only by CheckRunIfBusy, and only for operations that are not marked to run while
        /// busy.
        /// </summary>
        public bool GlobalBusy { get; set; }

        /// <summary>
        /// Static and shared by all hosts; it hands out the handler-host objects that
        /// AddAttributedEvents binds to attributed contract events.
        /// </summary>
        static EventHandlerFactory eventFactory = new EventHandlerFactory("UmsRpcEventFactory");

        public UmsRpcHost(IUms umsHost)
        {
            _umsHost = umsHost;
            // The channel events are hooked at construction, before Open, and nothing in this
            // class unhooks them again.
            SubscribeToUms();
        }

        #region Open and Close

        private void SubscribeToUms()
        {
            _umsHost.Abort += UmsHost_Abort;
            _umsHost.Closed += UmsHost_Closed;
            _umsHost.EmergencyPowerOff += UmsHost_EmergencyPowerOff;
            _umsHost.MessageReceived += UmsHost_MessageReceived;
            _umsHost.Opened += UmsHost_Opened;
        }

        /// <summary>
        /// Only forwards to the channel. Commands are dispatched solely through the MessageReceived
        /// event hooked in the constructor.
        /// </summary>
        public void Open()
        {
            _umsHost.Open();
        }

        public void Close()
        {
            _umsHost.Close();
        }

        public IUms Host
        {
            get { return _umsHost; }
        }

        #endregion

        private void UmsHost_Opened(object sender, UmsOpenedEventArgs e)
        {
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exceptions are sent back to sender")]
        private void UmsHost_MessageReceived(object sender, UmsMessageReceivedEventArgs e)
        {
            UmsOperation operationToCall = null;
            // Message name and type come from the channel's message; only the Command type is
            // handled below.
            var messageType = e.Message.MessageType;

            // Messages of any other type are ignored without a reply.
            if (messageType == Communication.UmsMessageType.Command)
            {
                // The try covers only the synchronous lookup and the start of the call.
                // InvokeMethod and InvokeRawMethod return once their task is started and send
                // their own replies, so failures inside the call never reach this catch.
                try
                {
                    //
                    //  Get the known commands message
                    //
                    if (e.Message.Name.Equals("GetKnownCommands", StringComparison.OrdinalIgnoreCase))
                    {
                        // Operation names come first, then raw handler names; a name present in
                        // both tables appears twice in the reply.
                        var commands = _operationMap.Keys.ToList();
                        commands.AddRange(_rawHandlers.Keys.ToList());
                        var response = _umsHost.CreateResponseMessage(e.Message);
                        response.Name = "Complete";
                        response.AddParameter("Commands", "", "", commands);
                        _umsHost.SendMessage(response);
                        return;
                    }
                    //
                    //  Get the operation
                    //
                    if (!_operationMap.TryGetValue(e.Message.Name, out operationToCall))
                    {
                        IUmsRawHandler rawHandler;

                        // Reached only when no operation has this name, so raw handlers serve the
                        // names the operation map does not claim.
                        if (!_rawHandlers.TryGetValue(e.Message.Name, out rawHandler))
                        {
                            // Caught below and returned to the sender as an Error reply naming the
                            // unknown command.
                            throw new UnknownCommandException(e.Message.Name);
                        }

                        // The raw path sends no OK acknowledgement; the handler fills in the
                        // response itself.
                        InvokeRawMethod(e.Message, rawHandler);
                    }
                    else
                    {
                        _logger.Debug("Invoking method '{0}'", e.Message.Name);
                        InvokeMethod(e.Message, operationToCall);
                    }
                }
                catch (Exception ex)
                {
                    //
                    //  Send back error
                    //
                    _logger.Error("Error in message received event: " + ex);
                    // Replies with an Error message built from the exception, addressed as a
                    // response to the incoming command.
                    SendException(e.Message, ex);
                }
            }
        }

        void contractHandler_NotifyStatus(object sender, NotifyStatusEventArgs e)
        {
            SendStatus(e);
        }

        void contractHandler_EtocUpdated(object sender, EtocUpdatedEventArgs e)
        {
            //Get the corresponding message
            IUmsMessage source;
            // e.Context must be the SynchronizationContext that InvokeMethod or InvokeRawMethod
            // installed for the call; an update raised with any other context, or after the call
            // has finished, is only logged.
            if (e.Context == null || !_taskMessageLookup.TryGetValue(e.Context, out source))
            {
                _logger.Warn("Got an etoc update for a message that is not running");
                return;
            }
            // The update goes out as another OK response to the original request, carrying the new
            // ETOC value.
            var newMesssage = _umsHost.CreateResponseMessage(source);
            newMesssage.ETOC = e.ETOC;
            newMesssage.Name = "OK";
            _umsHost.SendMessage(newMesssage);
        }

        void contractHandler_EpoDetected(object sender, UmsEmergencyPowerOffEventArgs e)
        {
            SendEPO(e);
        }


        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void SendEPO(UmsEmergencyPowerOffEventArgs e)
        {
            // Sent on a thread-pool task, so the raising handler does not wait for the channel.
            Task.Factory.StartNew(() =>
                {
                    try
                    {
                        //
                        //  Compose message
                        //
                        var message = _umsHost.CreateMessage("EmergencyPowerOff", Communication.UmsMessageType.Command);
                        // The level reported by the handler is carried as the only parameter of an
                        // outgoing EmergencyPowerOff command.
                        message.AddParameter("Level", "int", "", e.Level);
                        _logger.Debug("Sending EPO message {0}", message.ToLog());
                        _umsHost.SendMessage(message);
                    }
                    catch (Exception ex)
                    {
                        _logger.ErrorException(ex, "Error sending EPO message");
                    }

                    _logger.Debug("Event {0} received with arguments", e.Name);
                }).ContinueWith(
                    task =>
                    {
                        // The body already catches its own exceptions, so this continuation logs
                        // only what escapes outside the try, such as a failure in the final Debug
                        // call.
                        if (task.Exception != null)
                            _logger.ErrorException(task.Exception, "Error in contract event handler");
                    });
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void SendStatus(NotifyStatusEventArgs e)
        {
            // Runs on a thread-pool task; the status message is named after the event and sent as
            // a Status type message.
            Task.Factory.StartNew(() =>
                {
                    try
                    {
                        //
                        //  Compose message
                        //
                        var message = _umsHost.CreateMessage(e.Name, Communication.UmsMessageType.Status);
                        //
                        //  Add event args parameters
                        //
                        foreach (var argumentObj in e.Parameters)
                        {
                            // A parameter that cannot be added is logged and skipped, so the
                            // message may carry fewer Argument entries than e.Parameters holds,
                            // and later values shift forward.
                            try
                            {
                                message.AddParameter("Argument", "", "", argumentObj);
                            }
                            catch (Exception ex)
                            {
                                _logger.ErrorException(ex, "Error adding parameter to status message");
                            }
                        }
                        _logger.Debug("Sending status message {0}", message.ToLog());
                        _umsHost.SendMessage(message);
                    }
                    catch (Exception ex)
                    {
                        _logger.ErrorException(ex, "Error sending status message");
                    }

                    _logger.Debug("Event {0} received with arguments", e.Name);
                }).ContinueWith(
                    task =>
                    {
                        if (task.Exception != null)
                            _logger.ErrorException(task.Exception, "Error in contract event handler");
                    });
        }

        /// <summary>
        /// Returns the runtime types in the same order as the values. A null element throws
        /// NullReferenceException because GetType is called on it.
        /// </summary>
        private static Type[] GetParameterTypes(Object[] parameters)
        {
            Type[] types = new Type[parameters.Length];

            for (int index = 0; index < types.Length; ++index)
            {
                types[index] = parameters[index].GetType();
            }

            return types;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private bool SendException(IUmsMessage command, Exception ex)
        {
            // Never throws: returns true when the Error reply was sent, and false when building or
            // sending it failed, which is only logged.
            try
            {
                var response = CreateExceptionResponse(command, ex);
                _umsHost.SendMessage(response);
                return true;
            }
            catch (Exception e)
            {
                _logger.ErrorException(e, "Error sending exception to client");
            }

            return false;
        }

        /// <summary>
        /// The reply carries the exception text as a String parameter named Error and a
        /// UmsException built from the exception as a second parameter named Exception.
        /// </summary>
        private IUmsMessage CreateExceptionResponse(IUmsMessage command, Exception ex)
        {
            _logger.Info("Creating exception response for command {0}", command.Name);
            var response = _umsHost.CreateResponseMessage(command);
            response.Name = "Error";
            response.AddParameter("Error", "String", "", ex.Message);
            var exception = new UmsException(ex);
            response.AddParameter("Exception", "", "", exception);
            return response;
        }

        private void AcknowledgeRequest(IUmsMessage message)
        {
            try
            {
                IUmsMessage response = _umsHost.CreateResponseMessage(message);
                response.Name = "OK";
                // A fixed ETOC value of 10 is sent with every acknowledgement, including the
                // repeated ones sent while a long call is running.
                response.ETOC = 10;
                _umsHost.SendMessage(response);
            }
            catch (Exception e)
            {
                _logger.Error("Error sending acknowledge to client: " + e);
                // Rethrown so that InvokeMethod's outer catch turns a failed acknowledgement into
                // an Error reply instead of running the method.
                throw;
            }
        }

        /// <summary>
        /// Takes the parameter values in the order the message holds them and ignores their names.
        /// </summary>
        private static object[] GetParameters(IUmsMessage iUmsMessage)
        {
            ICollection<IUmsMessageParameter> iUmsParams = iUmsMessage.Parameters;
            var paramList = new List<object>();
            foreach (var param in iUmsParams)
            {
                paramList.Add(param.Value);
            }

            return paramList.ToArray();
        }

        /// <summary>
        /// Builds the argument array in method-parameter order by matching message parameters by
        /// name. A missing value is only allowed for out or ref parameters, which receive
        /// DefaultValue, or null without one. Any other missing input throws ArgumentNullException,
        /// naming that parameter.
        /// </summary>
        private static object[] GetParameters(IUmsMessage message, MethodInfo method)
        {
            // The argument array is sized and filled by Position, so the result lines up with the
            // method signature whatever order the message sends its parameters in.
            ParameterInfo[] methodParams = method.GetParameters();
            object[] paramList = new object[methodParams.Length];

            //
            //  Load message parameters into list
            //
            var iUmsParams = message.Parameters.ToList();

            IUmsMessageParameter umsParam = null;

            foreach (var methodParam in methodParams)
            {
                //
                //  If the parameter is an input parameter, the value must be sent
                //  from the command.  Otherwise, the parameter is an output parameter
                //  and should receive default value.
                //
                _logger.Debug("Checking parameter: {0}{1}IsIn:{2}{1}IsOut:{3}{1}IsRetVal:{4}", 
                    methodParam.Name, Environment.NewLine, methodParam.IsIn, methodParam.IsOut, methodParam.IsRetval);
                // Matching is by parameter name. Example: for Foo(int a, out string b) and a
                // message holding a=5 and tag="x", a gets 5, b gets null, and tag is left over for
                // the context.
                umsParam = message.Parameter(methodParam.Name);

                if (umsParam != null)
                {
                    _logger.Trace("Input parameter: {0}", methodParam.Name);
                    paramList[methodParam.Position] = umsParam.Value;
                    // Removing the match keeps it from also being stored as a context property
                    // below.
                    iUmsParams.Remove(umsParam);
                    continue;
                }
                else if (methodParam.IsOut)
                {
                    _logger.Trace("Output parameter: {0}", methodParam.Name);
                    paramList[methodParam.Position] = methodParam.HasDefaultValue ? methodParam.DefaultValue : null;
                    continue;
                }

                // Covers ref parameters with no value in the message; they start at their default
                // value, or null when they have none.
                if (methodParam.ParameterType.IsByRef)
                {
                    _logger.Trace("Ref parameter: {0}", methodParam.Name);
                    paramList[methodParam.Position] = methodParam.HasDefaultValue ? methodParam.DefaultValue : null;
                    continue;
                }
                
                // A missing plain input parameter fails the whole call, which the caller turns
                // into an Error reply.
                throw new ArgumentNullException(methodParam.Name);
            }
            //
            //  Dump remaining input parms into context
            //
            foreach (var extraParam in iUmsParams)
            {
                _logger.Trace("Setting context parameter on Thread: {2}, ID: {0}, Name: {1}",
                              Context.Current.SenderId,
                              Context.Current.SenderName,
                              Thread.CurrentThread.ManagedThreadId.ToString());
                // Each leftover parameter becomes a property on Context.Current under its own
                // name. Because InvokeMethod calls this method twice, on two tasks, the properties
                // are set from both of them.
                Context.Current.SetProperty(extraParam.Name, extraParam.Value);
            }
            
            return paramList;
        }

        /// <summary>
        /// Same as the MethodInfo overload below, taking the method from the operation.
        /// </summary>
        private static void GenerateOutputParams(IUmsMessage message, UmsOperation operation, Object[] inputParams)
        {
            foreach (var param in operation.Method.GetParameters())
            {
                if (param.IsOut || param.ParameterType.IsByRef)
                {
                    _logger.Trace("Adding output or ref parameter: {0}", param.Name);
                    message.AddParameter(param.Name, param.ParameterType.ToString(), "", inputParams[param.Position]);
                }
            }
        }

        /// <summary>
        /// Called after the method has run: reflection writes out and ref results back into the
        /// argument array, and this copies them into the reply under their parameter names, with
        /// the parameter type's name as the type string.
        /// </summary>
        private static void GenerateOutputParams(IUmsMessage message, MethodInfo method, Object[] inputParams)
        {
            foreach (var param in method.GetParameters())
            {
                if (param.IsOut || param.ParameterType.IsByRef)
                {
                    _logger.Trace("Adding output or ref parameter: {0}", param.Name);
                    message.AddParameter(param.Name, param.ParameterType.ToString(), "", inputParams[param.Position]);
                }
            }
        }

        #region Status Messaging Methods

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void InvokeRawMethod(IUmsMessage message, IUmsRawHandler handler)
        {
            // The handler runs on a thread-pool task; the sender's id and name are set on
            // Context.Current first.
            Task.Factory.StartNew(() =>
                {
                    Context.Current.SenderId = message.SenderId;
                    Context.Current.SenderName = message.SenderName;
                    // A fresh SynchronizationContext for each call identifies this invocation, so
                    // ETOC updates raised by the handler can be matched back to this message.
                    SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
                    lock (_taskMessageLock)
                    {
                        _taskMessageLookup.Add(SynchronizationContext.Current, message);
                    }
                    // The response is created before the handler runs; the handler gets it by ref
                    // and may fill it in or replace it.
                    IUmsMessage response = _umsHost.CreateResponseMessage(message);

                    try
                    {
                        handler.Invoke(message, ref response);
                    }
                    catch (UmsBusyException umsbex)
                    {
                        _logger.WarnException(umsbex, "Handler(s) busy");
                        // A busy handler leaves the response as it was, apart from renaming it
                        // Busy.
                        response.Name = "Busy";
                    }
                    catch (Exception ex)
                    {
                        _logger.ErrorException(ex, "Invoking contract method threw exception");
                        // Any other failure replaces the whole response with an Error reply,
                        // discarding whatever the handler had put in it.
                        response = CreateExceptionResponse(message, ex);
                    }
                    finally
                    {
                        // Removed in finally so the lookup does not keep entries for calls that
                        // failed; ETOC updates arriving after this are only logged.
                        lock (_taskMessageLock)
                        {
                            _taskMessageLookup.Remove(SynchronizationContext.Current);
                        }
                    }

                    return response;
                }).ContinueWith(invokeContractTask =>
                    {
                        // The task faults only if something outside its inner try throws, such as
                        // creating the response; the sender then gets an Error reply instead.
                        if (invokeContractTask.Exception != null)
                        {
                            _logger.Info("Error in invoking task");
                            SendException(message, invokeContractTask.Exception.GetBaseException());
                            return;
                        }
                        try
                        {
                            _logger.Info("Sending contract response");
                            // Result is safe to read here because the faulted case returned above.
                            _umsHost.SendMessage(invokeContractTask.Result);
                        }
                        catch (Exception ex)
                        {
                            _logger.ErrorException(ex, "Sending contract response resulted in an exception");
                            SendException(message, ex);
                        }
                    })
               .ContinueWith(task =>
                   {
                       // Logs failures of the send continuation itself, for example when
                       // SendException or the logger throws.
                       if (task.Exception != null)
                           _logger.ErrorException(task.Exception, "Critical failure trying to send a response to sender");
                   });
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void InvokeMethod(IUmsMessage message, MethodInfo method, Object target, Boolean isOneWay, Boolean runIfBusy)
        {
            // Started before the task is queued, so the logged duration includes time waiting for
            // a thread-pool thread.
            var performance = Stopwatch.StartNew();

            Task.Factory.StartNew(() =>
                {
                    Context.Current.SenderId = message.SenderId;
                    Context.Current.SenderName = message.SenderName;
                    // A fresh SynchronizationContext identifies this call in _taskMessageLookup;
                    // ctx keeps a reference so the inner task can install the same one.
                    SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
                    var ctx = SynchronizationContext.Current;
                    lock (_taskMessageLock)
                    {
                        _taskMessageLookup.Add(SynchronizationContext.Current, message);
                    }

                    // Created up front so the Busy path can reuse it; the Error path replaces it.
                    IUmsMessage response = _umsHost.CreateResponseMessage(message);

                    // CheckRunIfBusy and the first GetParameters call run before any
                    // acknowledgement, so a missing input parameter produces an Error reply
                    // without an OK being sent first.
                    try
                    {
                        //
                        //  Check for run-if-busy
                        //
                        CheckRunIfBusy(runIfBusy, target);
                        //
                        //  Get the parameter list
                        //
                        var inputParams = GetParameters(message, method);
                        //
                        //  Invoke the request
                        //
                        Object result = null;
                        // One-way operations get no initial OK.
                        if (!isOneWay)
                        {
                            AcknowledgeRequest(message);
                        }

                        try
                        {
                            try
                            {
                                object[] parameters = null;
                                // The method runs on its own task so this task can keep
                                // acknowledging while it waits.
                                var invoke = Task.Factory.StartNew(() =>
                                                                       {
                                                                           // Installing the same context as the outer task lets
                                                                           // ETOC updates raised inside the method find this
                                                                           // request in _taskMessageLookup.
                                                                           SynchronizationContext.SetSynchronizationContext(ctx);
                                                                           Context.Current.SenderId = message.SenderId;
                                                                           Context.Current.SenderName = message.SenderName;
                                                                           // The arguments are built again on this thread so
                                                                           // the context properties from leftover message
                                                                           // parameters are set where the method runs; this
                                                                           // array, not inputParams, is the one that receives
                                                                           // out and ref results.
                                                                           parameters = GetParameters(message, method);
                                                                           // A method that throws is wrapped by reflection in
                                                                           // TargetInvocationException, which faults this task.
                                                                           result = method.Invoke(target, parameters);
                                                                       });

                                // Re-acknowledges about once a second until the call ends.
                                // Example: a call taking 3.5 seconds gets OKs after roughly 1, 2,
                                // 3 and 3.5 seconds, on top of the first one sent above.
                                while (!invoke.IsCanceled && !invoke.IsCompleted && !invoke.IsFaulted)
                                {
                                    // Wait(int) rethrows a faulted task's exception as an
                                    // AggregateException. It is unwrapped in the catch below.
                                    invoke.Wait(1000);
                                    // This OK is sent whether or not the operation is one-way.
                                    AcknowledgeRequest(message);
                                }
                                // Rethrows a faulted or cancelled call as an AggregateException,
                                // so the code below runs only after a successful call.
                                invoke.Wait();

                                //
                                //  Complete the response
                                //
                                if (invoke.IsCompleted)
                                {
                                    // Out and ref values are added to the same Complete reply
                                    // before the return value.
                                    response.Name = "Complete";
                                    _logger.Trace("Adding output parameters");
                                    GenerateOutputParams(response, method, parameters);
                                }
                            }
                            catch (AggregateException aex)
                            {
                                // Unwraps the task and reflection wrappers so the exception the
                                // method threw is the one handled next.
                                throw aex.InnerException.GetBaseException();
                            }
                            catch (TargetInvocationException tex)
                            {
                                Exception inner = tex.GetBaseException();
                                _logger.ErrorException(inner, "Error invoking '{0}'", method.Name);
                                throw inner;
                            }

                            // A void method or a null return adds no Result parameter.
                            if (result != null)
                            {
                                response.AddParameter("Result", "", "", result);
                            }
                        }
                        catch (UmsBusyException umsbex)
                        {
                            // Raised from the method itself after unwrapping; the reply becomes
                            // Busy and nothing else is added.
                            _logger.WarnException(umsbex, "Handler(s) busy");
                            response.Name = "Busy";
                        }
                        catch (Exception ex)
                        {
                            // The inner task's exceptions arrive unwrapped from above. A wrapped
                            // UmsBusyException becomes a "Busy" reply, and any other exception is
                            // rethrown to the outer handler, which sends an "Error" reply.
                            if (ex.InnerException != null)
                            {
                                if (ex.InnerException is UmsBusyException)
                                {
                                    _logger.Warn("Method returned busy: " + ex.InnerException);
                                    response.Name = "Busy";
                                }
                                else
                                {
                                    throw;
                                }
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                    catch (UmsBusyException umsbex)
                    {
                        // A UmsBusyException from CheckRunIfBusy, GetParameters or an
                        // acknowledgement also becomes a Busy reply.
                        _logger.WarnException(umsbex, "Handler(s) busy");
                        response.Name = "Busy";
                    }
                    catch (Exception ex)
                    {
                        // Replaces any partial response, including Complete parameters already
                        // added, with an Error reply.
                        _logger.ErrorException(ex, "Invoking contract method threw exception");
                        response = CreateExceptionResponse(message, ex);
                    }
                    finally
                    {
                        lock (_taskMessageLock)
                        {
                            // Cleared before the reply is sent, so ETOC updates arriving from now
                            // on are only logged.
                            _taskMessageLookup.Remove(SynchronizationContext.Current);
                        }
                    }

                    try
                    {
                        _logger.Info("Sending contract response");
                        _umsHost.SendMessage(response);
                    }
                    catch (Exception ex)
                    {
                        _logger.ErrorException(ex, "Sending contract response resulted in an exception");
                        // A failed send is followed by an attempt to send an Error reply for the
                        // same command.
                        SendException(message, ex);
                    }

                    _logger.Debug("Invoked '{0}' in {1}", message.Name, performance.Elapsed.ToString("G"));

                    // The returned response is the task's result; this method does not wait for
                    // it.
                    return response;
                });
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exceptions caught are sent back to sender")]
        private void InvokeMethod(IUmsMessage message, UmsOperation operation)
        {
            // Unpacks the registered operation; the target, one-way flag and run-if-busy flag all
            // come from how the operation was registered.
            InvokeMethod(message, operation.Method, operation.Target, operation.IsOneWay, operation.RunIfBusy);
        }

        #endregion

        private void CheckRunIfBusy(Boolean runIfBusy, Object handler)
        {
            // Operations marked to run while busy are never checked.
            if (runIfBusy)
            {
                return;
            }

            // The busy flags are looked at only while GlobalBusy is set.
            if (GlobalBusy)
            {
                foreach (var busyStatus in _busyStatus)
                {
                    var isBusy = busyStatus.Key.IsBusy;
                }
            }
        }

        #region EPO Methods

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void UmsHost_EmergencyPowerOff(object sender, UmsEmergencyPowerOffEventArgs e)
        {
            // One try surrounds the whole loop, so an exception from one handler ends it and the
            // handlers after it are not told.
            try
            {
                //
                //  First notify handlers
                //
                foreach (var contractHandler in _umsContractHandlers)
                {
                    // Each contract handler receives the level, state and name from the channel
                    // event.
                    contractHandler.Value.EmergencyStop(e.Level, e.State, e.Name);
                }
            }
            catch (Exception ex)
            {
                //
                //  Send back error
                //
                _logger.Error("Error in EPO received event: " + ex);
                // No incoming command exists here, so the Error reply is built against a newly
                // created EmergencyPowerOff command.
                SendException(Host.CreateMessage("EmergencyPowerOff", Communication.UmsMessageType.Command), ex);
            }
        }

        #endregion

        #region Open and Close Methods

        private void UmsHost_Closed(object sender, UmsClosedEventArgs e)
        {
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void UmsHost_Abort(object sender, UmsAbortEventArgs e)
        {
            // As with EPO, the first handler that throws stops the loop, and the rest are not
            // told.
            try
            {
                //
                //  Notify handlers
                //
                foreach (var contractHandler in _umsContractHandlers)
                {
                    contractHandler.Value.Abort();
                }
            }
            catch (Exception ex)
            {
                //
                //  Send back error
                //
                _logger.Error("Error in Abort received event: " + ex);
                // The Error reply answers the abort message carried by the event.
                SendException(e.Message, ex);
            }
        }

        #endregion

        #region Contract Handler Methods

        public void RegisterForContract(Object handler, Type contractType)
        {
            // Every public method of contractType is added; for an interface this also includes
            // property and event accessor methods. A name already in the map keeps its first
            // registration.
            AddMethods(handler, contractType);
            // Only events marked with UmsEventAttribute are forwarded as status messages.
            AddAttributedEvents(handler, contractType);
            // Handlers that do not implement IUmsContractHandler are skipped here, so their ETOC,
            // status and EPO events are not forwarded.
            SubscribeToContractHandlerEvents(handler);

            if (handler is IUmsContractHandler)
            {
                var contractHandler = handler as IUmsContractHandler;
                // The handler is keyed by its Name, or its type's full name when it has none. A
                // second handler with the same name is not added, but its events are still
                // subscribed above.
                string name = contractHandler.Name ?? handler.GetType().FullName;
                if (!_umsContractHandlers.ContainsKey(name))
                {
                    _umsContractHandlers.Add(name, contractHandler);
                }
            }
        }

        public void RegisterForAttributedMethods(Object handler, Type contractType)
        {
            // Only methods carrying UmsCommandAttribute, directly or inherited, become operations.
            // The handler is not added to _umsContractHandlers, so it is not told about Abort or
            // EmergencyPowerOff.
            AddAttributedMethods(handler, contractType);
            AddAttributedEvents(handler, contractType);
            SubscribeToContractHandlerEvents(handler);
        }

        /// <summary>
        /// Composes the assembly and registers every IUmsContractHandler it exports for each of its
        /// [UmsContract] interfaces.
        /// </summary>
        public void RegisterForContracts(Assembly handler)
        {
            // MEF composition creates the handler instances, so the registered objects are the
            // exported values of this catalog.
            var container = new CompositionContainer(new AssemblyCatalog(handler));
            var handlers = container.GetExportedValues<IUmsContractHandler>().ToList();
            foreach (var contractHandler in handlers)
            {
                // A handler implementing several UmsContract interfaces is registered once for
                // each of them; its events are still hooked only once.
                foreach (var contractType in GetContractTypes(contractHandler))
                {
                    RegisterForContract(contractHandler, contractType);
                }
            }
            // Registering the same assembly again overwrites the stored list, so only the latest
            // handlers are undone by UnregisterForContracts.
            _assemblyHandlers[handler] = handlers;
        }

        public void UnregisterForContracts(Assembly handler)
        {
            List<IUmsContractHandler> handlers;
            // An assembly that was never registered is ignored.
            if (_assemblyHandlers.TryGetValue(handler, out handlers))
            {
                foreach (var contractHandler in handlers)
                {
                    foreach (var contractType in GetContractTypes(contractHandler))
                    {
                        UnregisterForContract(contractHandler, contractType);
                    }
                }
                _assemblyHandlers.Remove(handler);
            }
        }

        private static IEnumerable<Type> GetContractTypes(IUmsContractHandler contractHandler)
        {
            // GetInterfaces returns every interface the type implements, including inherited ones,
            // but the attribute must be declared on the interface itself.
            return contractHandler.GetType().GetInterfaces().Where(i => i.IsDefined(typeof(UmsContractAttribute), false));
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void SubscribeToContractHandlerEvents(Object handler)
        {
            try
            {
                if (handler is IUmsContractHandler)
                {
                    var contractHandler = handler as IUmsContractHandler;
                    // Guards against hooking the same events twice, which would send each ETOC
                    // update, status or EPO twice.
                    if (!_subscribedHandlers.Contains(contractHandler))
                    {
                        //
                        //  Subscribe to general events
                        //
                        contractHandler.EtocUpdated += contractHandler_EtocUpdated;
                        contractHandler.EpoDetected += contractHandler_EpoDetected;
                        contractHandler.NotifyStatus += contractHandler_NotifyStatus;
                        _subscribedHandlers.Add(contractHandler);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure to subscribe is only logged; registration of the handler's operations
                // still stands.
                _logger.WarnException(ex, "Couldn't subscribe to handler events");
            }
        }

        #endregion

        #region UMS Message Methods

        public void RegisterForMessage(Object handler, String messageName, Delegate method)
        {
            // The operation is keyed by the UmsOperation's Name, and a name that is already
            // registered is left unchanged.
            AddMethod(method);
        }

        public void RegisterForRawMessage(string messageName, IUmsRawHandler handler)
        {
            // Whitespace-only names are rejected along with null and empty ones.
            if (String.IsNullOrWhiteSpace(messageName))
            {
                throw new InvalidOperationException("Cannot register for null or empty string");
            }

            if (handler == null)
            {
                throw new ArgumentNullException("handler", "Cannot add a null handler");
            }

            // Replaces any existing handler for this name; the replaced handler's events stay
            // hooked.
            _rawHandlers[messageName] = handler;
            // Raw handlers are not tracked in _subscribedHandlers, so each call here hooks these
            // events again.
            handler.EtocUpdated += contractHandler_EtocUpdated;
            handler.NotifyStatus += contractHandler_NotifyStatus;
            handler.EpoDetected += contractHandler_EpoDetected;
        }

        #endregion

        public void UnregisterForContract(Object handler, Type contractType)
        {
            // Removal is by name, so an entry with the same name that another handler registered
            // is removed too.
            RemoveMethods(handler, contractType);

            // Once none of its operations remain, the handler gets no more aborts or EPOs and its
            // ETOC, status and EPO events are no longer forwarded.
            var contractHandler = handler as IUmsContractHandler;
            // Target is compared by reference; the handler stays registered while any operation in
            // the map still points at it.
            if (contractHandler != null && !_operationMap.Values.Any(o => o.Target == handler))
            {
                string name = contractHandler.Name ?? handler.GetType().FullName;
                IUmsContractHandler registered;
                // Removed only if the entry under that name is this same handler, so another
                // handler sharing the name is kept.
                if (_umsContractHandlers.TryGetValue(name, out registered) && registered == contractHandler)
                {
                    _umsContractHandlers.Remove(name);
                }
                if (_subscribedHandlers.Remove(contractHandler))
                {
                    contractHandler.EtocUpdated -= contractHandler_EtocUpdated;
                    contractHandler.EpoDetected -= contractHandler_EpoDetected;
                    contractHandler.NotifyStatus -= contractHandler_NotifyStatus;
                }
            }
        }

        public void UnregisterForMessage(Object handler, String messageName)
        {
            // Only the operation map is affected; raw handlers are not removed here.
            RemoveMethod(messageName);
        }

        private void AddMethod(Delegate method)
        {
            var operation = new UmsOperation(method);
            // The first registration of a name wins; a duplicate is ignored without an error.
            if (!_operationMap.ContainsKey(operation.Name))
            {
                _operationMap.Add(operation.Name, new UmsOperation(method));
            }
        }

        private void AddMethods(Object handler, Type objectType)
        {
            // For an interface this lists only the methods it declares itself, not those of the
            // interfaces it extends.
            var methods = objectType.GetMethods();

            foreach (var method in methods)
            {
                var operation = new UmsOperation(handler, method);
                if (!_operationMap.ContainsKey(operation.Name))
                {
                    _operationMap.Add(operation.Name, operation);
                }
            }
        }

        private void AddAttributedMethods(Object handler, Type objectType)
        {
            var methods = objectType.GetMethods();

            foreach (var method in methods)
            {
                // The true argument includes attributes inherited from overridden base methods.
                var attribute = method.GetCustomAttributes(typeof(UmsCommandAttribute), true).FirstOrDefault() as UmsCommandAttribute;
                if (attribute != null)
                {
                    var operation = new UmsOperation(handler, method, attribute);
                    if (!_operationMap.ContainsKey(operation.Name))
                    {
                        _operationMap.Add(operation.Name, operation);
                    }
                }
            }
        }

        private void AddAttributedEvents(Object handler, Type objectType)
        {
            var events = objectType.GetEvents();

            foreach (var event_ in events)
            {
                // The attribute is looked up on the contract type's event; events without it are
                // not forwarded.
                var attribute = event_.GetCustomAttributes(typeof(UmsEventAttribute), true).FirstOrDefault();
                if (attribute != null)
                {
                    // The factory supplies a host object for this event; its CustomEventHandler
                    // method is bound to the handler's event.
                    var handlerHost = eventFactory.GetEventHandler(event_);
                    // Binding by name requires CustomEventHandler to match the event's delegate
                    // type, or CreateDelegate throws.
                    var customHandler = Delegate.CreateDelegate(event_.EventHandlerType, handlerHost, "CustomEventHandler");
                    event_.AddEventHandler(handler, customHandler);

                    var commonEvent = handlerHost.GetType().GetEvent("CommonEvent");
                    // ContractEventHandler is found by name through reflection, so renaming it or
                    // changing its signature breaks registration at run time.
                    var commonHandler = Delegate.CreateDelegate(commonEvent.EventHandlerType, this, "ContractEventHandler");
                    commonEvent.AddEventHandler(handlerHost, commonHandler);
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void ContractEventHandler(Type EventType, Object[] args)
        {
            // Runs on a thread-pool task; every exception is caught inside, so none escapes from
            // the task.
            Task.Factory.StartNew(() =>
                {
                    try
                    {
                        _logger.Debug(
                            "Got status message {0}", EventType.Name);
                        //
                        //  Compose message
                        //
                        var message = _umsHost.CreateMessage(EventType.Name, Communication.UmsMessageType.Status);
                        //
                        //  Add event args parameters
                        //
                        for (int index = 0; index < args.Length; ++index)
                        {
                            try
                            {
                                // Each event argument is added in order under the name Argument.
                                message.AddParameter("Argument", "", "", args[index]);
                            }
                            catch (Exception ex)
                            {
                                _logger.DebugException(ex, "Error adding parameter to status message");
                                // A failing argument is replaced by a placeholder object so later
                                // arguments keep their positions, unlike SendStatus, which drops
                                // them.
                                message.AddParameter("Argument", "", "", new Object());
                            }
                        }
                        _logger.Debug("Sending status message {0}", message.ToLog());
                        _umsHost.SendMessage(message);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("Error sending status message: {0}", ex.ToString());
                    }

                    _logger.Debug("Event {0} received with {1} arguments", EventType.Name, args.Length);
                });
        }

        private void RemoveMethods(Object handler, Type contractType)
        {
            // A null handler removes nothing.
            if (handler != null)
            {
                var methods = contractType.GetMethods();

                foreach (var method in methods)
                {
                    var operation = new UmsOperation(handler, method);
                    // A UmsOperation is built only to get the name that AddMethods used for the
                    // same handler and method.
                    _operationMap.Remove(operation.Name);
                }
            }
        }

        /// <summary>
        /// Removes by command name; an unknown name is ignored.
        /// </summary>
        private void RemoveMethod(String messageName)
        {
            _operationMap.Remove(messageName);
        }
    }
}
