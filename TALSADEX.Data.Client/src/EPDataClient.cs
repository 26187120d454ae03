/*
 * Wraps the EP data and status services for callers that work with core models, converting between
 * those models and the service data contracts. Each public call creates a new proxy, opens it,
 * makes one request and disposes it. On any exception it logs, aborts the proxy and returns a
 * fallback value (0, false, null or an empty string) instead of throwing. The constructor decides
 * once whether the target is a URI or an endpoint configuration name. Fast retest policies are
 * also kept as JSON files in a local folder: reads check the file before the service, and writes
 * save the file before calling the service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using TALSADEX.Core.Models;
using TALSADEX.Data.Client.EPDataService;
using log4net;
using Translate = TALSADEX.DataContracts.Translate;

namespace TALSADEX.Data.Client
{
    public class EPDataClient : IEPDataClient
    {
        #region Class Fields and Properties ================================================

        /// <summary>
        /// Folder holding the per-database, per-partition policy JSON files; a null or empty value
        /// turns the file cache off in both directions.
        /// </summary>
        private readonly string _localFolderPath;
        private string NameOrAddress { get; }

        /// <summary>
        /// Set once in the constructor; picks between building endpoints by hand and using a named
        /// configuration.
        /// </summary>
        private bool IsAddress { get; }
        private readonly ILog _log = LogManager.GetLogger(typeof(EPDataClient));

        #endregion Class Fields and Properties ================================================

        #region Class Constructors ================================================

        public EPDataClient(string nameOrAddress, string localFolderPath = ".")
        {
            NameOrAddress = nameOrAddress;
            // A null name throws here because Contains is called on it; an empty string yields
            // false.
            IsAddress = ContainsAddress(nameOrAddress);
            _localFolderPath = localFolderPath;
        }

        /// <summary>
        /// The default address ends in a slash, so the service names appended later become separate
        /// path segments.
        /// </summary>
        public EPDataClient() : this("net.tcp://localhost:9030/", ".")
        {
        }

        #endregion Class Constructors ================================================

        #region Class Methods ================================================

        private static bool ContainsAddress(string data)
        {
            // Any "://" marks a URI, whatever the scheme; anything else is treated as a
            // configuration name.
            return data.Contains(@"://");
        }

        /// <summary>
        /// Returns null for a null or empty name, and every caller turns that into its fallback
        /// value.
        /// </summary>
        private EPDataServiceClient GetEPDataServiceClient()
        {
            if (string.IsNullOrEmpty(NameOrAddress))
            {
                return null;
            }
            if (IsAddress)
            {
                // The service name is appended as plain text: with a trailing slash "EPData"
                // becomes a new path segment, and without one it is joined onto the last segment.
                // Uses unsecured net.tcp and expects the DNS identity "localhost".
                return new EPDataServiceClient(new NetTcpBinding(SecurityMode.None),
                    new EndpointAddress(new Uri(NameOrAddress + "EPData"),
                        EndpointIdentity.CreateDnsIdentity("localhost"), new AddressHeaderCollection()));
            }
            // ClientBase looks up this name as an endpoint configuration in the application
            // config.
            return new EPDataServiceClient(NameOrAddress);
        }

        private EPStatusClient GetEPStatusClient()
        {
            // There is no empty-name check here, so an empty or null name goes to the
            // configuration-name constructor.
            if (IsAddress)
            {
                return new EPStatusClient(new NetTcpBinding(SecurityMode.None),
                    new EndpointAddress(new Uri(NameOrAddress + "EPStatus"),
                        EndpointIdentity.CreateDnsIdentity("localhost"), new AddressHeaderCollection()));
            }
            return new EPStatusClient(NameOrAddress);
        }

        /// <summary>
        /// Returns the service's long result, or 0 when there is no proxy or the call fails.
        /// </summary>
        public long SaveTestResults(TALSADEX.Core.Models.ActionResult msg, string key)
        {
            using (var client = GetEPDataServiceClient())
            {
                if (client == null)
                {
                    return 0;
                }
                try
                {
                    client.Open();
                    return client.AddActionResult(Translate.FromActionResult.ToActionResult(msg));
                }
                catch (Exception ex)
                {
                    _log.Error("Failed recording test results data. Please contact administrator", ex);
                    // Abort rather than leaving the faulted channel to the using block's Dispose,
                    // whose Close can throw and hide the logged error.
                    client.Abort();
                    return 0;
                }
            }
        }

        public List<TALSADEX.Core.Models.ActionResult> GetFailedTestResults(DateTime? startDate, DateTime? endDate)
        {
            using (var client = GetEPDataServiceClient())
            {
                if (client == null)
                {
                    return null;
                }
                try
                {
                    // A newly created proxy is in the Created state, so in practice this always
                    // opens it.
                    if (client.State != CommunicationState.Opened)
                    {
                        client.Open();
                    }
                    // If the service returns a null list, the query throws and the catch returns
                    // null.
                    return
                        (from item in client.GetFailedActions(startDate, endDate)
                            select TALSADEX.DataContracts.Translate.FromActionResult.ToActionResult(item)).ToList();
                }
                catch (Exception ex)
                {
                    _log.Error("Error getting failed test results data", ex);
                    client.Abort();
                    return
                        default(List<TALSADEX.Core.Models.ActionResult>);
                }
            }
        }

        /// <summary>
        /// Returns a dictionary with a "Message" key plus one entry per status value, or null when
        /// the service is not alive or any step fails.
        /// </summary>
        public Dictionary<string, string> InquireServiceStatus()
        {
            using (var client = GetEPStatusClient())
            {
                try
                {
                    if (client.State != CommunicationState.Opened)
                    {
                        client.Open();
                    }

                    if (client.IsAlive())
                    {
                        var returnVal = client.GetServiceStatus();
                        var dict = new Dictionary<string, string> { { "Message", returnVal.Message } };
                        foreach (var item in returnVal.StatValues)
                        {
                            // A status key that repeats, including one named "Message", makes Add
                            // throw, and the catch then returns null.
                            dict.Add(item.Key, item.Value);
                        }

                        return dict;
                    }
                }
                catch (Exception ex)
                {
                    _log.Error("EP.Data Service appears to be down", ex);
                    client.Abort();
                    return null;
                }

                return null;
            }
        }

        public FastRetestPolicy GetFastRetestPolicy(string databaseName, string partition)
        {
            // A readable local file wins over the service; the service result is not written back
            // to the file.
            var fromFile = GetFastRetestPolicyFromFile(databaseName, partition);
            if (fromFile != null)
            {
                return fromFile;
            }
            using (var client = GetEPDataServiceClient())
            {
                if (client == null)
                {
                    return null;
                }
                try
                {
                    client.Open();
                    return Translate.FromFastRetestPolicy.ToFastRetestPolicy(client.GetFastRetestPolicy(databaseName, partition));
                }
                catch (Exception ex)
                {
                    _log.Error("Failed Get FAST Retest Policy for database " + databaseName + " and Partition " + partition, ex);
                    client.Abort();
                    return null;
                }
            }
        }

        public long AddOrUpdateFastRetestPolicy(FastRetestPolicy fastRetestPolicy)
        {
            // The file is written first and whatever the service outcome, so a later
            // GetFastRetestPolicy can return this policy even if the service call below fails.
            SaveFastRetestPolicyInFile(fastRetestPolicy);

            using (var client = GetEPDataServiceClient())
            {
                if (client == null)
                {
                    return 0;
                }
                try
                {
                    client.Open();
                    return client.AddOrUpdateFastRetestPolicy(Translate.FromFastRetestPolicy.ToFastRetestPolicy(fastRetestPolicy));
                }
                catch (Exception ex)
                {
                    _log.Error("Failed Adding or Updating Fast Retest Policy", ex);
                    client.Abort();
                    return 0;
                }
            }
        }

        /// <summary>
        /// A JSON string that fails to deserialize is logged and returns 0 without touching the
        /// file or the service.
        /// </summary>
        public long AddOrUpdateFastRetestPolicy(string jsonFastRetestPolicy)
        {
            FastRetestPolicy policy;
            try
            {
                policy = DeserializeFastRetestPolicy(jsonFastRetestPolicy);
            }
            catch (Exception ex)
            {
                _log.Error("Failed Deserializing Fast Retest Policy from JSON: " + jsonFastRetestPolicy, ex);
                return 0;
            }

            return AddOrUpdateFastRetestPolicy(policy);
        }

        /// <summary>
        /// Returns null when the cache is off, the file does not exist, or reading or parsing
        /// fails, which lets the caller fall back to the service.
        /// </summary>
        private FastRetestPolicy GetFastRetestPolicyFromFile(string databaseName, string partition)
        {
            if (string.IsNullOrEmpty(_localFolderPath))
            {
                return null;
            }
            try
            {
                // For example, database "Prod" and partition "A" give "Prod.A.json".
                var fileName = BuildFileName(databaseName, partition);
                var fullPath = Path.Combine(_localFolderPath, fileName);
                var fileInfo = new FileInfo(fullPath);
                if (!fileInfo.Exists)
                {
                    return null;
                }
                var content = File.ReadAllText(fullPath);
                return DeserializeFastRetestPolicy(content);
            }
            catch (Exception ex)
            {
                _log.Error("Unable to read Fast Retest Policy from file, Database Name " + databaseName + " Partition " + partition, ex);
                return null;
            }
        }

        /// <summary>
        /// Failures are only logged so that the caller still goes on to the service.
        /// </summary>
        private void SaveFastRetestPolicyInFile(FastRetestPolicy fastRetestPolicy)
        {
            if (string.IsNullOrEmpty(_localFolderPath))
            {
                return;
            }
            try
            {
                var content = SerializeFastRetestPolicy(fastRetestPolicy);
                var fileName = BuildFileName(fastRetestPolicy.DatabaseName, fastRetestPolicy.Partition);
                // Creates the folder on first save.
                if (!Directory.Exists(_localFolderPath))
                {
                    Directory.CreateDirectory(_localFolderPath);
                }
                File.WriteAllText(Path.Combine(_localFolderPath, fileName), content);
            }
            catch (Exception ex)
            {
                _log.Error("Unable to save Fast Retest Policy", ex);
            }
        }

        private static string BuildFileName(string databaseName, string partition)
        {
            // A null part is concatenated as an empty string, for example partition "A" with no
            // database gives ".A.json".
            return databaseName + "." + partition + ".json";
        }

        /// <summary>
        /// Decodes UTF-8 JSON into the data-contract policy type and then translates it to the core
        /// model; the as-cast yields null if the object read is of another type.
        /// </summary>
        private static FastRetestPolicy DeserializeFastRetestPolicy(string json)
        {
            var byteSteram = Encoding.UTF8.GetBytes(json);
            using (var ms = new MemoryStream(byteSteram))
            {
                return Translate.FromFastRetestPolicy.ToFastRetestPolicy(new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(TALSADEX.DataContracts.FastRetestPolicy)).ReadObject(ms) as TALSADEX.DataContracts.FastRetestPolicy);
            }
        }

        /// <summary>
        /// The reverse of DeserializeFastRetestPolicy: core model to data contract to UTF-8 JSON,
        /// so files written here read back with the same serializer.
        /// </summary>
        private static string SerializeFastRetestPolicy(FastRetestPolicy retestPolicy)
        {
            using (var ms = new MemoryStream())
            {
                new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(TALSADEX.DataContracts.FastRetestPolicy))
                    .WriteObject(ms, Translate.FromFastRetestPolicy.ToFastRetestPolicy(retestPolicy));
                var byteSteram = ms.ToArray();
                return Encoding.UTF8.GetString(byteSteram, 0, byteSteram.Length);
            }
        }

        /// <summary>
        /// Returns the service's flag, or false when there is no proxy or the call fails.
        /// </summary>
        public  bool SavePluginData(string serialNumber, string partNumber, string data)
        {
            using (var client = GetEPDataServiceClient())
            {
                if (client == null)
                {
                    return false;
                }
                try
                {
                    client.Open();
                    return client.SavePluginData(serialNumber, partNumber, data);
                }
                catch (Exception ex)
                {
                    _log.Error("Failed Adding or Updating Fast Retest Policy", ex);
                    client.Abort();
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns an empty string when there is no proxy or the call fails, so callers cannot tell
        /// this apart from stored empty data.
        /// </summary>
        public string GetPluginData(string serialNumber, string partNumber)
        {
            using (var client = GetEPDataServiceClient())
            {
                if (client == null)
                {
                    return string.Empty;
                }
                try
                {
                    client.Open();
                    return client.GetPluginData(serialNumber, partNumber);
                }
                catch (Exception ex)
                {
                    _log.Error("Failed Adding or Updating Fast Retest Policy", ex);
                    client.Abort();
                    return string.Empty;
                }
            }
        }
        #endregion Class Methods ================================================
    }
}
