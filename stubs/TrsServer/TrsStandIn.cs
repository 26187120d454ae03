// Stand-in for the TRS server: the TRS action service, the Prism and Fast services and the status
// endpoint (contracts in 005 TrsDomainService). Results are computed from the request and the
// Store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using TALSADEX.DataContracts;
using TALSADEX.DataContracts.Prism;
using TALSADEX.TRS.Client.TrsDomainService;

namespace TrsServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class TrsStandIn : ITrsService, IPrismService, IFastService, EPStatus
    {
        private readonly Store _store;

        public TrsStandIn(Store store)
        {
            _store = store;
        }

        private static ActionResult Result(RequestedAction request, TestResult result, string message, byte[] data = null)
        {
            return new ActionResult
            {
                StartTime = DateTime.Now,
                EndTime = DateTime.Now,
                RequestedAction = request,
                Result = result,
                ResultMessage = message,
                Data = string.Empty,
                DataStream = data
            };
        }

        private PrismUnit FindUnit(string partNumber, string serialNumber)
        {
            lock (_store)
            {
                return _store.Units.TryGetValue(Store.Key(partNumber, serialNumber), out var unit) ? unit : null;
            }
        }

        #region ITrsService

        public ActionResult GenerateBarcode(BarcodeRequestedAction barcodeRequestedAction)
        {
            return Result(barcodeRequestedAction, TestResult.Pass,
                $"{barcodeRequestedAction.BarcodeType} generated for '{barcodeRequestedAction.Text}'",
                Encoding.UTF8.GetBytes(barcodeRequestedAction.Text ?? string.Empty));
        }

        public ActionResult GenerateBarcodeToFile(BarcodeToFileAction barcodeToFileAction)
        {
            return GenerateBarcode(barcodeToFileAction);
        }

        public ActionResult GenerateRSSBarcode(RssBarcode rssBarcode)
        {
            return GenerateBarcode(rssBarcode);
        }

        public ActionResult ConvertFile(ConverterRequestedAction converterRequestedAction)
        {
            var original = converterRequestedAction.OriginalFileContent ?? new byte[0];
            var converted = original;
            if (converterRequestedAction.StyleFileContent != null && converterRequestedAction.StyleFileContent.Length > 0)
            {
                var transform = new XslCompiledTransform();
                transform.Load(XmlReader.Create(new MemoryStream(converterRequestedAction.StyleFileContent)));
                using (var output = new MemoryStream())
                {
                    transform.Transform(XmlReader.Create(new MemoryStream(original)), null, output);
                    converted = output.ToArray();
                }
            }
            return Result(converterRequestedAction, TestResult.Pass,
                $"{Path.GetFileName(converterRequestedAction.OriginalFilePath)} converted to {converterRequestedAction.FileType}, {converted.Length} bytes",
                converted);
        }

        public ActionResult PrismVerifySNPN(PrismVerifySNPNAction prismVerifySNPNAction)
        {
            return FindUnit(prismVerifySNPNAction.PartNumber, prismVerifySNPNAction.SerialNumber) != null
                ? Result(prismVerifySNPNAction, TestResult.Pass, $"SN {prismVerifySNPNAction.SerialNumber} PN {prismVerifySNPNAction.PartNumber} verified")
                : Result(prismVerifySNPNAction, TestResult.Fail, $"SN {prismVerifySNPNAction.SerialNumber} PN {prismVerifySNPNAction.PartNumber} unknown");
        }

        public ActionResult SendToPrism(PrismRequestedAction prismRequestedAction)
        {
            var session = prismRequestedAction.TestSession;
            var unit = session == null ? null : FindUnit(session.PartNumber, session.SerialNumber);
            if (unit == null)
            {
                return Result(prismRequestedAction, TestResult.Fail, "Unknown unit");
            }
            lock (_store)
            {
                switch (prismRequestedAction.PrismAction)
                {
                    case PrismAction.StartOperation:
                        unit.States[session.OperationNumber] = "Started";
                        break;
                    case PrismAction.CompleteOperation:
                        unit.States[session.OperationNumber] = "Confirmed";
                        break;
                }
                unit.Characteristics.AddRange(prismRequestedAction.Characteristics ?? new List<Characteristic>());
                unit.AsBuilts.AddRange(prismRequestedAction.AsBuildsItems ?? new List<AsBuildsItem>());
            }
            return Result(prismRequestedAction, TestResult.Pass,
                $"{prismRequestedAction.PrismAction} applied to operation {session.OperationNumber} of SN {session.SerialNumber}");
        }

        public ActionResult SendToDragon(DragonRequestedAction dragonRequestedAction)
        {
            var content = dragonRequestedAction.PdelFileContent ?? new byte[0];
            var result = Result(dragonRequestedAction, TestResult.Pass,
                $"{Path.GetFileName(dragonRequestedAction.PdelFilePath)}, {content.Length} bytes, sent to {dragonRequestedAction.DragonFileSharePath}");
            result.Data = Encoding.UTF8.GetString(content);
            return result;
        }

        public ActionResult SendEmail(EmailRequestedAction emailRequestedAction)
        {
            return Result(emailRequestedAction, TestResult.Pass,
                $"Email '{emailRequestedAction.Subject}' sent to {emailRequestedAction.ToAddress}");
        }

        #endregion

        #region IPrismService

        private static GenericResponse Unknown(string partNumber, string serialNumber)
        {
            return new GenericResponse { Result = "E", ResultBoolean = false, ErrorMessage = $"SN {serialNumber} PN {partNumber} unknown" };
        }

        private GenericResponse SetState(string partNumber, string serialNumber, int operationNumber, string state)
        {
            var unit = FindUnit(partNumber, serialNumber);
            if (unit == null)
            {
                return Unknown(partNumber, serialNumber);
            }
            lock (_store)
            {
                unit.States[operationNumber] = state;
            }
            return new GenericResponse { Result = "S", ResultBoolean = true, ErrorMessage = string.Empty };
        }

        public GenericResponse VerifySNPN(string partNumber, string serialNumber, string operatorId, string operatorPassword)
        {
            return FindUnit(partNumber, serialNumber) == null
                ? Unknown(partNumber, serialNumber)
                : new GenericResponse { Result = "S", ResultBoolean = true, ErrorMessage = string.Empty };
        }

        public List<OperationItem> GetWorkList(string partNumber, string serialNumber, string operatorId, string operatorPassword)
        {
            var unit = FindUnit(partNumber, serialNumber);
            lock (_store)
            {
                return unit?.Operations.ToList() ?? new List<OperationItem>();
            }
        }

        public GetOperationDetailsResponse GetOperationDetails(string partNumber, string serialNumber, string orderNumber, string operatorId, string operatorPassword)
        {
            var unit = FindUnit(partNumber, serialNumber);
            if (unit == null || unit.OrderNumber != orderNumber)
            {
                return new GetOperationDetailsResponse { Result = "E", ErrorMessage = $"Order {orderNumber} of SN {serialNumber} unknown" };
            }
            lock (_store)
            {
                return new GetOperationDetailsResponse
                {
                    Result = "S",
                    MaterialNumber = unit.MaterialNumber,
                    RoutingNumber = unit.Operations.FirstOrDefault()?.RoutingNumber,
                    ICs = new ICs { ItemList = unit.ICs.ToList() }
                };
            }
        }

        public GetStartableOperationsResponse GetStartableOperations(string partNumber, string serialNumber, string operatorId, string operatorPassword)
        {
            var unit = FindUnit(partNumber, serialNumber);
            if (unit == null)
            {
                return new GetStartableOperationsResponse { Result = "E", ErrorMessage = $"SN {serialNumber} PN {partNumber} unknown" };
            }
            lock (_store)
            {
                var startable = unit.Operations
                    .Where(o => !unit.States.TryGetValue(int.Parse(o.OperationNumber), out var state) || state != "Confirmed")
                    .ToList();
                return new GetStartableOperationsResponse
                {
                    Result = "S",
                    MaterialNumber = unit.MaterialNumber,
                    OrderNumber = unit.OrderNumber,
                    SerialNumber = serialNumber,
                    ICs = new ICs { ItemList = unit.ICs.ToList() },
                    Operations = new Operation { ItemList = startable }
                };
            }
        }

        public StartOperationResponse StartOperation(string partNumber, string serialNumber, string orderNumber, int operationNumber, string operatorId, string operatorPassword)
        {
            var response = SetState(partNumber, serialNumber, operationNumber, "Started");
            return new StartOperationResponse
            {
                ErrorMessage = response.ErrorMessage,
                PrimaryStartFlag = response.ResultBoolean ? "X" : string.Empty,
                PrimaryUsername = response.ResultBoolean ? operatorId : string.Empty
            };
        }

        public GenericResponse RecordInspectionCharacteristic(string partNumber, string serialNumber, string orderNumber, int operationNumber, List<Characteristic> characteristics, string operatorId, string operatorPassword)
        {
            var unit = FindUnit(partNumber, serialNumber);
            if (unit == null)
            {
                return Unknown(partNumber, serialNumber);
            }
            lock (_store)
            {
                unit.Characteristics.AddRange(characteristics ?? new List<Characteristic>());
            }
            return new GenericResponse { Result = "S", ResultBoolean = true, ErrorMessage = string.Empty };
        }

        public GenericResponse ConfirmOperation(string partNumber, string serialNumber, string orderNumber, int operationNumber, string operatorId, string operatorPassword)
        {
            return SetState(partNumber, serialNumber, operationNumber, "Confirmed");
        }

        public GenericResponse IncompleteOperation(string partNumber, string serialNumber, string orderNumber, int operationNumber, string operatorId, string operatorPassword)
        {
            return SetState(partNumber, serialNumber, operationNumber, "Incomplete");
        }

        public GenericResponse SaveAsBuilts(string partNumber, string serialNumber, string orderNumber, int operationNumber, List<AsBuildsItem> asBuilds, string operatorId, string operatorPassword)
        {
            var unit = FindUnit(partNumber, serialNumber);
            if (unit == null)
            {
                return Unknown(partNumber, serialNumber);
            }
            lock (_store)
            {
                unit.AsBuilts.AddRange(asBuilds ?? new List<AsBuildsItem>());
            }
            return new GenericResponse { Result = "S", ResultBoolean = true, ErrorMessage = string.Empty };
        }

        #endregion

        #region IFastService

        private static string ToJson<T>(T value)
        {
            using (var ms = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(T)).WriteObject(ms, value);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        public string GetRetestPolicy(string serverName, string databaseName, string partitionNumber)
        {
            return GetRetestPolicyByDatabaseAndPartition(databaseName, partitionNumber);
        }

        public string GetRetestPolicyByDatabaseAndPartition(string databaseName, string partitionNumber)
        {
            lock (_store)
            {
                return _store.Policies.TryGetValue(Store.PolicyKey(databaseName, partitionNumber), out var policy) ? ToJson(policy) : null;
            }
        }

        public string GetRetestPolicyByPartition(string partitionNumber)
        {
            lock (_store)
            {
                var policy = _store.Policies.Values.FirstOrDefault(p => p.Partition == partitionNumber);
                return policy == null ? null : ToJson(policy);
            }
        }

        public string GetTestPositionStatus(string testPositionId)
        {
            lock (_store)
            {
                return _store.TestPositions.TryGetValue(testPositionId, out var position) ? ToJson(position) : "{}";
            }
        }

        public string GetTslStatus(string factoryId, string areaId, string testPositionId)
        {
            lock (_store)
            {
                return _store.TslAudits.TryGetValue(testPositionId, out var audit)
                    ? "{\"latestAudit\":\"" + audit.ToString("yyyy-MM-ddTHH:mm:ss") + "\"}"
                    : "{}";
            }
        }

        #endregion

        public bool IsAlive()
        {
            return true;
        }

        public ServiceStatus GetServiceStatus()
        {
            return new ServiceStatus { Message = "TRS stand-in running", StatValues = _store.Counts() };
        }
    }
}
