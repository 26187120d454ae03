using System;

namespace Drivers
{
    /// <summary>
    /// Does an IVI test program's part for the instrument drivers: one verb per driver opens a
    /// session on the simulated hardware, runs each job once, prints the results and closes.
    /// </summary>
    public static partial class Program
    {
        public static int Main(string[] args)
        {
            string verb = args.Length > 0 ? args[0] : "";
            if (verb == "geu") return GuidedElectronicsUnit(args);
            if (verb == "edigital") return EDigital(args);
            Console.WriteLine("usage: Drivers.exe geu | edigital");
            return 2;
        }
    }
}
