/*
 * xUnit tests drive the power-monitor plug-in, its WCF service host and the shared view model
 * together, plus the database, executive, user and time helpers. One PowerMonitorFixture is shared
 * by every test in the class, so the view model, the EP data server and the plug-in live across
 * tests. For that reason each test uses its own serial number and socket id. Unit, Options and
 * Start build TestStand property objects and bring the plug-in up the way a process model does.
 * Cmd then sends machine-state commands, and WaitFor polls because the plug-in's timers update
 * rows and executions on other threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using CommonServiceLocator;
using FileIO;
using GalaSoft.MvvmLight.Ioc;
using NationalInstruments.TestStand.Interop.API;
using PowerMonitor.ViewModel;
using PowerMonitorApp.ViewModel;
using PowerMonitorService;
using TestExec;
using Torvitec.TSPlugin;
using Xunit;
using Plugin = Torvitec.TSPlugin.PowerMonitor;
using Socket = PowerMonitorService.Socket;
using State = Torvitec.TSPlugin.PowerMonitor.MachineState;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The compiler recognizes this attribute by its full name, so declaring it here lets a target
    /// framework that lacks it still run ListProgramTypesOnce when the test module loads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Tests
{
    /// <summary>
    /// Hosts the service on its fixed port 7731 as the program's Main does, and the EP data
    /// stand-in on its own port, before the one plug-in (whose constructor launches the program,
    /// which then finds 7731 taken and ends).
    /// </summary>
    public class PowerMonitorFixture : IDisposable
    {
        /// <summary>
        /// The port must match the one passed to StartEPData in the constructor. Options writes
        /// this address as Database_Address, so every DatabaseInterface call in the tests reaches
        /// this server.
        /// </summary>
        public const string EPAddress = "net.tcp://localhost:9831/";
        public readonly TrsServer.StandInServer EP = new TrsServer.StandInServer();
        public readonly PowerMonitorServiceHost Host = new PowerMonitorServiceHost();
        public readonly Plugin Plugin;
        public readonly PowerViewModel VM;

        /// <summary>
        /// Mono's WCF finds a contract named in a .config (tests/App.config) by listing the types of
        /// each loaded assembly once; the program's WPF types (App, TimeConverter) can't be listed
        /// under Mono, so the first such lookup after the program is loaded would fail. Before any
        /// test runs, load the program and let one lookup pass it.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void ListProgramTypesOnce()
        {
            // The typeof reference forces the program's assembly to load before the lookup below,
            // so the lookup lists its types now and not during a test.
            GC.KeepAlive(typeof(PowerViewModel).Assembly);
            // The null-conditional operators leave lookup null where this runtime has no such
            // internal type or method, and then the Invoke below is skipped.
            MethodInfo lookup = typeof(ChannelFactory).Assembly.GetType("System.ServiceModel.Configuration.ConfigUtil")?
                .GetMethod("GetTypeFromConfigString", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                // The name "-" resolves to no type, and the second argument is built from the
                // parameter's own enum type. A failing lookup surfaces as
                // TargetInvocationException and is ignored; only the side effect of listing the
                // loaded types matters.
                lookup?.Invoke(null, new[] { "-", Enum.ToObject(lookup.GetParameters()[1].ParameterType, 1) });
            }
            catch (TargetInvocationException)
            {
            }
        }

        public PowerMonitorFixture()
        {
            // The locator provider must be set before GetInstance. The IsRegistered guard keeps a
            // second fixture in the same process from registering the view model twice in the
            // process-wide SimpleIoc.Default.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            if (!SimpleIoc.Default.IsRegistered<PowerViewModel>())
                SimpleIoc.Default.Register<PowerViewModel>();
            VM = ServiceLocator.Current.GetInstance<PowerViewModel>();
            // The EP server and the service host must already be listening when the plug-in is
            // constructed, so the plug-in comes last.
            EP.StartEPData(9831);
            Host.Start();
            Plugin = new Plugin();
        }

        public void Dispose()
        {
            // Teardown runs in reverse order of construction: the plug-in stops first so it makes
            // no more calls to the host or the EP server.
            Plugin.Dispose();
            Host.Stop();
            EP.Dispose();
        }
    }

    public class PowerMonitorTests : IClassFixture<PowerMonitorFixture>
    {
        readonly PowerMonitorFixture f;

        public PowerMonitorTests(PowerMonitorFixture fixture)
        {
            f = fixture;
        }

        /// <summary>
        /// Every unit gets part number PN-1. The serial number is the key that separates one test's
        /// records and rows from another's.
        /// </summary>
        static HostContext Unit(string serial)
        {
            var context = new HostContext();
            context.Locals.SetValString("UUT.PartNumber", 1, "PN-1");
            context.Locals.SetValString("UUT.SerialNumber", 1, serial);
            return context;
        }

        /// <summary>
        /// Every option key the plug-in reads is written. The secondary pass and buy-back rates
        /// stay fixed at 1:1, and shared power stays off.
        /// </summary>
        static PropertyObject Options(double max, double margin, double recover, double pass, double buyBack,
                                      bool secondary = false, double maxCumulative = 0, double recover2 = 0)
        {
            var plugin = new PropertyNode();
            const string o = "PluginSpecific.Options.";
            plugin.SetValBoolean(o + "Shared_Power", 1, false);
            plugin.SetValBoolean(o + "Has_Secondary_Time_Limit", 1, secondary);
            plugin.SetValString(o + "Database_Address", 1, PowerMonitorFixture.EPAddress);
            var numbers = new Dictionary<string, double>
            {
                ["Max_Power_On_Time"] = max, ["Margin_Power_Time"] = margin, ["Recover_Time"] = recover,
                ["Time_To_Pass"] = pass, ["Time_To_Buy_Back"] = buyBack, ["Max_Cumulative_Time"] = maxCumulative,
                ["Recover_Time_2"] = recover2, ["Time_To_Pass_2"] = 1, ["Time_To_Buy_Back_2"] = 1,
            };
            foreach (var n in numbers)
                plugin.SetValNumber(o + n.Key, 1, n.Value);
            return plugin;
        }

        /// <summary>Initialize and SetModelPlugin as the process model does.</summary>
        void Start(HostContext context, PropertyObject options, int socket)
        {
            var modelData = new PropertyNode();
            // Both calls report failure through Occurred, so a false result means the plug-in
            // accepted the context, the options and the sequential model.
            modelData.SetValString("ModelType", 1, Plugin.Sequential);
            Assert.False(f.Plugin.Initialize(context, context.Execution, options, socket).Occurred);
            Assert.False(f.Plugin.SetModelPlugin(options, modelData).Occurred);
        }

        /// <summary>
        /// The result's meaning depends on the command: seconds of power-on time left, a
        /// MachineState code for TEX_POWER_STATE, zero for a penalty, or minus the recovery
        /// seconds.
        /// </summary>
        long Cmd(State command, HostContext context, int socket) => f.Plugin.UsrPowerMonitor(command, context, socket);

        static bool WaitFor(Func<bool> condition, int ms = 5000)
        {
            // Polls every 50 ms until the condition holds or ms has passed, which is at most 100
            // sleeps for the default of 5000. The condition is checked once more at the end, so
            // one that turns true at the deadline still passes.
            for (int waited = 0; !condition() && waited < ms; waited += 50)
                Thread.Sleep(50);
            return condition();
        }

        static long SaveRecord(PropertyObject options, HostContext unit, long secondsAgo, long timeRemaining)
        {
            // The record's time stamp and its down time both get the moment secondsAgo seconds
            // back, and cumulative time is stored as "0".
            long then = DateTimeOffset.Now.ToUnixTimeSeconds() - secondsAgo;
            // UpdateDatabaseFile returns true on error, hence Assert.False.
            Assert.False(DatabaseInterface.UpdateDatabaseFile(unit.Locals.GetPropertyObject("UUT"), options, then.ToString(), then.ToString(), "",
                timeRemaining.ToString(), "0", out _, out _));
            return then;
        }

        /// <summary>RESET of a unit off since secondsAgo with nothing left: the rule's buyBack per pass
        /// seconds off, for the seconds that really passed up to the RESET.</summary>
        void AssertResetBuysBack(PropertyObject options, HostContext unit, long secondsAgo, long pass, long buyBack)
        {
            // The lower bound uses the time sampled just before RESET and the upper bound the time
            // just after, so the slow-running clock can't fail the test. Example: 6 s off at pass
            // 3, buyBack 1 expects 6 * 1 / 3 = 2 s.
            long then = SaveRecord(options, unit, secondsAgo, 0), before = DateTimeOffset.Now.ToUnixTimeSeconds();
            long onTime = Cmd(State.TEX_POWER_RESET, unit, 3);
            Assert.InRange(onTime, (before - then) * buyBack / pass, (DateTimeOffset.Now.ToUnixTimeSeconds() - then) * buyBack / pass);
        }

        /// <summary>
        /// FirstOrDefault gives null when the socket has no row, which the tests check with ?. and
        /// Assert.Null.
        /// </summary>
        TestExec.Socket Row(int id) => f.VM.Sockets.ToArray().FirstOrDefault(s => s.SocketId == id);   // timers add rows meanwhile

        [Fact]
        public void ServiceCallsFromThePluginReachTheViewModel()
        {
            var unit = Unit("SN-ROWS");
            Start(unit, Options(5, 1, 6, 2, 1), 5);

            // The table is shared with the other tests, so it is cleared first and the row counts
            // below see only this test's rows.
            Assert.False(f.Plugin.ClearSocketTable().Occurred);
            f.Plugin.AddSocketToPowerListView(5);
            // The serial number comes from the context Start gave to socket 5.
            Assert.Equal("SN-ROWS", Row(5).SerialNumber);

            // The timer's rows carry time and flag only: part and serial stay.
            Assert.False(f.Plugin.SetSocketPowerData(new Socket { SocketId = 5, PowerTime = "00:04", PowerOn = true }).Occurred);
            Assert.Equal(new object[] { "PN-1", "SN-ROWS", "00:04", true },
                         new object[] { Row(5).PartNumber, Row(5).SerialNumber, Row(5).PowerTime, Row(5).PowerOn });
            // The timer update is merged into the existing row for socket 5 and adds no second
            // row.
            Assert.Single(f.VM.Sockets.ToArray(), s => s.SocketId == 5);

            // A negative socket id is the first socket.
            f.Plugin.SetSocketPowerData(new Socket { SocketId = -1, PartNumber = "PN-0" });
            Assert.Equal("PN-0", Row(0).PartNumber);

            var changed = new List<string>();
            f.VM.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            f.Plugin.SetPowerOnFlag(true);
            Assert.True(f.VM.IsPowerOn);
            Assert.Contains("IsPowerOn", changed);

            int shown = 0;
            f.VM.ShowUIRequested += (s, e) => shown++;
            f.Plugin.ShowUI();
            Assert.Equal(1, shown);

            // Only a null context crosses WCF: the executive reports it as an error.
            using (var factory = new ChannelFactory<IPowerMonitorService>(new NetTcpBinding(SecurityMode.None),
                       new EndpointAddress("net.tcp://localhost:7731/PowerMonitorService")))
            {
                var service = factory.CreateChannel();
                // True signals an error here, which is the executive's answer to the null context.
                Assert.True(service.SetSequenceContext(null));
                ((ICommunicationObject)service).Close();
            }
            f.Plugin.ClearSequenceContext();
            // ClearSequenceContext has dropped the stored execution, so this Pause must return
            // without acting.
            f.VM.TestExecutive.Pause();                                          // nothing left to pause

            Assert.False(f.Plugin.ClearSocketTable().Occurred);
            Assert.Null(Row(5));
        }

        [Fact]
        public void PowerOnCountsDownTerminatesAndRecovers()
        {
            var unit = Unit("SN-RULES");
            var options = Options(6, 1, 4, 2, 1);
            Start(unit, options, 1);

            // With no stored record, RESET grants max - margin = 6 - 1 = 5 s.
            Assert.Equal(5, Cmd(State.TEX_POWER_RESET, unit, 1));                 // new unit: max - margin
            Assert.Equal((int)State.TEX_POWER_OFF, Cmd(State.TEX_POWER_STATE, unit, 1));
            Assert.Equal(5, Cmd(State.TEX_POWER_ON, unit, 1));
            Assert.True(WaitFor(() => Row(1)?.PowerOn == true));                   // the on-timer's rows reach the view model
            Thread.Sleep(1200);
            long left = Cmd(State.TEX_POWER_OFF, unit, 1);
            // About 1.2 s of the 5 s has been used, so between 1 and 4 s remain.
            Assert.InRange(left, 1, 4);
            Assert.False(unit.Execution is HostExecution e0 && e0.Terminated);
            Assert.False(DatabaseInterface.ReadDatabaseFile(unit.Locals.GetPropertyObject("UUT"), options, out _, out _, out _,
                out string stored, out _, out _, out _));
            // Power off writes the remaining seconds to the EP record, as text.
            Assert.Equal(left.ToString(), stored);

            // Power on again: the countdown ends the execution at zero, and the unit stays on (SHUTDOWN).
            Thread.Sleep(1100);
            // About 1.1 s off at 2 s per 1 s of buy-back can add back at most a little, so the
            // value stays between 1 and 5.
            Assert.InRange(Cmd(State.TEX_POWER_ON, unit, 1), 1, 5);
            var execution = (HostExecution)unit.Execution;
            // The countdown must run down the remaining seconds before the execution is
            // terminated, so the wait is longer than the default.
            Assert.True(WaitFor(() => execution.Terminated, 8000));
            Thread.Sleep(100);
            Assert.Equal((int)State.TEX_POWER_ON, Cmd(State.TEX_POWER_STATE, unit, 1));

            // Off starts the full recovery; power on during it is a penalty: zero, and recovery restarts.
            Assert.Equal(-4, Cmd(State.TEX_POWER_OFF, unit, 1));
            Thread.Sleep(1100);
            Assert.Equal(0, Cmd(State.TEX_POWER_ON, unit, 1));
            Thread.Sleep(1100);
            Assert.Equal(-4, Cmd(State.TEX_POWER_OFF, unit, 1));
            // 2.4 s is still short of the 4 s recovery that restarted at the last off.
            Thread.Sleep(2400);
            Assert.True(Cmd(State.TEX_POWER_TIME, unit, 1) < 0);                  // still recovering
            // Once recovered, the row shows the full max - margin = 5 s.
            Assert.True(WaitFor(() => Row(1)?.PowerTime == "00:05"));             // recovered: full time shown
        }

        [Fact]
        public void SecondaryLimitTerminatesOnCumulativeTimeAndUsesItsRecovery()
        {
            var unit = Unit("SN-SECOND");
            // The primary limit is 10 s with no margin, but cumulative time is capped at 1 s, so
            // the secondary limit ends the execution first.
            Start(unit, Options(10, 0, 4, 2, 1, secondary: true, maxCumulative: 1, recover2: 2), 2);

            Assert.Equal(10, Cmd(State.TEX_POWER_RESET, unit, 2));
            Assert.Equal(10, Cmd(State.TEX_POWER_ON, unit, 2));
            Assert.True(WaitFor(() => ((HostExecution)unit.Execution).Terminated));
            Thread.Sleep(100);
            // The secondary limit's Recover_Time_2 of 2 s applies, not Recover_Time.
            Assert.Equal(-2, Cmd(State.TEX_POWER_OFF, unit, 2));
            // After recovery the row again shows the full 10 s.
            Assert.True(WaitFor(() => Row(2)?.PowerTime == "00:10"));
        }

        [Fact]
        public void PowerOnBeforeALongerSecondaryRecoveryEndsIsAPenalty()
        {
            var unit = Unit("SN-SECOND-LONG");
            // Recover_Time_2 (4 s) is longer than Recover_Time (1 s), so the two recoveries can be
            // told apart by timing.
            Start(unit, Options(10, 0, 1, 2, 1, secondary: true, maxCumulative: 1, recover2: 4), 6);

            Assert.Equal(10, Cmd(State.TEX_POWER_RESET, unit, 6));
            Assert.Equal(10, Cmd(State.TEX_POWER_ON, unit, 6));
            Assert.True(WaitFor(() => ((HostExecution)unit.Execution).Terminated));
            Thread.Sleep(100);
            Assert.Equal(-4, Cmd(State.TEX_POWER_OFF, unit, 6));
            Thread.Sleep(1100);
            Assert.Equal(0, Cmd(State.TEX_POWER_ON, unit, 6));                   // past Recover_Time, not Recover_Time_2
        }

        [Fact]
        public void CoolingRatesBuyBackOffTimeAndLimitsAreChecked()
        {
            // Known unit, off for 6 s with nothing left. Rate 0/0 falls back to
            // ceil(recover / (max - margin)) : 1 = ceil(25 / 10) = 3 : 1.
            var unit = Unit("SN-KNOWN");
            var options = Options(10, 0, 25, 0, 0);
            Start(unit, options, 3);
            // 6 s off at 3:1 buys back 2 s.
            AssertResetBuysBack(options, unit, 6, 3, 1);                           // 2 s when nothing delays it

            // The client step sets the rate as "pass/buyBack", into the options too.
            Assert.False(Plugin.UsrPowerLimits("", "", "3/2", "", "", "", out bool occurred, out _, out _));
            Assert.Equal(3, options.GetValNumber("PluginSpecific.Options.Time_To_Pass"));
            // 6 s off at 3:2 buys back 6 * 2 / 3 = 4 s.
            AssertResetBuysBack(options, unit, 6, 3, 2);                           // 4 s when nothing delays it
            SaveRecord(options, unit, 60, 0);
            // 60 s off at 3:2 would buy back 40 s, more than max - margin = 10 - 0.
            Assert.Equal(10, Cmd(State.TEX_POWER_RESET, unit, 3));                // capped at max - margin

            // A margin of 60 s against a max of 10 s is rejected with MarginGreaterThanMax.
            Assert.True(Plugin.UsrPowerLimits("60", "", "", "", "", "", out occurred, out int code, out _, "60"));
            Assert.Equal((int)Plugin.ErrorCodes.MarginGreaterThanMax, code);
            // The rejected margin is still written into the options.
            Assert.Equal(60, options.GetValNumber("PluginSpecific.Options.Margin_Power_Time"));

            // A negative time is shown in angle brackets with the fraction dropped: 75 s is 01:15.
            Assert.Equal("< 01:15 >", f.Plugin.FormatTime(-75.4m));
            // Minutes are not folded into hours: 3725 s is 62 min 5 s.
            Assert.Equal("62:05", f.Plugin.FormatTime(3725m));
        }

        [Fact]
        public void DatabaseInterfaceKeepsRecordsInTheEPService()
        {
            var options = Options(5, 1, 6, 2, 1);
            var uut = Unit("SN-DB").Locals.GetPropertyObject("UUT");
            Assert.False(DatabaseInterface.UpdateDatabaseFile(uut, options, "100", "90", "", "7", "3", out _, out string m1), m1);
            // Empty strings leave fields unchanged, so the second write replaces only the time
            // stamp and the remaining time.
            Assert.False(DatabaseInterface.UpdateDatabaseFile(uut, options, "200", "", "", "6", "", out _, out string m2), m2);
            Assert.False(DatabaseInterface.ReadDatabaseFile(uut, options, out string stamp, out string down, out _,
                out string remaining, out string cumulative, out _, out string m3), m3);
            // The down time (90) and the cumulative time (3) survive from the first write.
            Assert.Equal(new[] { "200", "90", "6", "3" }, new[] { stamp, down, remaining, cumulative });
            Assert.False(DatabaseInterface.ReadPowerTimes(uut, options, true, out double downTime, out double upDuration, out _, out _));
            // Both legacy values read as zero because only the new-style fields were stored.
            Assert.Equal(0, downTime + upDuration);                               // no legacy keys stored

            // A serial number never written returns true and the UutNotFound code.
            Assert.True(DatabaseInterface.ReadDatabaseFile(Unit("SN-NEW").Locals.GetPropertyObject("UUT"), options,
                out _, out _, out _, out _, out _, out int code, out _));
            Assert.Equal((int)DatabaseInterface.ErrorCodes.UutNotFound, code);

            // Options without a Database_Address fail with PropertyNode.UnknownName as the error
            // code.
            Assert.True(DatabaseInterface.UpdateDatabaseFile(uut, new PropertyNode(), "1", "", "", "1", "", out code, out _));
            Assert.Equal(PropertyNode.UnknownName, code);
        }

        [Fact]
        public void TestExecutivePausesResumesAndStopsStoredExecutions()
        {
            var executive = f.VM.TestExecutive;
            var unit = Unit("SN-EXEC");
            var execution = (HostExecution)unit.Execution;
            // False means the context was stored without error.
            Assert.False(executive.SetSequenceContext(unit));
            executive.Pause();
            Assert.True(execution.Paused);
            executive.Resume();
            Assert.False(execution.Paused);
            // Stop drops the stored execution, so the Pause that follows leaves it running.
            executive.Stop();
            executive.Pause();
            Assert.False(execution.Paused);
            // A negative socket id comes back as socket 0.
            Assert.Equal(0, executive.UpdateSocket(new Socket { SocketId = -3 }).SocketId);
        }

        [Fact]
        public void UsersAreCreatedLoggedInAndChecked()
        {
            Engine engine = new EngineClass();
            // Creates any missing default users and groups in the engine's users file, with
            // Operator holding "user" and Administrator holding "administrator".
            Assert.True(TestStand.UserManagement.VerifyDefaultUsersAndGroupsExist(engine, out _, true));
            Assert.Equal(new[] { "user" }, (string[])engine.GetUserGroup("Operator").Members.GetValVariant("", 0));
            Assert.Equal(new[] { "administrator" }, (string[])engine.GetUserGroup("Administrator").Members.GetValVariant("", 0));

            bool ok = false;
            Assert.Equal(AccessLevels.Administrator, f.VM.TestExecutive.Login("administrator", "<admin-password>", ref ok));
            Assert.True(ok);
            // A wrong password clears ok and falls back to Operator access.
            Assert.Equal(AccessLevels.Operator, f.VM.TestExecutive.Login("administrator", "wrong", ref ok));
            Assert.False(ok);
            Assert.Equal(AccessLevels.Operator, f.VM.TestExecutive.Login("user", "", ref ok));
            Assert.True(ok);
            Assert.True(f.VM.TestExecutive.IsUserAdmin("administrator"));
            Assert.False(f.VM.TestExecutive.IsUserAdmin("user"));

            engine.CurrentUser = engine.GetUser("administrator");
            // The group list follows engine.CurrentUser, set just above.
            Assert.Equal(new[] { "Administrator" }, TestStand.UserManagement.GetGroupListOfUser(engine));
            Assert.False(TestStand.UserManagement.VerifyUserExists(engine.UsersFile, "ghost", "", "Operator", out _));
        }

        [Fact]
        public void IntervalTimeAndSerializeRoundTrip()
        {
            // Fields may overflow their units: 99 min and 99 s are 99 * 60 + 99 = 6039 s.
            Assert.Equal(6039, IntervalTime.FromHmsString("0:99:99").Seconds);
            // More than three fields is not a valid time and gives 0 s.
            Assert.Equal(0, IntervalTime.FromHmsString("1:2:3:4").Seconds);
            Assert.Equal("1:02:05", IntervalTime.FromSeconds(3725).ToHmsString());
            // A negative time prints as a placeholder and not as digits.
            Assert.Equal("?:??:??", IntervalTime.FromSeconds(-1).ToHmsString());

            string file = Path.Combine(Path.GetTempPath(), "PowerMonitorTests.xml");
            var list = new List<string> { "a", "b" };
            Serialize.SerializeObject(list, file);
            Assert.Equal(list, Serialize.DeserializeObject<string>(file));
            File.Delete(file);
            // Once the file is deleted, deserializing it returns null and does not throw.
            Assert.Null(Serialize.DeserializeObject<string>(file));
        }
    }
}
