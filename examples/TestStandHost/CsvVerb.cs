using System;
using NationalInstruments.TestStand.Interop.API;
using TSPlugin;

namespace TestStandHost
{
    public static partial class Program
    {
        /// <summary>
        /// csv PART SERIAL: the power-cycle steps' calls to CSVReaderWriter for one unit: read the
        /// stored times, log the power-down time and a power-up duration, read them back. The rows
        /// are in UutLastPowerDown.csv beside TSPlugin.dll.
        /// </summary>
        static int Csv(string[] args)
        {
            var uut = PowerCycleUut(args);
            ShowPowerTimes("before", CSVReaderWriter.ReadPowerTimes(uut, true, out double down, out double duration, out int code, out string message), down, duration, code, message);
            CSVReaderWriter.LogPowerDownTime(uut, true, 0, out code, out message);
            CSVReaderWriter.LogPowerUpDuration(uut, true, 12.5, out code, out message);
            ShowPowerTimes("after", CSVReaderWriter.ReadPowerTimes(uut, true, out down, out duration, out code, out message), down, duration, code, message);
            return 0;
        }

        static PropertyObject PowerCycleUut(string[] args)
        {
            var uut = new PropertyNode("UUT");
            uut.SetValString("PartNumber", InsertIfMissing, args.Length > 1 ? args[1] : "PN-1");
            uut.SetValString("SerialNumber", InsertIfMissing, args.Length > 2 ? args[2] : "SN-1");
            return uut;
        }

        static void ShowPowerTimes(string when, bool failed, double lastPowerDownTimeUtcSeconds, double lastPowerUpDuration, int errorCode, string errorMsg)
        {
            Console.WriteLine("{0}: failed {1}, last power down {2:u} (UTC), last power-up duration {3} s{4}", when, failed,
                new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(lastPowerDownTimeUtcSeconds), lastPowerUpDuration,
                failed ? $", error {errorCode}: {errorMsg}" : "");
        }
    }
}
