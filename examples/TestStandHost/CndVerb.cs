/*
 * Drives the AutomaticCND plug-in by hand through one measurement step over several runs. It
 * builds a TestStand-like tree: a root context, MainSequence calling Rails, and the "Measure Vout"
 * step. It initializes the plug-in, then for each value sets the step result, calls
 * CheckCndProgress, and calls StartCndTests on a failure. After each check it appends the run to
 * the Rails ResultList, so every check sees only the results of earlier runs.
 */
using System;
using NationalInstruments.TestStand.Interop.API;
using TSPlugin;

namespace TestStandHost
{
    public static partial class Program
    {
        /// <summary>
        /// cnd static|dynamic: the CND model plug-in's calls over a client sequence file
        /// (Static.seq or Dynamic.seq, matched in the project list shipped with 025): MainSequence
        /// calls Rails, whose step "Measure Vout" (limits 0-10, pcode P100) first fails at 12 and
        /// then measures the retest values. After each run the process model calls
        /// CheckCndProgress and logs the result; a failure calls StartCndTests.
        /// </summary>
        static int Cnd(string[] args)
        {
            string mode = args.Length > 1 ? args[1].ToLowerInvariant() : "static";
            // Static mode uses four values and dynamic mode five. Both start with 12.0, which
            // fails the 0 to 10 limits, followed by passing retest values.
            double[] values = mode == "dynamic" ? new[] { 12.0, 5.0, 5.2, 4.9, 5.1 } : new[] { 12.0, 5.0, 5.1, 4.9 };
            // The project list and policies are found through relative paths (ProjectFolder in the
            // .config, fastPolicyData in the list): the files shipped beside this program.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;

            var file = new HostSequenceFile { Path = "/station/sequences/" + (mode == "dynamic" ? "Dynamic.seq" : "Static.seq") };
            var root = new HostContext { ProcessModelClient = file };
            root.Locals.SetValNumber("UUT.TestSocketIndex", InsertIfMissing, 0);
            var main = new HostSequence("MainSequence", file);
            var call = main.AddStep(new HostStep("Rails", "SequenceCall"));
            main.AddStep(new HostStep("Power Down"));
            var rails = new HostSequence("Rails", file);
            rails.AddStep(new HostStep("Setup"));
            var step = rails.AddStep(new HostStep("Measure Vout", "NumericLimitTest"));
            // The name and code are written with embedded quotes because they are stored as quoted
            // string values, not as bare text.
            step.AdditionalResults.CustomResults.Add(new CustomResult { Name = "\"PDEL\"", Elements = { new CustomResultElement { ValueToLog = "\"P100\"" } } });
            step.AsPropertyObject().SetValString("Comp", InsertIfMissing, "GELE");
            var mainContext = new HostContext(root) { Sequence = main, Step = call };
            var client = new HostContext(mainContext) { Sequence = rails, Step = step };
            mainContext.Locals.NewSubProperty("ResultList", PropertyValueTypes.PropValType_Container, true, "", 0);
            client.Locals.NewSubProperty("ResultList", PropertyValueTypes.PropValType_Container, true, "", 0);

            var plugin = new PropertyNode("AutomaticCND");
            // The option MaxPcodes is set to 2 on the plug-in node, which only StartCndTests
            // receives below.
            plugin.SetValNumber("PluginSpecific.Options.MaxPcodes", InsertIfMissing, 2);
            var modelData = new PropertyNode("ModelData");
            modelData.SetValNumber("ModelOptions.NumTestSockets", InsertIfMissing, 1);
            var cnd = new AutomaticCND();
            // Initialize gets the root context and the model data with one test socket. Socket 0's
            // CND data is then reset before the first run.
            cnd.Initialize(root, modelData);
            cnd.ResetCndSocketData(0);

            for (int run = 0; run < values.Length; run++)
            {
                // The limits are inclusive: 12.0 gives Failed, while 5.0 and 10.0 give Passed.
                string status = values[run] >= 0 && values[run] <= 10 ? "Passed" : "Failed";
                step.AsPropertyObject().SetValNumber("Result.Numeric", InsertIfMissing, values[run]);
                step.AsPropertyObject().SetValString("Result.Status", InsertIfMissing, status);
                // Both next-step indexes are reset to -1 before each check, so the values printed
                // afterwards are only those the plug-in set during this run.
                client.NextStepIndex = mainContext.NextStepIndex = -1;
                Console.Write("{0} = {1} {2}:", step.Name, values[run], status);
                cnd.CheckCndProgress(client, step);
                // The name is printed again after the check so that any rename made by
                // CheckCndProgress shows.
                Console.Write(" checked, now '{0}'", step.Name);
                if (status == "Failed")
                {
                    Console.Write(" StartCndTests {0}", cnd.StartCndTests(client, step, plugin));
                }
                Console.WriteLine(", Rails next step {0}{1}, MainSequence next step {2}, full test {3}", client.NextStepIndex,
                    client.GotoCleanup ? " (cleanup)" : "", mainContext.NextStepIndex,
                    call.AsPropertyObject().Exists("Result.IsAFullTest") && call.AsPropertyObject().GetValBoolean("Result.IsAFullTest"));
                // GotoCleanup is cleared so a cleanup request from one run does not carry into the
                // next run.
                client.GotoCleanup = false;

                // n is the current element count, so the new result goes at the next free index.
                // For example, on the third run n is 2 and the entry is ResultList[2].
                int n = client.Locals.GetPropertyObjectElements("ResultList").Length;
                client.Locals.SetValString($"ResultList[{n}].TS.StepType", InsertIfMissing, "NumericLimitTest");
                client.Locals.SetValNumber($"ResultList[{n}].Numeric", InsertIfMissing, values[run]);
                client.Locals.SetValNumber($"ResultList[{n}].Limits.Low", InsertIfMissing, 0);
                client.Locals.SetValNumber($"ResultList[{n}].Limits.High", InsertIfMissing, 10);
                client.Locals.SetValString($"ResultList[{n}].Status", InsertIfMissing, status);
                client.Locals.SetValString($"ResultList[{n}].AdditionalResults[0].Code", InsertIfMissing, "P100");
            }

            // AdditionalData is printed only if a plug-in call created it under the root's UUT.
            if (root.Locals.Exists("UUT.AdditionalData"))
            {
                foreach (PropertyObject header in root.Locals.GetSubProperties("UUT.AdditionalData"))
                {
                    Console.WriteLine("UUT.AdditionalData.{0} = {1} (flags 0x{2:X})", header.Name, header.GetValString(""), header.GetFlags());
                }
            }
            return 0;
        }
    }
}
