// Stand-in for the local TRS GUI (contracts in 005 TRSClient): receives test info, scans and
// messages over duplex NetTcp and answers through the caller's callback channel.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using TALSADEX.DataContracts;
using TALSADEX.TRS.Client.TRSClient;

namespace TrsServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class GuiStandIn : ITestInfoService, IOperatorInterface, EPStatus
    {
        private readonly Store _store;
        private readonly TrsStandIn _trs;
        private readonly List<ITestInfoServiceCallback> _subscribers = new List<ITestInfoServiceCallback>();

        public GuiStandIn(Store store)
        {
            _store = store;
            _trs = new TrsStandIn(store);
        }

        /// <summary>
        /// Records the action and answers through NotifyAction with the result the TRS stand-in
        /// computes for it; other actions are answered as received.
        /// </summary>
        public void ProcessTestInfo(RequestedAction requestedAction, string sessionId)
        {
            lock (_store)
            {
                _store.TestInfos.Add(new KeyValuePair<string, RequestedAction>(sessionId, requestedAction));
            }
            ActionResult result;
            switch (requestedAction)
            {
                case BarcodeRequestedAction barcode: result = _trs.GenerateBarcode(barcode); break;
                case ConverterRequestedAction converter: result = _trs.ConvertFile(converter); break;
                case PrismVerifySNPNAction verify: result = _trs.PrismVerifySNPN(verify); break;
                case PrismRequestedAction prism: result = _trs.SendToPrism(prism); break;
                case DragonRequestedAction dragon: result = _trs.SendToDragon(dragon); break;
                case EmailRequestedAction email: result = _trs.SendEmail(email); break;
                default:
                    result = new ActionResult
                    {
                        StartTime = DateTime.Now,
                        EndTime = DateTime.Now,
                        RequestedAction = requestedAction,
                        Result = TestResult.Pass,
                        ResultMessage = $"{requestedAction.GetType().Name} received for session {sessionId}",
                        Data = string.Empty
                    };
                    break;
            }
            OperationContext.Current.GetCallbackChannel<ITestInfoServiceCallback>().NotifyAction(result);
        }

        /// <summary>
        /// "name=value" parts separated by ';' are stored under their names, any other part under
        /// "Barcode". Subscribers waiting for data entry are notified.
        /// </summary>
        public void ProcessScannedData(string barcodeData)
        {
            lock (_store)
            {
                foreach (var part in barcodeData.Split(';').Where(p => p.Length > 0))
                {
                    var pair = part.Split(new[] { '=' }, 2);
                    _store.Scans[pair.Length == 2 ? pair[0] : "Barcode"] = pair[pair.Length - 1];
                }
            }
            NotifySubscribers();
        }

        private void NotifySubscribers()
        {
            List<ITestInfoServiceCallback> subscribers;
            Dictionary<string, string> scans;
            lock (_store)
            {
                if (_store.Scans.Count == 0)
                {
                    return;
                }
                scans = new Dictionary<string, string>(_store.Scans);
                subscribers = _subscribers.ToList();
                _subscribers.Clear();
            }
            foreach (var subscriber in subscribers)
            {
                try
                {
                    subscriber.NotifyScan(scans);
                }
                catch (Exception)
                {
                    // A subscriber that has gone away is dropped.
                }
            }
        }

        public void SubscribeToDataEntry(string keyName)
        {
            lock (_store)
            {
                _subscribers.Add(OperationContext.Current.GetCallbackChannel<ITestInfoServiceCallback>());
            }
            NotifySubscribers();
        }

        public void UnsubscribeFromDataEntry(string keyName)
        {
            lock (_store)
            {
                _subscribers.Remove(OperationContext.Current.GetCallbackChannel<ITestInfoServiceCallback>());
            }
        }

        public void SetParseProfile(string parseProfilePath)
        {
            lock (_store)
            {
                _store.ParseProfile = parseProfilePath;
            }
        }

        public Dictionary<string, string> GetStoredScanData()
        {
            lock (_store)
            {
                return new Dictionary<string, string>(_store.Scans);
            }
        }

        public bool IsAlive()
        {
            return true;
        }

        public void MoveWindowToFront()
        {
        }

        public void ReportMessage(string message)
        {
            lock (_store)
            {
                _store.Messages.Add(message);
            }
        }

        public void LogMessage(string level, string message)
        {
            lock (_store)
            {
                _store.Messages.Add(level + ": " + message);
            }
        }

        public void Handshake(string caller)
        {
            OperationContext.Current.GetCallbackChannel<IOperatorInterfaceCallback>().CallMethod("Handshake", caller);
        }

        public void MenuCommand(string command)
        {
            lock (_store)
            {
                _store.Messages.Add("Menu: " + command);
            }
        }

        public ServiceStatus GetServiceStatus()
        {
            return new ServiceStatus { Message = "TRS GUI stand-in running", StatValues = _store.Counts() };
        }
    }
}
