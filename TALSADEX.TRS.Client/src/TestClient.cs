/*
 * Wraps WCF clients for three service endpoints: test info, status and operator interface. Each
 * client is built either from the stored name string, which the generated client constructors take
 * as an endpoint configuration name, or from a base named-pipe address with a fixed suffix
 * appended. Most calls open a fresh channel, make one request and abort it on failure. The waiting
 * methods reset a shared auto-reset handle, make a request, then block until a service callback on
 * this same instance stores a result and signals the handle, or until ReleaseSubscription signals
 * it. The operator client is cached and recreated when closed or faulted, and Dispose shuts it
 * down.
 */
using TALSADEX.Core.Models;
using TALSADEX.DataContracts;
using TALSADEX.DataContracts.Translate;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using ActionResult = TALSADEX.Core.Models.ActionResult;
using RequestedAction = TALSADEX.Core.Models.RequestedAction;
using TestResult = TALSADEX.Core.Models.TestResult;

namespace TALSADEX.TRS.Client
{
    /// <summary>
    /// Serves as the client and as the callback target for the duplex services, so requests and
    /// their answers pass through the same object.
    /// </summary>
    public class TestClient : EptsClientBase,
        TRSClient.ITestInfoServiceCallback,
        TRSClient.IOperatorInterfaceCallback,
        IDisposable
    {
        /// <summary>
        /// Wraps this instance and is passed to every duplex client, so service callbacks land on
        /// Notify, NotifyScan, NotifyAction and the other callback methods below.
        /// </summary>
        private readonly InstanceContext _context;

        /// <summary>
        /// Starts unsignaled; each Set releases one waiting thread, and the handle then resets by
        /// itself.
        /// </summary>
        private readonly EventWaitHandle _waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);


        private TRSClient.OperatorInterfaceClient _operatorInterfaceClient;
        /// <summary>
        /// Re-evaluated on every access: a null, closed or faulted client is replaced by a new one
        /// in the Created state, which Handshake opens before use.
        /// </summary>
        private TRSClient.OperatorInterfaceClient OperatorInterfaceClient
        {
            get
            {
                if (_operatorInterfaceClient == null
                    || _operatorInterfaceClient.State == CommunicationState.Closed
                    || _operatorInterfaceClient.State == CommunicationState.Faulted)
                    return _operatorInterfaceClient = GetOperatorClient(_context);
                return _operatorInterfaceClient;
            }
        }

        public TestClient(string address)
            : base(address)
        {
            _context = new InstanceContext(this);
        }

        public TestClient()
            : base("net.pipe://localhost/")
        {
            _context = new InstanceContext(this);
        }

        # region PROPERTIES

        /// <summary>
        /// Raised with a null sender by Notify and NotifyScan.
        /// </summary>
        public EventHandler CallbackEvent { get; set; }

        /// <summary>
        /// CallMethod forwards to this; when it is unset the callback does nothing.
        /// </summary>
        public Action<string, string> CallMethodAction { get; set; }

        /// <summary>
        /// When unset, IsSequenceRunning reports false.
        /// </summary>
        public Func<bool> IsSequenceRunningAction { get; set; }

        #endregion

        #region SERVICE CLIENTS

        private TRSClient.TestInfoServiceClient GetTestInfoServiceClient(InstanceContext context) =>
            !IsAddress
                ? new TRSClient.TestInfoServiceClient(context, NameOrAddress)
                : new TRSClient.TestInfoServiceClient(context,
                    new NetNamedPipeBinding(),
                    new EndpointAddress($"{NameOrAddress}EPServer"));

        /// <summary>
        /// Built without an InstanceContext, so no callbacks reach this instance through the status
        /// endpoint.
        /// </summary>
        private TRSClient.EPStatusClient GetEpStatusClient() =>
            !IsAddress
                ? new TRSClient.EPStatusClient(NameOrAddress)
                : new TRSClient.EPStatusClient(
                    new NetNamedPipeBinding(),
                    new EndpointAddress($"{NameOrAddress}EPStatus"));

        private TRSClient.OperatorInterfaceClient GetOperatorClient(InstanceContext context) =>
            !IsAddress
                ? new TRSClient.OperatorInterfaceClient(context, NameOrAddress)
                : new TRSClient.OperatorInterfaceClient(context,
                    new NetNamedPipeBinding(),
                    new EndpointAddress($"{NameOrAddress}EPOperator"));

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Failures are not rethrown: any exception becomes a Fail result with the full exception
        /// text in Data. It does not wait for NotifyAction, so Pass means only that the call
        /// reached the service.
        /// </summary>
        public ActionResult SendTestResults(RequestedAction requestedAction, string sessionId)
        {
            var retVal = new ActionResult
            {
                StartTime = DateTime.Now,
                RequestedAction = requestedAction
            };
            using (var serviceClient = GetTestInfoServiceClient(_context))
            {
                try
                {
                    serviceClient.Open();
                    serviceClient.ProcessTestInfo(requestedAction.ToRequestedAction(), sessionId);
                    retVal.Data = string.Empty;
                    retVal.Result = TestResult.Pass;
                    retVal.ResultMessage = "Action successfully received by TRS";
                }
                catch (Exception ex)
                {
                    // Disposing a WCF client calls Close, which throws on a faulted channel;
                    // aborting first lets the using block end without hiding the original
                    // exception.
                    serviceClient.Abort();
                    retVal.Data = ex.ToString();
                    retVal.Result = TestResult.Fail;
                    retVal.ResultMessage = ex.Message;
                }
            }
            return retVal;
        }

        public void ProcessScannedData(string data)
        {
            using (var serviceClient = GetTestInfoServiceClient(_context))
            {
                try
                {
                    serviceClient.Open();
                    serviceClient.ProcessScannedData(data);
                }
                catch (Exception)
                {
                    serviceClient.Abort();
                    throw;
                }
            }
        }

        public void SetDataEntryParseProfile(string parseProfilePath)
        {
            using (var serviceClient = GetTestInfoServiceClient(_context))
            {
                try
                {
                    serviceClient.Open();
                    serviceClient.SetParseProfile(parseProfilePath);
                }
                catch (Exception)
                {
                    serviceClient.Abort();
                    throw;
                }
            }
        }
        # endregion

        #region CALLBACK EVENT HANDLERS

        /// <summary>
        /// Only raises the event; it stores nothing and does not signal the wait handle, so a
        /// blocked waiter stays blocked.
        /// </summary>
        public void Notify()
        {
            CallbackEvent?.Invoke(null, EventArgs.Empty);
        }


        public void NotifyScan(Dictionary<string, string> data)
        {
            CallbackEvent?.Invoke(null, EventArgs.Empty);
            // A copy is kept, so clearing it in SubscribeAndWaitForScan leaves the caller's
            // dictionary untouched.
            ScanDataReturned = new Dictionary<string, string>(data);
            _waitHandle.Set();
        }

        /// <summary>
        /// Stores the converted result before signaling, so RequestActionAndWaitToActionResult
        /// reads it once woken.
        /// </summary>
        public void NotifyAction(DataContracts.ActionResult result)
        {
            ActionResult = result.ToActionResult();
            _waitHandle.Set();
        }
        public void CallMethod(string methodName, string parameter)
        {
            CallMethodAction?.Invoke(methodName, parameter);
        }

        public bool IsSequenceRunning()
        {
            return IsSequenceRunningAction != null && IsSequenceRunningAction.Invoke();
        }
        #endregion

        /// <summary>
        /// Blocks without a timeout until NotifyScan, NotifyAction or a ReleaseSubscription call
        /// from another thread signals the handle.
        /// </summary>
        public void SubscribeAndWaitToDataEntry()
        {
            var testInfoService = GetTestInfoServiceClient(_context);
            try
            {
                // Clears any signal left by an earlier callback; without this, WaitOne could
                // return at once.
                _waitHandle.Reset();
                testInfoService.Open();
                testInfoService.SubscribeToDataEntry("TRS");
                _waitHandle.WaitOne();
            }
            catch (Exception)
            {
                testInfoService.Abort();
                throw;
            }
            finally
            {
                testInfoService.Close();
            }
        }

        /// <summary>
        /// Returns null when the wait ends without stored scan data, for example after
        /// ReleaseSubscription or NotifyAction.
        /// </summary>
        public ScanData[] SubscribeAndWaitForScan()
        {
            var testInfoService = GetTestInfoServiceClient(_context);
            try
            {
                _waitHandle.Reset();
                testInfoService.Open();
                testInfoService.SubscribeToDataEntry("TRS");
                _waitHandle.WaitOne();
                // E.g. a stored entry "Serial" with value "A1" gives one ScanData with Name
                // "Serial" and ScannedValue "A1".
                return ScanDataReturned?.Select((scanSet) => new ScanData
                {
                    Name = scanSet.Key,
                    ScannedValue = scanSet.Value
                }).ToArray();
            }
            catch (Exception)
            {
                testInfoService.Abort();
                throw;
            }
            finally
            {
                // Runs after the array is built, so the next wait starts with an empty dictionary.
                ScanDataReturned?.Clear();
                testInfoService.Close();
            }
        }

        /// <summary>
        /// Returns whatever ActionResult holds when woken, which is null if the wait was ended by
        /// ReleaseSubscription or NotifyScan rather than NotifyAction.
        /// </summary>
        public ActionResult RequestActionAndWaitToActionResult(RequestedAction requestedAction, string sessionId)
        {
            var testInfoService = GetTestInfoServiceClient(_context);
            try
            {
                _waitHandle.Reset();
                testInfoService.Open();
                testInfoService.ProcessTestInfo(requestedAction.ToRequestedAction(), sessionId);
                _waitHandle.WaitOne();
                return ActionResult;
            }
            catch (Exception)
            {
                testInfoService.Abort();
                throw;
            }
            finally
            {
                // Cleared so a later request cannot return this result.
                ActionResult = null;
                testInfoService.Abort();
            }
        }

        /// <summary>
        /// Written by NotifyScan and read by SubscribeAndWaitForScan.
        /// </summary>
        private Dictionary<string, string> ScanDataReturned { get; set; }

        /// <summary>
        /// Written by NotifyAction and read by RequestActionAndWaitToActionResult.
        /// </summary>
        private ActionResult ActionResult { get; set; }

        /// <summary>
        /// Errors from the unsubscribe call are swallowed; the finally block always signals the
        /// handle, so a thread blocked in a waiting method is released either way.
        /// </summary>
        public void ReleaseSubscription()
        {
            var testInfoService = GetTestInfoServiceClient(_context);
            try
            {
                testInfoService.Open();
                testInfoService.UnsubscribeFromDataEntry(string.Empty);
            }
            catch (Exception)
            {
                testInfoService.Abort();
            }
            finally
            {
                testInfoService.Close();
                _waitHandle.Set();
            }
        }

        /// <summary>
        /// Subscribes with an empty string instead of "TRS" and returns at once without waiting for
        /// a callback.
        /// </summary>
        public void SubscribeToDataEntry()
        {
            var testInfoService = GetTestInfoServiceClient(_context);
            try
            {
                testInfoService.Open();
                testInfoService.SubscribeToDataEntry(string.Empty);
            }
            catch (Exception)
            {
                testInfoService.Abort();
                throw;
            }
        }

        public Dictionary<string, string> GetStoredScanData()
        {
            using (var serviceClient = GetTestInfoServiceClient(_context))
            {
                try
                {
                    serviceClient.Open();
                    return serviceClient.GetStoredScanData();
                }
                catch (Exception)
                {
                    serviceClient.Abort();
                    throw;
                }
            }
        }

        /// <summary>
        /// Same pairs as GetStoredScanData, in its enumeration order, as struct values.
        /// </summary>
        public ScanDataStruct[] GetStoredScanDataStruct()
        {
            return GetStoredScanData()
                .Select((scanSet) => new ScanDataStruct()
                {
                    Name = scanSet.Key,
                    ScannedValue = scanSet.Value
                }).ToArray();
        }

        /// <summary>
        /// Same projection as GetStoredScanDataStruct but into ScanData objects.
        /// </summary>
        public ScanData[] GetStoredScanDataClass()
        {
            return GetStoredScanData()
                .Select((scanSet) => new ScanData()
                {
                    Name = scanSet.Key,
                    ScannedValue = scanSet.Value
                }).ToArray();
        }

        /// <summary>
        /// Any failure, including an unreachable service, yields null rather than an exception.
        /// </summary>
        public string GetServiceStatus()
        {
            using (var serviceClient = GetEpStatusClient())
            {
                try
                {
                    serviceClient.Open();
                    return serviceClient.GetServiceStatus().Message;
                }
                catch (Exception)
                {
                    serviceClient.Abort();
                    return null;
                }
            }
        }

        /// <summary>
        /// Any failure yields false, so an unreachable service looks the same as one that is not
        /// alive.
        /// </summary>
        public bool IsAlive()
        {
            using (var serviceClient = GetEpStatusClient())
            {
                try
                {
                    serviceClient.Open();
                    return serviceClient.IsAlive();
                }
                catch (Exception)
                {
                    serviceClient.Abort();
                    return false;
                }
            }
        }
        public void ReportMessage(string message)
        {
            using (var serviceClient = GetTestInfoServiceClient(_context))
            {
                try
                {
                    serviceClient.Open();
                    serviceClient.ReportMessage(message);
                }
                catch (Exception)
                {
                    serviceClient.Abort();
                    throw;
                }
            }
        }
        public void LogMessage(string level, string message)
        {
            using (var serviceClient = GetTestInfoServiceClient(_context))
            {
                try
                {
                    serviceClient.Open();
                    serviceClient.LogMessage(level, message);
                }
                catch (Exception)
                {
                    serviceClient.Abort();
                    throw;
                }
            }
        }

        /// <summary>
        /// Uses the cached operator client; after an abort, the next property access builds a new
        /// client.
        /// </summary>
        public void Handshake(string caller)
        {
            try
            {
                if (OperatorInterfaceClient.State == CommunicationState.Created)
                    OperatorInterfaceClient.Open();
                OperatorInterfaceClient.Handshake(caller);
            }
            catch (Exception)
            {
                OperatorInterfaceClient.Abort();
                throw;
            }
        }

        /// <summary>
        /// Uses its own short-lived channel, not the cached operator client.
        /// </summary>
        public void MenuCommand(string command)
        {
            using (var serviceClient = GetOperatorClient(_context))
            {
                try
                {
                    serviceClient.Open();
                    serviceClient.MenuCommand(command);
                }
                catch (Exception)
                {
                    serviceClient.Abort();
                    throw;
                }
            }
        }

        /// <summary>
        /// The wait handle is disposed first. The getter may create a client just to close it.
        /// Close is skipped for a faulted client, and Abort runs whenever Close was skipped or
        /// threw.
        /// </summary>
        public void Dispose()
        {
            _waitHandle?.Dispose();
            var safeToClose = false;
            try
            {
                if (OperatorInterfaceClient.State != CommunicationState.Faulted)
                {
                    OperatorInterfaceClient.Close();
                    safeToClose = true;
                }
            }
            finally
            {
                if (!safeToClose)
                    OperatorInterfaceClient.Abort();
            }
        }
    }

    /// <summary>
    /// One scanned field as a name and value pair, built from the service's dictionary entries.
    /// </summary>
    public class ScanData
    {
        public string Name { get; set; }
        public string ScannedValue { get; set; }
    }
}
