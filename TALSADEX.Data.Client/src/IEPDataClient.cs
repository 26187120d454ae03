/*
 * Declares the client's operations for test results, service status, fast retest policies and
 * plugin data, all expressed in core models rather than service contracts.
 */
using System;
using TALSADEX.Core.Models;
using System.Collections.Generic;

namespace TALSADEX.Data.Client
{
    public interface IEPDataClient
    {
        long SaveTestResults(TALSADEX.Core.Models.ActionResult msg, string key);
        List<TALSADEX.Core.Models.ActionResult> GetFailedTestResults(DateTime? startDate, DateTime? endDate);
        Dictionary<string, string> InquireServiceStatus();
        FastRetestPolicy GetFastRetestPolicy(string databaseName, string partition);
        long AddOrUpdateFastRetestPolicy(FastRetestPolicy fastRetestPolicy);
        /// <summary>
        /// Accepts the policy as JSON instead of a model and returns the same long result as the
        /// model overload.
        /// </summary>
        long AddOrUpdateFastRetestPolicy(string jsonFastRetestPolicy);
        bool SavePluginData(string serialNumber, string partNumber, string data);
        string GetPluginData(string serialNumber, string partNumber);
    }
}
