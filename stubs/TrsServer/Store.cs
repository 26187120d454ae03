// Stand-in data store shared by the stand-in services of one server: what the clients save is
// kept here and read back from here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using TALSADEX.DataContracts;
using TALSADEX.DataContracts.Prism;

namespace TrsServer
{
    public class Store
    {
        public Dictionary<string, string> PluginData { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Retest policies keyed "database.partition".
        /// </summary>
        public Dictionary<string, FastRetestPolicy> Policies { get; } = new Dictionary<string, FastRetestPolicy>();

        public List<ActionResult> ActionResults { get; } = new List<ActionResult>();

        /// <summary>
        /// Prism units keyed "partNumber|serialNumber".
        /// </summary>
        public Dictionary<string, PrismUnit> Units { get; } = new Dictionary<string, PrismUnit>();

        public Dictionary<string, FastTestPositionData> TestPositions { get; } = new Dictionary<string, FastTestPositionData>();

        /// <summary>
        /// Latest test surveillance log audit by test position id.
        /// </summary>
        public Dictionary<string, DateTime> TslAudits { get; } = new Dictionary<string, DateTime>();

        /// <summary>
        /// Actions the GUI received, with their session id.
        /// </summary>
        public List<KeyValuePair<string, RequestedAction>> TestInfos { get; } = new List<KeyValuePair<string, RequestedAction>>();

        public Dictionary<string, string> Scans { get; } = new Dictionary<string, string>();

        public string ParseProfile { get; set; }

        /// <summary>
        /// Reported and logged messages and menu commands the GUI received, in order.
        /// </summary>
        public List<string> Messages { get; } = new List<string>();

        public static string Key(string first, string second) => first + "|" + second;

        public static string PolicyKey(string databaseName, string partition) => databaseName + "." + partition;

        /// <summary>
        /// Loads every "database.partition.json" policy file of a folder.
        /// </summary>
        public void LoadPolicies(string folder)
        {
            var serializer = new DataContractJsonSerializer(typeof(FastRetestPolicy));
            foreach (var file in Directory.GetFiles(folder, "*.json"))
            {
                using (var stream = File.OpenRead(file))
                {
                    var policy = (FastRetestPolicy)serializer.ReadObject(stream);
                    lock (this)
                    {
                        Policies[PolicyKey(policy.DatabaseName, policy.Partition)] = policy;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the Prism units, test positions and their latest TSL audits of a folder's
        /// "TrsServer.data" file (JSON of StandInData), if it has one.
        /// </summary>
        public void LoadData(string folder)
        {
            foreach (var file in Directory.GetFiles(folder, "TrsServer.data"))
            {
                using (var stream = File.OpenRead(file))
                {
                    var data = (StandInData)new DataContractJsonSerializer(typeof(StandInData)).ReadObject(stream);
                    lock (this)
                    {
                        foreach (var unit in data.Units)
                        {
                            var prismUnit = new PrismUnit { OrderNumber = unit.OrderNumber, MaterialNumber = unit.MaterialNumber };
                            prismUnit.Operations.AddRange(unit.Operations);
                            Units[Key(unit.PartNumber, unit.SerialNumber)] = prismUnit;
                        }
                        foreach (var position in data.TestPositions)
                        {
                            TestPositions[position.Id] = new FastTestPositionData { StationId = position.Id, StationStatus = position.Status };
                            TslAudits[position.Id] = DateTime.Parse(position.LatestAudit);
                        }
                    }
                }
            }
        }

        public Dictionary<string, string> Counts()
        {
            lock (this)
            {
                return new Dictionary<string, string>
                {
                    { "PluginData", PluginData.Count.ToString() },
                    { "Policies", Policies.Count.ToString() },
                    { "ActionResults", ActionResults.Count.ToString() },
                    { "Units", Units.Count.ToString() },
                    { "TestInfos", TestInfos.Count.ToString() }
                };
            }
        }
    }

    /// <summary>
    /// One unit in the Prism stand-in: its order, operations with their state, inspection
    /// characteristics to record, and what was recorded against it.
    /// </summary>
    public class PrismUnit
    {
        public string OrderNumber { get; set; }

        public string MaterialNumber { get; set; }

        public List<OperationItem> Operations { get; } = new List<OperationItem>();

        public List<ICsItem> ICs { get; } = new List<ICsItem>();

        /// <summary>
        /// State by operation number: Started, Confirmed or Incomplete.
        /// </summary>
        public Dictionary<int, string> States { get; } = new Dictionary<int, string>();

        public List<Characteristic> Characteristics { get; } = new List<Characteristic>();

        public List<AsBuildsItem> AsBuilts { get; } = new List<AsBuildsItem>();
    }

    /// <summary>
    /// The data file's content: Prism units and test positions.
    /// </summary>
    [DataContract]
    public class StandInData
    {
        [DataMember]
        public List<UnitData> Units { get; set; }

        [DataMember]
        public List<TestPositionData> TestPositions { get; set; }
    }

    [DataContract]
    public class UnitData
    {
        [DataMember]
        public string PartNumber { get; set; }

        [DataMember]
        public string SerialNumber { get; set; }

        [DataMember]
        public string OrderNumber { get; set; }

        [DataMember]
        public string MaterialNumber { get; set; }

        /// <summary>
        /// The unit's work list.
        /// </summary>
        [DataMember]
        public List<OperationItem> Operations { get; set; }
    }

    /// <summary>
    /// A test position, its station status and its latest TSL audit ("yyyy-MM-ddTHH:mm:ss").
    /// </summary>
    [DataContract]
    public class TestPositionData
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public string LatestAudit { get; set; }
    }
}
