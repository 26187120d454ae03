// Stand-in for the servers the TALSADEX clients (003, 005) talk to: the EP data service, the TRS
// server (TRS, Prism and Fast services) and the local TRS GUI. Starts them on loopback and runs
// until Ctrl-C.
using System;
using System.Threading;

namespace TrsServer
{
    public static class Program
    {
        /// <summary>
        /// TrsServer.exe [epDataPort trsPort prismPort guiPort [folder]]; the defaults are the
        /// clients' default ports 9030, 9021, 9020 and 9040 for the GUI. The folder holds the policy
        /// files and TrsServer.data.
        /// </summary>
        public static int Main(string[] args)
        {
            int Port(int index, int fallback) => args.Length > index ? int.Parse(args[index]) : fallback;
            using (var server = new StandInServer())
            {
                if (args.Length > 4)
                {
                    server.Store.LoadPolicies(args[4]);
                    server.Store.LoadData(args[4]);
                }
                server.StartEPData(Port(0, 9030));
                server.StartTrs(Port(1, 9021));
                server.StartPrism(Port(2, 9020));
                server.StartGui(Port(3, 9040));
                foreach (var address in server.Addresses)
                {
                    Console.WriteLine("listening on " + address);
                }
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                Console.WriteLine("Ctrl-C stops the server");
                stop.WaitOne();
            }
            return 0;
        }
    }
}
