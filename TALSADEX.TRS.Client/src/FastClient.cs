/*
 * Queries the Fast service and turns each JSON string reply into a model object, a date or a
 * status string. Every public method opens its own proxy, calls one operation, and deserializes
 * inside the same try block. On any failure it aborts the channel and returns null or the DateTime
 * default instead of throwing. Callers therefore cannot tell a transport error from a malformed or
 * empty reply.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using TALSADEX.Core.Models;
using TALSADEX.DataContracts;
using TALSADEX.DataContracts.Translate;
using Binding = System.ServiceModel.Channels.Binding;
using FastRetestPolicy = TALSADEX.Core.Models.FastRetestPolicy;
using FastTestPositionData = TALSADEX.DataContracts.FastTestPositionData;

namespace TALSADEX.TRS.Client
{
    /// <summary>
    /// Shape of the status reply; the DataMember has no Name, so the JSON key must be exactly
    /// "latestAudit".
    /// </summary>
    [DataContract]
    internal class TSLResponse
    {
        [DataMember]
        public string latestAudit { get; set; }
    }

    public class FastClient : EptsClientBase
    {
        public FastClient(string nameOrAddress = "net.tcp://localhost:9021/TrsServer/") : base(nameOrAddress)
        {

        }

        /// <summary>
        /// Same choice as the base class factories, but the suffix is "Fast" with no "Service"
        /// ending.
        /// </summary>
        private TrsDomainService.FastServiceClient GetFastServiceClient()
        {
            if (IsAddress)
            {
                return new  TrsDomainService.FastServiceClient(new NetTcpBinding(SecurityMode.None), new EndpointAddress(
                            new Uri($"{NameOrAddress}Fast"),
                            EndpointIdentity.CreateDnsIdentity("localhost"),
                            new AddressHeaderCollection()));
            }
            return new  TrsDomainService.FastServiceClient(NameOrAddress);
        }

        /// <summary>
        /// Server, database and partition go to the service unchanged; the two overloads below look
        /// the policy up by fewer keys.
        /// </summary>
        public FastRetestPolicy GetRetestPolicy(string serverName, string databaseName, string partitionNumber)
        {
            using (var serviceClient = GetFastServiceClient())
            {
                try
                {
                    serviceClient.Open();
                    return DeserializeFastRetestPolicy(serviceClient.GetRetestPolicy(serverName, databaseName, partitionNumber));

                }
                catch (Exception)
                {
                    // Abort tears the channel down at once; any exception, including one thrown
                    // while deserializing, ends here with null.
                    serviceClient.Abort();
                    return null;
                }
            }
        }

        public DateTime GetTslStatus(string factoryId, string areaId, string workStationId)
        {
            using (var serviceClient = GetFastServiceClient())
            {
                try
                {
                    serviceClient.Open();
                    return DeserializeTSLResponse(serviceClient.GetTslStatus(factoryId, areaId, workStationId));

                }
                catch (Exception)
                {
                    serviceClient.Abort();
                    // Failure yields DateTime.MinValue, the same value DeserializeTSLResponse
                    // returns for an unparseable date, so both cases look alike to the caller.
                    return default(DateTime);
                }
            }
        }

        public FastRetestPolicy GetRetestPolicyByDatabaseAndPartition(string databaseName, string partitionNumber)
        {
            using (var serviceClient = GetFastServiceClient())
            {
                try
                {
                    serviceClient.Open();
                    return DeserializeFastRetestPolicy(serviceClient.GetRetestPolicyByDatabaseAndPartition(databaseName, partitionNumber));
                }
                catch (Exception)
                {
                    serviceClient.Abort();
                    return null;
                }
            }
        }

        public FastRetestPolicy GetRetestPolicyByPartition(string partitionNumber)
        {
            using (var serviceClient = GetFastServiceClient())
            {
                try
                {
                    serviceClient.Open();
                    return DeserializeFastRetestPolicy(serviceClient.GetRetestPolicyByPartition(partitionNumber));
                }
                catch (Exception)
                {
                    serviceClient.Abort();
                    return null;
                }
            }
        }

        private static FastRetestPolicy DeserializeFastRetestPolicy(string json)
        {
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                // Reads the DataContracts form of the policy and translates it to the Core model
                // through ToFastRetestPolicy.
                return (new DataContractJsonSerializer(typeof(DataContracts.FastRetestPolicy)).ReadObject(ms) as DataContracts.FastRetestPolicy).ToFastRetestPolicy();
            }
        }

        private static DateTime DeserializeTSLResponse(string json)
        {
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                var ser = new DataContractJsonSerializer(typeof(TSLResponse));
                if (ser.ReadObject(ms) is TSLResponse retVal &&
                    DateTime.TryParse(retVal.latestAudit, out var retDateTime))
                {
                    return retDateTime;
                }
                return default(DateTime);
            }
        }

        /// <summary>
        /// Returns only the station status text of a test position, or null on any failure.
        /// </summary>
        public string GetTestPositionStatus(string testPositionId)
        {
            using (var serviceClient = GetFastServiceClient())
            {
                try
                {
                    serviceClient.Open();
                    return DeserializeTestPositionData(serviceClient.GetTestPositionStatus(testPositionId));
                }
                catch (Exception)
                {
                    serviceClient.Abort();
                    return null;
                }
            }
        }

        private static string DeserializeTestPositionData(string json)
        {
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                var ser = new DataContractJsonSerializer(typeof(FastTestPositionData));
                // Only StationStatus is kept; the null-conditional turns a reply that does not
                // deserialize to FastTestPositionData into null.
                return (ser.ReadObject(ms) as FastTestPositionData)?.StationStatus;
            }
        }
    }
}
