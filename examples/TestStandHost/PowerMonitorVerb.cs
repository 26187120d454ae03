/*
 * Drives the power monitor plug-in through one socket's power cycles, playing the part a test
 * sequence plays. It fills the plug-in options and model data, builds a host context with a UUT,
 * and then calls ClearSocketTable, Initialize, SetModelPlugin and AddSocketToPowerListView. Only
 * after these does it send any UsrPowerMonitor command. The local Send function prints each
 * command's result: a state name for TEX_POWER_STATE and seconds for every other command. After
 * about 2 s on, 1 s off and a time query, power goes on again and a loop polls the execution for
 * up to 10 s. The verb returns 0 only if the execution has been terminated by the end.
 */
using System;
using System.Threading;
using NationalInstruments.TestStand.Interop.API;
using State = Torvitec.TSPlugin.PowerMonitor.MachineState;

namespace TestStandHost
{
    public static partial class Program
    {
        /// <summary>
        /// powermonitor [EP_ADDRESS]: TestStand's part for the power monitor plug-in (026) on one
        /// socket with short limits (5 s on, 1 s margin, 6 s recovery, 2 s off buy back 1 s on).
        /// The plug-in keeps each unit's times in the EP data service (stubs/TrsServer) and shows
        /// them in the Power Monitor (024) over WCF.
        /// </summary>
        static int PowerMonitor(string[] args)
        {
            string epAddress = args.Length > 1 ? args[1] : "net.tcp://localhost:9030/";
            // Every plug-in option below is written under this prefix, so Max_Power_On_Time is
            // stored as PluginSpecific.Options.Max_Power_On_Time.
            const string o = "PluginSpecific.Options.";
            var options = new PropertyNode();
            options.SetValBoolean(o + "Shared_Power", InsertIfMissing, false);
            options.SetValBoolean(o + "Has_Secondary_Time_Limit", InsertIfMissing, false);
            options.SetValString(o + "Database_Address", InsertIfMissing, epAddress);
            // Each pair becomes one number option in seconds, for example Recover_Time = 6.
            // Max_Cumulative_Time and the three _2 values are written as 0, next to
            // Has_Secondary_Time_Limit set to false.
            foreach (var (name, seconds) in new[] { ("Max_Power_On_Time", 5), ("Margin_Power_Time", 1), ("Recover_Time", 6),
                                                   ("Time_To_Pass", 2), ("Time_To_Buy_Back", 1), ("Max_Cumulative_Time", 0),
                                                   ("Recover_Time_2", 0), ("Time_To_Pass_2", 0), ("Time_To_Buy_Back_2", 0) })
                options.SetValNumber(o + name, InsertIfMissing, seconds);
            var modelData = new PropertyNode();
            modelData.SetValString("ModelType", InsertIfMissing, Torvitec.TSPlugin.PowerMonitor.Sequential);

            var context = new HostContext();
            context.Locals.SetValString("UUT.PartNumber", InsertIfMissing, "PN-PM");
            context.Locals.SetValString("UUT.SerialNumber", InsertIfMissing, "SN-PM-1");
            // The plug-in is given this same execution object, and the wait loop below polls its
            // Terminated flag.
            var execution = (HostExecution)context.Execution;

            // The constructor starts Torvitec.PowerMonitor.exe from the plug-in's folder unless it runs.
            var plugin = new Torvitec.TSPlugin.PowerMonitor();
            // The order of these calls matters: the socket table is cleared, the plug-in is
            // initialized and given the model data, and socket 0 is added before the first power
            // command is sent.
            Console.WriteLine("ClearSocketTable: error {0}", plugin.ClearSocketTable().Occurred);
            Console.WriteLine("Initialize: error {0}", plugin.Initialize(context, execution, options, 0).Occurred);
            Console.WriteLine("SetModelPlugin: error {0}", plugin.SetModelPlugin(options, modelData).Occurred);
            plugin.AddSocketToPowerListView(0);

            long Send(State command)
            {
                long result = plugin.UsrPowerMonitor(command, context, 0);
                // Only the result of TEX_POWER_STATE is cast back to a MachineState name; every
                // other result is printed as a number of seconds.
                Console.WriteLine("{0,-16} -> {1}", command, command == State.TEX_POWER_STATE ? ((State)result).ToString() : result + " s");
                return result;
            }
            Send(State.TEX_POWER_RESET);
            Send(State.TEX_POWER_STATE);
            Send(State.TEX_POWER_ON);
            // The sleeps set how long the unit stays in each state between commands: about 2 s on,
            // then 1 s off before the time query, then 1 s more before power goes on again.
            Thread.Sleep(2000);
            Send(State.TEX_POWER_OFF);
            Thread.Sleep(1000);
            Send(State.TEX_POWER_TIME);
            Thread.Sleep(1000);
            Send(State.TEX_POWER_ON);
            // The loop is bounded at 10 passes of 1 s each and ends early as soon as the execution
            // reports Terminated.
            for (int waited = 0; !execution.Terminated && waited < 10; waited++)
            {
                Thread.Sleep(1000);
                Console.WriteLine("  on, execution terminated: {0}", execution.Terminated);
            }
            Thread.Sleep(100);
            Send(State.TEX_POWER_STATE);
            Send(State.TEX_POWER_OFF);
            plugin.ShowUI();
            plugin.Dispose();
            // The exit code is 0 only when the execution was terminated during the run, and 1
            // otherwise.
            return execution.Terminated ? 0 : 1;
        }
    }
}
