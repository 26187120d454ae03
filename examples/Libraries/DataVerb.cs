using System;
using TALSADEX.Data.Client;

namespace Libraries
{
    public static partial class Program
    {
        /// <summary>
        /// Saves and reads plugin data and reads a retest policy through EPDataClient, against the
        /// EP data service at the given address (the stand-in server stubs/TrsServer by default).
        /// No local policy folder is given, so the policy comes from the service.
        /// </summary>
        static int Data(string[] args)
        {
            string address = args.Length > 1 ? args[1] : "net.tcp://localhost:9030/";
            var client = new EPDataClient(address, string.Empty);
            bool saved = client.SavePluginData("SN1", "PN1", "{\"step\":\"Calibrate\",\"value\":42}");
            Console.WriteLine("saved plugin data: {0}", saved);
            Console.WriteLine("plugin data for SN1/PN1: {0}", client.GetPluginData("SN1", "PN1"));

            var policy = client.GetFastRetestPolicy("DB", "P1");
            if (policy == null)
            {
                Console.WriteLine("no retest policy DB.P1 on the service");
                return 1;
            }
            Console.WriteLine("retest policy {0}.{1}: {2}, {3} retests, pcodes {4}", policy.DatabaseName, policy.Partition,
                policy.RetestMode, policy.Retests, string.Join(",", policy.PCodes));
            return saved ? 0 : 1;
        }
    }
}
