/*
 * Exercises two process-model plug-ins, each driven through PropertyNode and Host* objects that
 * play the engine's contexts. The first keeps power times per unit, either in a CSV file beside
 * the plug-in assembly or through a data service, and has a countdown dialog. The second is
 * automatic CND, which retests a failed step that carries a pcode, following the retest mode of
 * the project matched by sequence file. CND tests call the entry points in the engine's order: run
 * the step, let the plug-in start or check CND, then log the result. Fresh GUID serials keep
 * earlier rows in the shared CSV out of each test.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using COI.ProjectSettings;
using NationalInstruments.TestStand.Interop.API;
using TSPlugin;
using TrsServer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The TestStand plug-ins 009 (power times, power-cycle dialog) and 025 (automatic CND), with the
    /// tests playing the process model's part through the TestStand stand-in.
    /// </summary>
    [Collection("ProjectFolder")]
    public class PluginTests
    {
        /// <summary>
        /// Builds a UUT container with the fixed part number PN-1. The serial tells units apart,
        /// and part number and serial together key the stored power times.
        /// </summary>
        static PropertyNode Uut(string serial)
        {
            var uut = new PropertyNode("UUT");
            uut.SetValString("PartNumber", 1, "PN-1");
            uut.SetValString("SerialNumber", 1, serial);
            return uut;
        }

        /// <summary>
        /// Current time in seconds since the Unix epoch, the unit in which the stored power-down
        /// time is compared.
        /// </summary>
        static double NowUtcSeconds => (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;

        [Fact]
        public void CsvStoresPowerTimesPerUnit()
        {
            var uut = Uut("SN-" + Guid.NewGuid().ToString("N"));
            // The return is true only on an error. A unit with no row is not an error here and
            // yields zeros.
            Assert.False(CSVReaderWriter.ReadPowerTimes(uut, true, out double down, out double duration, out _, out _));
            Assert.Equal(0, down);
            Assert.Equal(0, duration);

            // Passing 0 as the down time stores the current time, as the range check below shows.
            Assert.False(CSVReaderWriter.LogPowerDownTime(uut, true, 0, out _, out _));
            // The duration lands in the same unit's row and keeps the down time just written.
            Assert.False(CSVReaderWriter.LogPowerUpDuration(uut, true, 12.5, out _, out _));
            Assert.False(CSVReaderWriter.ReadPowerTimes(uut, true, out down, out duration, out _, out string message));
            Assert.InRange(down, NowUtcSeconds - 5, NowUtcSeconds + 1);
            Assert.Equal(12.5, duration);
            string csv = Path.Combine(Path.GetDirectoryName(typeof(CSVReaderWriter).Assembly.Location), "UutLastPowerDown.csv");
            // Exactly one row for this part and serial, ending with the duration: later writes
            // update the row instead of adding another.
            Assert.Single(File.ReadAllLines(csv), line => line.StartsWith("PN-1," + uut.GetValString("SerialNumber") + ",") && line.EndsWith(",12.5"));

            var unknown = Uut("SN-" + Guid.NewGuid().ToString("N"));
            // With the flag false, logging for a unit without a row is an error reported as "Not
            // Found in", and no row is created, as the zero read below shows.
            Assert.True(CSVReaderWriter.LogPowerUpDuration(unknown, false, 1, out _, out message));
            Assert.Contains("Not Found in", message);
            Assert.False(CSVReaderWriter.ReadPowerTimes(unknown, false, out down, out duration, out _, out _));
            Assert.Equal(0, down + duration);
        }

        [Fact]
        public void CsvKeepsAFractionalDurationUnderACommaDecimalCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE, 12.5 formats as 12,5. The round trip must still give 12.5 even though
            // the CSV separates its fields with commas.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var uut = Uut("SN-" + Guid.NewGuid().ToString("N"));
                Assert.False(CSVReaderWriter.LogPowerUpDuration(uut, true, 12.5, out _, out _));
                Assert.False(CSVReaderWriter.ReadPowerTimes(uut, true, out _, out double duration, out _, out _));
                Assert.Equal(12.5, duration);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DatabaseStoresPowerTimesThroughTheDataService()
        {
            using (var server = new StandInServer())
            {
                // Hosts the data service on port 9137, the port in the address given in the
                // plug-in options below.
                server.StartEPData(9137);
                var plugin = new PropertyNode("ModelPlugin");
                plugin.SetValString("PluginSpecific.Options.Database_Address", 1, "net.tcp://localhost:9137/");
                var uut = Uut("SN-1");

                Assert.False(DatabaseInterface.ReadPowerTimes(uut, plugin, true, out double down, out double duration, out _, out _));
                Assert.Equal(0, down + duration);
                Assert.False(DatabaseInterface.LogPowerDownTime(uut, plugin, true, 0, out _, out _));
                Assert.False(DatabaseInterface.ReadPowerTimes(uut, plugin, true, out down, out duration, out _, out _));
                Assert.InRange(down, NowUtcSeconds - 5, NowUtcSeconds + 1);
                // Logging a down time leaves the duration at zero until the duration is logged
                // separately.
                Assert.Equal(0, duration);
                Assert.False(DatabaseInterface.LogPowerUpDuration(uut, plugin, true, 12.5, out _, out _));
                Assert.False(DatabaseInterface.ReadPowerTimes(uut, plugin, true, out down, out duration, out _, out _));
                Assert.InRange(down, NowUtcSeconds - 5, NowUtcSeconds + 1);
                Assert.Equal(12.5, duration);

                // A plug-in node without Database_Address makes the read fail, returning true
                // along with the error code checked next.
                Assert.True(DatabaseInterface.ReadPowerTimes(uut, new PropertyNode(), true, out _, out _, out int errorCode, out _));
                Assert.Equal(-17306, errorCode);
            }
        }

        [Fact]
        public void PowerCycleDialogCountsDown()
        {
            var dialog = new PowerCycleDialog();
            // 125.5 seconds shows as 02:05.5, that is minutes and seconds with the fraction kept.
            dialog.ShowDialog(0, 125.5m, 2, 1);
            // DoEvents lets the form handle pending messages, so its title and label are current
            // when read.
            Application.DoEvents();
            Assert.Equal("Power Cycle Wait Test Socket - 1", dialog.Text);
            var countdown = (Label)typeof(PowerCycleDialog).GetField("countdownIndicator", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
            Assert.Equal("02:05.5", countdown.Text);
            // The value counts as elapsed seconds: 125.5 − 10.25 = 115.25 s, shown as 01:55.25.
            dialog.UpdateIndicators(10.25m);
            Application.DoEvents();
            Assert.Equal("01:55.25", countdown.Text);
            dialog.CloseDialog();
            // Closing the dialog also disposes the form.
            Assert.True(dialog.IsDisposed);
        }

        /// <summary>
        /// The station's project list under the default ProjectFolder (one file name in the working
        /// directory under Mono): one project per retest mode, each matched by its sequence file.
        /// </summary>
        static void WriteProjectList()
        {
            // The static and dynamic projects use the policy files shipped beside the tests.
            string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Policies");
            // The NONE project gets its own folder with one policy whose retest mode is NONE. Its
            // file name joins the database name DB with the partition NONE.
            string undefined = Path.Combine(Path.GetTempPath(), "cnd-policies");
            Directory.CreateDirectory(undefined);
            File.WriteAllText(Path.Combine(undefined, "DB.NONE.json"), "{\"retestMode\":\"NONE\",\"retests\":2}");
            // Doubled braces in the interpolated string become literal JSON braces. Each project
            // is matched by its sequence file name and carries its partition.
            string Project(string seq, string folder, string partition) =>
                $"{{\"settings\":{{\"menuTitle\":\"{partition}\",\"sequenceFolderPath\":\"{seq}\",\"fastPolicyData\":\"{folder}\",\"databaseName\":\"DB\",\"partition\":\"{partition}\"}}}}";
            File.WriteAllText(@"C:\ProgramData\Torvitec\COI\ProjectSettings\COI.Project.List",
                "[" + Project("Static.seq", shipped, "STATIC") + "," + Project("Dynamic.seq", shipped, "DYNAMIC") + "," + Project("Undefined.seq", undefined, "NONE") + "]");
        }

        [Fact]
        public void ProjectListLoadsFromTheProjectFolder()
        {
            WriteProjectList();
            var list = new ProjectSettingsListObject();
            list.Load();
            // The order follows the file, so index 1 is the dynamic project.
            Assert.Equal(new[] { "STATIC", "DYNAMIC", "NONE" }, list.ProjectSettingsList.Select(p => p.Partition));
            Assert.Equal("Dynamic.seq", list.ProjectSettingsList[1].SequenceFolderPath);
            Assert.Equal("DB", list.ProjectSettingsList[1].DatabaseName);
        }

        /// <summary>
        /// A client sequence file with MainSequence calling Rails, whose step 1 "Measure Vout" (limits
        /// 0-10, pcode P100) is the one retested.
        /// </summary>
        class Station
        {
            /// <summary>
            /// One plug-in instance per station, so the CND state for socket 0 persists across
            /// Start and Check calls.
            /// </summary>
            public readonly AutomaticCND Cnd = new AutomaticCND();
            /// <summary>
            /// Root is the process model's context, Main runs MainSequence (whose step 0 calls
            /// Rails) and Client runs Rails at the retested step. Each child context is built from
            /// its parent.
            /// </summary>
            public readonly HostContext Root, Main, Client;
            public readonly HostStep Step;
            public readonly PropertyNode Plugin = new PropertyNode("AutomaticCND");

            /// <summary>
            /// The sequence file name selects the project from the project list, and with it the
            /// retest mode.
            /// </summary>
            public Station(string sequenceFile, bool withPcode = true)
            {
                var file = new HostSequenceFile { Path = "/station/sequences/" + sequenceFile };
                Root = new HostContext { ProcessModelClient = file };
                // Socket index 0 is the socket whose CND data is cleared below.
                Root.Locals.SetValNumber("UUT.TestSocketIndex", 1, 0);
                var main = new HostSequence("MainSequence", file);
                var call = main.AddStep(new HostStep("Rails", "SequenceCall"));
                main.AddStep(new HostStep("Power Down"));
                var rails = new HostSequence("Rails", file);
                rails.AddStep(new HostStep("Setup"));
                // Measure Vout sits at index 1 after Setup, so NextStepIndex 1 reruns it and 2
                // moves on to Teardown.
                Step = rails.AddStep(new HostStep("Measure Vout", "NumericLimitTest"));
                rails.AddStep(new HostStep("Teardown"));
                Main = new HostContext(Root) { Sequence = main, Step = call };
                Client = new HostContext(Main) { Sequence = rails, Step = Step };
                Main.Locals.NewSubProperty("ResultList", PropertyValueTypes.PropValType_Container, true, "", 0);
                Client.Locals.NewSubProperty("ResultList", PropertyValueTypes.PropValType_Container, true, "", 0);
                if (withPcode)
                {
                    // Name and value are quoted as expressions, and the value gives the step's
                    // pcode P100.
                    Step.AdditionalResults.CustomResults.Add(new CustomResult { Name = "\"PDEL\"", Elements = { new CustomResultElement { ValueToLog = "\"P100\"" } } });
                }
                Step.AsPropertyObject().SetValString("Comp", 1, "GELE");
                Plugin.SetValNumber("PluginSpecific.Options.MaxPcodes", 1, 2);
                var modelData = new PropertyNode("ModelData");
                modelData.SetValNumber("ModelOptions.NumTestSockets", 1, 1);
                // Initialize receives the root context and a model with one socket, and then
                // socket 0's CND data is cleared.
                Cnd.Initialize(Root, modelData);
                Cnd.ResetCndSocketData(0);
            }

            /// <summary>The step runs with this value; its result is logged once the plug-in has seen it.</summary>
            public void Run(double value)
            {
                var step = Step.AsPropertyObject();
                // The limits are inclusive: 0 and 10 pass, 12 fails and 5.2 passes.
                string status = value >= 0 && value <= 10 ? "Passed" : "Failed";
                step.SetValNumber("Result.Numeric", 1, value);
                step.SetValString("Result.Status", 1, status);
                // Setting -1 clears any index left from before, so a later assertion sees only
                // what the plug-in set.
                Client.NextStepIndex = -1;
            }

            public void Log()
            {
                var results = Client.Locals;
                // Appending at the current count adds one entry per logged run, in run order.
                int n = results.GetPropertyObjectElements("ResultList").Length;
                results.SetValString($"ResultList[{n}].TS.StepType", 1, "NumericLimitTest");
                results.SetValNumber($"ResultList[{n}].Numeric", 1, Step.AsPropertyObject().GetValNumber("Result.Numeric"));
                results.SetValNumber($"ResultList[{n}].Limits.Low", 1, 0);
                results.SetValNumber($"ResultList[{n}].Limits.High", 1, 10);
                results.SetValString($"ResultList[{n}].Status", 1, Step.AsPropertyObject().GetValString("Result.Status"));
                // Every entry carries pcode P100, whatever the step's custom results hold.
                results.SetValString($"ResultList[{n}].AdditionalResults[0].Code", 1, "P100");
            }

            /// <summary>
            /// Returns true when CND begins for the failed step, and sets the Client's next step.
            /// </summary>
            public bool Start() => Cnd.StartCndTests(Client, Step, Plugin);

            /// <summary>
            /// Called after each rerun of the step to choose what runs next.
            /// </summary>
            public void Check() => Cnd.CheckCndProgress(Client, Step);

            public string Header(string name) => Root.Locals.GetValString("UUT.AdditionalData." + name);

            public int HeaderFlags(string name) => Root.Locals.GetFlags("UUT.AdditionalData." + name);
        }

        [Fact]
        public void StaticCndRetestsTheStepInPlace()
        {
            WriteProjectList();
            var station = new Station("Static.seq");
            // 12 is above 10, so the step fails and CND can start.
            station.Run(12.0);
            Assert.True(station.Start());
            // Index 1 reruns Measure Vout in place.
            Assert.Equal(1, station.Client.NextStepIndex);
            Assert.Equal("CND was attempted. Review test results to determine CND outcome.", station.Header("CND_Status"));
            // The flags are checked both on the value and on its DEFINE_HEADER companion.
            Assert.Equal(8192, station.HeaderFlags("CND_Status"));
            Assert.Equal(8192, station.HeaderFlags("DEFINE_HEADER CND_Status"));
            station.Log();

            station.Run(12.0);
            station.Check();
            // Each rerun takes the step's name with its retest count.
            Assert.Equal("Measure Vout: Retest #1", station.Step.Name);
            Assert.Equal(1, station.Client.NextStepIndex);
            station.Log();

            station.Run(12.0);
            station.Check();
            Assert.Equal("Measure Vout: Retest #2", station.Step.Name);
            // After the second retest no further rerun is set.
            Assert.Equal(-1, station.Client.NextStepIndex);
            station.Log();

            // The check after the last logged retest gives the step its name back.
            station.Check();
            Assert.Equal("Measure Vout", station.Step.Name);

            station.Run(12.0);
            station.Start();
            // A new failure after the retests sends execution past the step to Teardown at index
            // 2.
            Assert.Equal(2, station.Client.NextStepIndex);
        }

        [Fact]
        public void DynamicCndEndsWithAFullTestAndStatistics()
        {
            WriteProjectList();
            var station = new Station("Dynamic.seq");
            station.Run(12.0);
            Assert.True(station.Start());
            Assert.Equal(1, station.Client.NextStepIndex);
            station.Log();

            // 5.0 passes, yet one pass is not enough and the step is rerun once more.
            station.Run(5.0);
            station.Check();
            Assert.Equal(1, station.Client.NextStepIndex);
            station.Log();

            station.Run(5.2);
            station.Check();
            // After the second pass Rails jumps to cleanup, and MainSequence reruns step 0 (the
            // Rails call), which is marked as a full test.
            Assert.True(station.Client.GotoCleanup);
            Assert.Equal(0, station.Main.NextStepIndex);
            Assert.True(station.Main.Sequence.GetStep(0, StepGroups.StepGroup_Main).AsPropertyObject().GetValBoolean("Result.IsAFullTest"));
            station.Log();

            station.Run(4.9);
            station.Check();
            // 5.0, 5.2 and 4.9 give mean 15.1 / 3 ≈ 5.033, population sigma √(0.04667 / 3) ≈
            // 0.12472 and Cpk = min(10 − 5.033, 5.033 − 0) / (3 × 0.12472) ≈ 13.27. The first
            // value, 12, is left out.
            Assert.Equal("mean(5.033) sigma(0.12472) Cpk(13.27)", station.Header("CND_Stats_PCode_P100"));
            Assert.Equal(8192, station.HeaderFlags("CND_Stats_PCode_P100"));
            Assert.Equal("CND STATISTICS, S128", station.Header("DEFINE_HEADER CND_Stats_PCode_P100"));
        }

        [Fact]
        public void CndJudgesTheMeasurementOfEachPcode()
        {
            // Custom results list the pcodes last-defined first: P200 is measurement 0, P100 measurement 1.
            WriteProjectList();
            // Built without the default pcode, so the two added below are the only ones.
            var station = new Station("Dynamic.seq", withPcode: false);
            foreach (string pcode in new[] { "P100", "P200" })
                station.Step.AdditionalResults.CustomResults.Add(new CustomResult { Name = "\"PDEL\"", Elements = { new CustomResultElement { ValueToLog = $"\"{pcode}\"" } } });
            var step = station.Step.AsPropertyObject();
            // The P200 measurement fails and the P100 measurement passes.
            step.SetValString("Result.Measurement[0].Status", 1, "Failed");
            step.SetValString("Result.Measurement[1].Status", 1, "Passed");
            step.SetValString("Result.Measurement[1].Comp", 1, "EQ");
            station.Run(12.0);
            // CND starts even though P100's own measurement passed.
            Assert.True(station.Start());

            station.Run(5.0);
            station.Check();
            // After the first rerun the step is run again, the same outcome as a first pass with a
            // single pcode.
            Assert.Equal(1, station.Client.NextStepIndex);
        }

        [Fact]
        public void CndLeavesEarlyWithoutPcodeOrRetestMode()
        {
            WriteProjectList();
            var noPcode = new Station("Static.seq", withPcode: false);
            noPcode.Run(12.0);
            // Without a pcode CND does not start, and the next step stays unset.
            Assert.False(noPcode.Start());
            Assert.Equal(-1, noPcode.Client.NextStepIndex);

            var undefined = new Station("Undefined.seq");
            undefined.Run(12.0);
            // In NONE retest mode Start sets no rerun and writes no CND_Status header.
            undefined.Start();
            Assert.Equal(-1, undefined.Client.NextStepIndex);
            Assert.False(undefined.Root.Locals.Exists("UUT.AdditionalData.CND_Status"));
        }
    }
}
