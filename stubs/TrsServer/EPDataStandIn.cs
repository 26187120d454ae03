// Stand-in for the EP data service (contract 003 EPDataService.EPDataService) and its status
// endpoint: plugin data, action results and retest policies are kept in the Store.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using TALSADEX.DataContracts;

namespace TrsServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class EPDataStandIn : TALSADEX.Data.Client.EPDataService.EPDataService, TALSADEX.Data.Client.EPDataService.EPStatus
    {
        private readonly Store _store;
        private readonly List<Profile> _profiles = new List<Profile>();

        public EPDataStandIn(Store store)
        {
            _store = store;
        }

        public bool SavePluginData(string serialNumber, string partNumber, string data)
        {
            lock (_store)
            {
                _store.PluginData[Store.Key(serialNumber, partNumber)] = data;
            }
            return true;
        }

        public string GetPluginData(string serialNumber, string partNumber)
        {
            lock (_store)
            {
                return _store.PluginData.TryGetValue(Store.Key(serialNumber, partNumber), out var data) ? data : string.Empty;
            }
        }

        public long AddActionResult(ActionResult actionResult)
        {
            lock (_store)
            {
                _store.ActionResults.Add(actionResult);
                actionResult.Id = _store.ActionResults.Count;
                return actionResult.Id;
            }
        }

        public List<ActionResult> GetFailedActions(DateTime? startDate, DateTime? endDate)
        {
            lock (_store)
            {
                return _store.ActionResults
                    .Where(r => r.Result == TestResult.Fail)
                    .Where(r => startDate == null || (r.StartTime ?? r.EndTime) >= startDate)
                    .Where(r => endDate == null || (r.EndTime ?? r.StartTime) <= endDate)
                    .ToList();
            }
        }

        public FastRetestPolicy GetFastRetestPolicy(string databaseName, string partition)
        {
            lock (_store)
            {
                return _store.Policies.TryGetValue(Store.PolicyKey(databaseName, partition), out var policy) ? policy : null;
            }
        }

        public long AddOrUpdateFastRetestPolicy(FastRetestPolicy fastRetestPolicy)
        {
            lock (_store)
            {
                _store.Policies[Store.PolicyKey(fastRetestPolicy.DatabaseName, fastRetestPolicy.Partition)] = fastRetestPolicy;
                return _store.Policies.Keys.ToList().IndexOf(Store.PolicyKey(fastRetestPolicy.DatabaseName, fastRetestPolicy.Partition)) + 1;
            }
        }

        public List<Profile> GetProfiles()
        {
            lock (_profiles)
            {
                return _profiles.ToList();
            }
        }

        public Profile GetProfileById(long id)
        {
            lock (_profiles)
            {
                return _profiles.FirstOrDefault(p => p.Id == id);
            }
        }

        public long AddProfile(Profile profile)
        {
            lock (_profiles)
            {
                profile.Id = _profiles.Count == 0 ? 1 : _profiles.Max(p => p.Id) + 1;
                _profiles.Add(profile);
                return profile.Id;
            }
        }

        public bool DeleteProfile(long id)
        {
            lock (_profiles)
            {
                return _profiles.RemoveAll(p => p.Id == id) > 0;
            }
        }

        public bool UpdateProfile(Profile profile)
        {
            lock (_profiles)
            {
                var index = _profiles.FindIndex(p => p.Id == profile.Id);
                if (index < 0)
                {
                    return false;
                }
                _profiles[index] = profile;
                return true;
            }
        }

        public List<Lookup> GetLookupList(LookupType lookupType)
        {
            return new List<Lookup>();
        }

        public bool IsAlive()
        {
            return true;
        }

        public ServiceStatus GetServiceStatus()
        {
            return new ServiceStatus { Message = "EP data stand-in running", StatValues = _store.Counts() };
        }
    }
}
