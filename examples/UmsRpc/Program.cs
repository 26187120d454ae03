using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ServiceModel;
using System.Threading;
using Torvitec.Communication;
using Torvitec.Communication.Rpc;
using Torvitec.Communication.Ums;
using Torvitec.Communication.Ums.Media;
using Torvitec.Communication.Ums.Serialization;

namespace UmsRpc
{
    /// <summary>
    /// Plays the service program and the station program: composes the messaging factories, opens
    /// an RPC host on a loopback port and calls it through typed, Type-based and dynamic clients.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8731;
            // Raises the pool's minimum to 32 worker and 32 I/O threads, so that many pool work
            // items can start without the pool's gradual thread injection.
            ThreadPool.SetMinThreads(32, 32);
            var container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(UmsFactory).Assembly),
                new AssemblyCatalog(typeof(UmsTcpFactory).Assembly),
                new AssemblyCatalog(typeof(FusionSerializerFactory).Assembly),
                new AssemblyCatalog(typeof(UmsRpcHostFactory).Assembly)));
            // All three factories come from the composed catalogs. GetExportedValue throws unless
            // exactly one export matches each interface.
            var ums = container.GetExportedValue<IUmsFactory>();
            var hosts = container.GetExportedValue<IUmsRpcHostFactory>();
            var clients = container.GetExportedValue<IUmsClientFactory>();
            Console.WriteLine("media: {0}; serializers: {1}", string.Join(",", ums.GetMediaTypes()), string.Join(",", ums.GetSerializerTypes()));

            // The port is passed as a string. The handler is registered before Open, so the host
            // serves ICalc from the start.
            var host = hosts.GetHost("CalcHost", "127.0.0.1", port.ToString());
            host.RegisterForContract(new CalcHandler(), typeof(ICalc));
            host.Open();

            // The using block disposes this client when the block ends, before the next clients
            // are created.
            using (var client = clients.GetClient<ICalc>("CalcClient", "127.0.0.1", port.ToString()))
            {
                client.SendTimeout = TimeSpan.FromSeconds(5);
                client.Open();
                var calc = client.Contract;
                Console.WriteLine("Add(2,3) = {0}", calc.Add(2, 3));
                Console.WriteLine("Echo(\"hi\") = {0}", calc.Echo("hi"));
                var p = calc.Move(new Point { X = 1, Y = 2 }, 5);
                Console.WriteLine("Move((1,2), 5) = {0},{1}", p.X, p.Y);
                int d;
                calc.Double(21, out d);
                Console.WriteLine("Double(21, out d): d = {0}", d);
                // The handler concatenates its argument, so a null that arrives as null yields
                // "echo:".
                Console.WriteLine("Echo(null) = {0}", calc.Echo(null));
                Try("Fail(\"boom\")", () => calc.Fail("boom"));
                Try("Busy()", () => calc.Busy());
                Console.WriteLine("Slow(2500) with ETOC 30 = {0}", calc.Slow(2500));

                // Expects three signals: the Tick event, the Progress status and the EPO notice.
                // Wait(5000) gives up after 5 s and its result is ignored, so the run goes on
                // either way.
                var seen = new CountdownEvent(3);
                calc.Tick += n => { Console.WriteLine("event Tick: N={0}", n); seen.Signal(); };
                calc.Progress += s => { Console.WriteLine("status Progress: {0}", s); seen.Signal(); };
                client.EmergencyPowerOffReceived += (s, e) => { Console.WriteLine("client got EPO level {0}", e.Level); seen.Signal(); };
                calc.Raise(7);
                seen.Wait(5000);

                client.EmergencyPowerOff(2, "op");
                client.Abort();
                // The property is added before WhoAmI, so the handler's context reads "S1" for
                // Station.
                client.AddProperty("Station", "S1");
                Console.WriteLine("WhoAmI() = {0}", calc.WhoAmI());

                // This is an untyped call: the parameter names a and b match Add's parameters, and
                // the sum comes back in the parameter named Result.
                var reply = client.SendMessage("ICalc", "Add", client.CreateParameter("a", "", "", 4), client.CreateParameter("b", "", "", 5));
                Console.WriteLine("SendMessage(ICalc.Add, a=4, b=5): {0} {1}", reply.Name, reply.Parameter("Result").Value);
                reply = client.SendMessage(client.CreateMessage("GetKnownCommands", UmsMessageType.Command));
                // The cast throws InvalidCastException if Commands does not hold a sequence of
                // strings.
                Console.WriteLine("GetKnownCommands: {0}", string.Join(",", (IEnumerable<string>)reply.Parameter("Commands").Value));
                Thread.Sleep(300);
            }

            var typed = clients.GetClient(typeof(ICalc), "CalcTyped", "127.0.0.1", port.ToString());
            typed.SendTimeout = TimeSpan.FromSeconds(5);
            typed.Open();
            // GetClient(Type) returns an object that is used here directly as an ICalc.
            Console.WriteLine("Type-based Add(1,1) = {0}", ((ICalc)typed).Add(1, 1));
            typed.EmergencyPowerOff(1, "typed");
            typed.Abort();
            Thread.Sleep(300);
            typed.Close();

            dynamic dyn = clients.GetClient("CalcDyn", "127.0.0.1", port.ToString());
            dyn.SendTimeout = TimeSpan.FromSeconds(5);
            dyn.Open();
            // The dynamic call is bound at run time by method name and the named argument s, and
            // its result is cast to string.
            Console.WriteLine("dyn.Echo2(s: \"dyn\") = {0}", (string)dyn.Echo2(s: "dyn"));
            Try("SendMessage(ICalc.Nope)", () => dyn.SendMessage("ICalc", "Nope"));
            dyn.Close();

            // This second host listens on port + 1, for example 8732 by default.
            var host2 = hosts.GetHost("CalcHost2", "127.0.0.1", (port + 1).ToString());
            host2.RegisterForContracts(typeof(Program).Assembly);
            host2.Open();
            using (var client2 = clients.GetClient<ICalc>("CalcClient2", "127.0.0.1", (port + 1).ToString()))
            {
                client2.SendTimeout = TimeSpan.FromSeconds(5);
                // This client never calls Open; the Add call is made on it directly.
                Console.WriteLine("RegisterForContracts host, unopened client: Add(40,2) = {0}", client2.Contract.Add(40, 2));
            }
            host2.Close();
            host.Close();
            Console.WriteLine("done");
            return 0;
        }

        /// <summary>
        /// Runs the action and prints either "no error" or the exception's type name and message,
        /// swallowing every exception.
        /// </summary>
        static void Try(string call, Action action)
        {
            try
            {
                action();
                Console.WriteLine("{0}: no error", call);
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0}: {1} \"{2}\"", call, ex.GetType().Name, ex.Message);
            }
        }
    }
}
