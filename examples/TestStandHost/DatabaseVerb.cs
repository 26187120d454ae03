using System;
using NationalInstruments.TestStand.Interop.API;
using TSPlugin;

namespace TestStandHost
{
    public static partial class Program
    {
        /// <summary>
        /// database PART SERIAL [ADDRESS]: the same calls through DatabaseInterface, which keeps the
        /// times in the EP data service at the model plug-in's Database_Address option (empty: the
        /// default net.tcp://localhost:9030/).
        /// </summary>
        static int Database(string[] args)
        {
            var uut = PowerCycleUut(args);
            var modelPlugin = new PropertyNode("ModelPlugin");
            modelPlugin.SetValString("PluginSpecific.Options.Database_Address", InsertIfMissing, args.Length > 3 ? args[3] : "");
            ShowPowerTimes("before", DatabaseInterface.ReadPowerTimes(uut, modelPlugin, true, out double down, out double duration, out int code, out string message), down, duration, code, message);
            DatabaseInterface.LogPowerDownTime(uut, modelPlugin, true, 0, out code, out message);
            DatabaseInterface.LogPowerUpDuration(uut, modelPlugin, true, 12.5, out code, out message);
            ShowPowerTimes("after", DatabaseInterface.ReadPowerTimes(uut, modelPlugin, true, out down, out duration, out code, out message), down, duration, code, message);
            return 0;
        }
    }
}
