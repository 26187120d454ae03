using System;

namespace TestStandHost
{
    /// <summary>
    /// Does TestStand's part for the plug-ins and report generators, with the TestStand stand-in:
    /// one verb per plug-in, each in its own file.
    /// </summary>
    public static partial class Program
    {
        public static int Main(string[] args)
        {
            string verb = args.Length > 0 ? args[0] : "";
            switch (verb)
            {
                case "reports": return Reports(args);
                case "csv": return Csv(args);
                case "database": return Database(args);
                case "powercycle": return PowerCycle(args);
                case "cnd": return Cnd(args);
                case "powermonitor": return PowerMonitor(args);
                default:
                    Console.WriteLine("usage: TestStandHost.exe VERB ARGUMENTS (the verbs are listed in README.md)");
                    return 2;
            }
        }
    }
}
