/*
 * Retests failed pdel measurements automatically for each test socket, following a retest policy
 * that is loaded from the project settings matching the running client sequence file. Initialize
 * loads that policy into a static field and creates one dictionary per socket. When a step fails,
 * StartCndTests checks the enable settings and the pcode limit, then calls RunCndTests, which
 * records the (step, pcode) pair with retest number 1 and sends execution back to the step or to
 * main step 0. Each later pass of that step goes through CheckCndProgress, which reads the
 * measurement, chooses the next step through SetNextTestIndex, tags the step name and stores the
 * advanced retest number. Both static fields are shared by every instance, and Initialize must run
 * before the other public methods because they index _socketsUsingCnd.
 */
namespace TSPlugin
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization.Json;
    using System.Text;
    using COI.ProjectSettings;
    using TALSADEX.Core.Models;
    using TALSADEX.Data.Client;
    using NationalInstruments.TestStand.Interop.API;
    using Torvitec.Common.Logger;

    /// <summary>
    /// Automatically retests failed measurements according to the FAST retest policy of the project.
    /// </summary>
    public class AutomaticCND
    {
        /// <summary>
        /// GetProjectSettings reloads this object on every call and then searches its list for the
        /// project whose sequence files match the client file.
        /// </summary>
        private readonly ProjectSettingsListObject _projectSettings = new ProjectSettingsListObject();

        /// <summary>
        /// Indexed by socket number; each dictionary maps a (step, pcode) pair to its retest
        /// number. A positive value marks the retest in progress, and -1 marks a pair whose retests
        /// are finished but which still counts toward the MaxPcodes limit.
        /// </summary>
        private static Dictionary<Tuple<Step, string>, int>[] _socketsUsingCnd;
        /// <summary>
        /// Stays null when no policy could be read, and then StartCndTests and CheckCndProgress
        /// return without doing anything.
        /// </summary>
        private static FastRetestPolicy _fastRetestPolicy;

        /// <summary>
        /// Class that holds the requirements for retesting a failed test.
        /// </summary>
        private class RetestRequirements
        {
            /// <summary>
            /// In CheckCndProgress this is taken from the in-progress dictionary key, and
            /// CalculateStats uses it to pick the matching AdditionalResults codes.
            /// </summary>
            public string PCodeNumber { get; set; }

            /// <summary>
            /// RunCndTests starts this at 1, and CheckCndProgress loads it from the socket
            /// dictionary. UpdateRestestIndex sets it to -1 when the retests end.
            /// </summary>
            public int RetestIndex { get; set; }

            /// <summary>
            /// Filled by GetRetestRequirements. In Undefined mode it keeps its initializer value,
            /// which is 0 in CheckCndProgress.
            /// </summary>
            public int TotalRetests { get; set; }

            /// <summary>
            /// Only Static mode overwrites this, with IsFinalFullRequired. Both callers start it at
            /// true, so Dynamic mode always treats a full retest as required.
            /// </summary>
            public bool FullRetestRequired { get; set; }

            /// <summary>
            /// Set only in Dynamic mode for numeric comparisons while RetestIndex is still within
            /// InitialRetestsInDynamic. When the retests run out, this makes SetNextTestIndex
            /// compute Cpk.
            /// </summary>
            public bool CpkRequired { get; set; }

            /// <summary>
            /// When the computed Cpk is below this threshold, SetNextTestIndex repeats the same
            /// step again instead of finishing.
            /// </summary>
            public double CpkMin => 1.33;
        }

        private const string PluginSpecificOptions = "PluginSpecific.Options";

        /// <summary>
        /// Read from the plugin's property object. StartCndTests stops retesting once the socket
        /// dictionary holds this many entries, so a value of 0 stops retesting on the first
        /// failure.
        /// </summary>
        private const string MaxPcodes_Option = PluginSpecificOptions + ".MaxPcodes";

        /// <summary>
        /// Read from modelData. A missing or non-positive value still gives one socket.
        /// </summary>
        private const string NumTestSockets = "ModelOptions.NumTestSockets";

        /// <summary>
        /// Looked up in the root context's Locals, so every nested sequence of one execution
        /// resolves to the same socket.
        /// </summary>
        private const string TestSocketIndex = "UUT.TestSocketIndex";

        /// <summary>
        /// Replaces every socket dictionary, so any retest state left from an earlier run is
        /// dropped without restoring step names. Call ResetCndSocketData first if those names must
        /// be cleaned.
        /// </summary>
        public void Initialize(SequenceContext sequenceContext, PropertyObject modelData)
        {
            ProjectSettings projectSettings = this.GetProjectSettings(sequenceContext);

            if (projectSettings != null)
            {
                // When no project matches, the static policy is not reassigned and keeps whatever
                // an earlier call stored, which is null on the first call.
                _fastRetestPolicy = ReadFastRetestPolicy(projectSettings.FASTPolicyData, projectSettings.DatabaseName, projectSettings.Partition);
            }

            int sockets = 0;
            if (modelData.Exists(NumTestSockets, (int)PropertyOptions.PropOption_CaseInsensitiveLookup))
            {
                sockets = (int)modelData.GetValNumber(NumTestSockets, (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
            }

            // Clamping guarantees index 0 exists; for example a count of 0 or -2 becomes 1.
            sockets = (sockets < 1) ? 1 : sockets;

            // Create list of performed CND dictionaries for each expected test socket
            _socketsUsingCnd = new Dictionary<Tuple<Step, string>, int>[sockets];
            for (int x = 0; x < sockets; x++)
            {
                _socketsUsingCnd[x] = new Dictionary<Tuple<Step, string>, int>();
            }
        }

        /// <summary>
        /// A negative index is treated as 0, and an index past the array is ignored. Every tracked
        /// step gets its base name back before the dictionary is emptied, so a new UUT starts with
        /// no retest entries.
        /// </summary>
        public void ResetCndSocketData(int socketIndex)
        {
            socketIndex = (socketIndex < 0) ? 0 : socketIndex;

            // GetUpperBound(0) is Length - 1; for example, four sockets give 3.
            int upperBound = _socketsUsingCnd.GetUpperBound(0);

            if (socketIndex <= upperBound)
            {
                foreach (KeyValuePair<Tuple<Step, string>, int> entry in _socketsUsingCnd[socketIndex]) // index: test, retest count
                {
                    RemoveRetestFromStepName(entry.Key.Item1); // remove retest information in case station stops unexpectedly (e.g. station software crash)
                }

                // cleanup CND list for the socket to ensure we are starting fresh
                _socketsUsingCnd[socketIndex].Clear();
            }
        }

        /// <summary>
        /// Returns true only when RunCndTests was called and did not throw. The step attribute
        /// StepAutoCnd overrides the client local UseAutomaticCND, and that local defaults to true
        /// when missing.
        /// </summary>
        public bool StartCndTests(SequenceContext sequenceContext, Step step, PropertyObject automaticCndPlugin)
        {
            bool mainSequenceRunning = false;

            // Read with option 0, so unlike most lookups here it is not case-insensitive.
            int maxNumberOfPcodes = (int)automaticCndPlugin.GetValNumber(MaxPcodes_Option, 0);

            SequenceContext clientSequenceContext = null;
            // Finds the context on the call stack whose current step is this step. If none is
            // found, the variable stays null and the method returns false.
            FindClientSequenceContext(sequenceContext, ref clientSequenceContext, step);

            if (clientSequenceContext != null && _fastRetestPolicy != null)
            {
                bool globalCndSetting;
                if (clientSequenceContext.Locals.Exists("UseAutomaticCND", (int)PropertyOptions.PropOption_CaseInsensitiveLookup))
                {
                    globalCndSetting = clientSequenceContext.Locals.GetValBoolean("UseAutomaticCND", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
                }
                else
                {
                    // default to true
                    globalCndSetting = true;
                }

                bool useAutomaticCnd;
                if (step.AsPropertyObject().Attributes.Exists("StepAutoCnd", (int)PropertyOptions.PropOption_CaseInsensitiveLookup))
                {
                    useAutomaticCnd = step.AsPropertyObject().Attributes.GetValBoolean("StepAutoCnd", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
                }
                else
                {
                    // default to global setting
                    useAutomaticCnd = globalCndSetting;
                }

                Log<AutomaticCND>.Info($"Step CND Setting = {useAutomaticCnd}");
                Log<AutomaticCND>.Info($"Global CND Setting = {globalCndSetting}");

                var performedCND = new Dictionary<Tuple<Step, string>, int>(); // <TestStep, PCode> , Retest Number
                int socketIndex = GetSocketIndex(sequenceContext.Root);

                int upperBound = _socketsUsingCnd.GetUpperBound(0);

                // When the socket index is past the array, the empty local dictionary is used for
                // the checks below.
                if (socketIndex <= upperBound)
                {
                    performedCND = _socketsUsingCnd[socketIndex];
                }

                int pdelIndex = -1;
                // Returns the pcode of the first failing pdel measurement. An empty result means
                // nothing failed with a pdel code, so nothing else happens.
                string pcodeNumber = FindPCodeNumberAndIndex(clientSequenceContext, step, ref pdelIndex);
                if (!string.IsNullOrEmpty(pcodeNumber))
                {
                    var cndTest = new Tuple<Step, string>(null, string.Empty); // <retested step,pcode>
                    // Leaves cndTest as (null, empty) when no entry has a positive retest number.
                    FindInProgressCndTest(performedCND, ref cndTest);

                    // While some retest is in progress, a step whose run mode is not Normal still
                    // gets a suffix. The number comes from the in-progress entry, which may belong
                    // to another step.
                    if (cndTest.Item1 != null && step.GetRunModeEx(sequenceContext.Execution) != "Normal")
                    {
                        Log<AutomaticCND>.Warn($"{step.Name} test is set to {step.GetRunModeEx(sequenceContext.Execution)} instead of 'Normal'");
                        int retestIndex;
                        performedCND.TryGetValue(cndTest, out retestIndex);
                        AddRetestIndexToStepName(step, retestIndex);
                    }

                    // Every entry is counted, finished ones included. For example, with MaxPcodes
                    // 2 and two entries already stored, a new failure goes to the next step
                    // instead of starting a retest.
                    if (performedCND.Count >= maxNumberOfPcodes)
                    {
                        Log<AutomaticCND>.Warn($"Socket: {socketIndex}, Failure repeated or more than {maxNumberOfPcodes} different Pcode[s] failed during Auto CND mode, exceeding maximum allowed in settings. AutoCND halted.");
                        // Skips past the failing step so the sequence continues without a retest.
                        clientSequenceContext.NextStepIndex = step.StepIndex + 1;
                        mainSequenceRunning = false;
                    }
                    else if (useAutomaticCnd)
                    {
                        try
                        {
                            Log<AutomaticCND>.Info("Automatic CND Testing is enabled. Running CND tests.");
                            // Any exception is logged and reported as false instead of propagating
                            // into the engine.
                            RunCndTests(clientSequenceContext);
                            mainSequenceRunning = true;
                        }
                        catch (Exception ex)
                        {
                            mainSequenceRunning = false;
                            Log<AutomaticCND>.Error($"RunCndTests had exception: {ex}");
                        }
                    }
                }
            }

            return mainSequenceRunning;
        }

        /// <summary>
        /// Acts only when the socket's in-progress entry belongs to this step. It merges results
        /// from the client and main sequences, decides the next step, renames the step and writes
        /// the advanced retest number back.
        /// </summary>
        public void CheckCndProgress(SequenceContext sequenceContext, Step step)
        {
            SequenceContext processModelSeqContext = sequenceContext.Root;

            SequenceContext clientSequenceContext = null;
            FindClientSequenceContext(sequenceContext, ref clientSequenceContext, step);

            SequenceContext mainSeqContext = null;
            // Calling without a step finds the context running the main sequence, whose ResultList
            // holds earlier passes made at main level.
            FindClientSequenceContext(sequenceContext, ref mainSeqContext);

            if (clientSequenceContext == null || _fastRetestPolicy == null)
            {
                return;
            }

            // These defaults hold when no measurement index is found; in that case only
            // RetestIndex is updated below, from the dictionary.
            var retestRequirements = new RetestRequirements()
            {
                RetestIndex = -1,
                TotalRetests = 0,
                PCodeNumber = string.Empty,
                FullRetestRequired = true,
                CpkRequired = false,
            };
            var stepResult = 0.0;
            PropertyObject[] resultList = null;

            int socketIndex = GetSocketIndex(processModelSeqContext);

            var performedCND = new Dictionary<Tuple<Step, string>, int>(); // <TestStep, PCode> , Retest Number
            int upperBound = _socketsUsingCnd.GetUpperBound(0);
            if (socketIndex <= upperBound)
            {
                performedCND = _socketsUsingCnd[socketIndex];
            }

            // Clean up retest string in test step names that are no longer in progress
            // Needed in case the station does an emergency stop, crashes, etc...
            RemoveRetestStringFromSteps(performedCND);

            // check if active retest is ongoing
            var cndTest = new Tuple<Step, string>(null, string.Empty); // <retested step,pcode>

            var retestsDoneForThisStep = false;
            if (clientSequenceContext.Locals.Exists("ResultList", (int)PropertyOptions.PropOption_CaseInsensitiveLookup))
            {
                resultList = clientSequenceContext.Locals.GetPropertyObjectElements("ResultList", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
            }

            // When the step runs inside a subsequence, the main sequence results are appended so
            // that passes made there are also searched.
            if (!clientSequenceContext.Equals(mainSeqContext) && mainSeqContext.Locals.Exists("ResultList", (int)PropertyOptions.PropOption_CaseInsensitiveLookup))
            {
                PropertyObject[] mainResults = mainSeqContext.Locals.GetPropertyObjectElements("ResultList", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
                resultList = resultList.Concat(mainResults).ToArray();
            }

            FindInProgressCndTest(performedCND, ref cndTest);
            if (cndTest.Item1 == null)
            {
                return;
            }

            // A retest of a different step is running, so this step is left untouched.
            if (!cndTest.Item1.Equals(step))
            {
                return;
            }

            string pCodeNumber = retestRequirements.PCodeNumber = cndTest.Item2;

            var poResultList = new List<PropertyObject>();
            // Collects the numeric-limit results tagged with this pcode, including those inside
            // subsequence calls; they feed CalculateStats.
            GetPcodeResultList(resultList, ref pCodeNumber, ref poResultList);

            int measurementIndex = -1;
            // Stays -1 when no pdel expression evaluates exactly to this pcode; then no jump is
            // chosen, and only the name and counter are updated.
            FindMeasurementIndex(clientSequenceContext, step, retestRequirements.PCodeNumber, ref measurementIndex);

            int retestIndex;
            // Holds the current retest number; for example, it is 1 on the first pass after
            // RunCndTests.
            performedCND.TryGetValue(cndTest, out retestIndex);

            retestRequirements.RetestIndex = retestIndex;

            if (measurementIndex >= 0)
            {
                GetStepResult(step, measurementIndex, ref stepResult);
                // RetestIndex is already set from the dictionary, so Dynamic mode can choose
                // between the initial and total retest counts.
                GetRetestRequirements(step, ref retestRequirements, measurementIndex);

                SetNextTestIndex(ref clientSequenceContext, retestRequirements, stepResult, poResultList.ToArray(), cndTest, ref retestsDoneForThisStep);
            }

            // modify step name to identify it as retest
            AddRetestIndexToStepName(step, retestRequirements);

            // update retest index to be used on next iteration
            UpdateRestestIndex(ref retestRequirements, retestsDoneForThisStep);

            // remove the previous entry
            performedCND.Remove(cndTest);

            // add the updated information to the list
            performedCND.Add(cndTest, retestRequirements.RetestIndex);
            // When the dictionary came from the array, this stores the same object back.
            _socketsUsingCnd[socketIndex] = performedCND;
        }

        /// <summary>
        /// Only entries holding -1, meaning finished, are restored, so the suffix of an in-progress
        /// retest survives.
        /// </summary>
        private static void RemoveRetestStringFromSteps(Dictionary<Tuple<Step, string>, int> performedCND)
        {
            foreach (KeyValuePair<Tuple<Step, string>, int> entry in performedCND) // index: test, retest count
            {
                if (entry.Value < 0)
                {
                    RemoveRetestFromStepName(entry.Key.Item1); // remove retest information in case station stops unexpectedly (e.g. station software crash)
                }
            }
        }

        /// <summary>
        /// Returns the first project that has any sequence file whose lower-cased path occurs
        /// inside the client file path, or null when none matches.
        /// </summary>
        private ProjectSettings GetProjectSettings(SequenceContext sequenceContext)
        {
            ProjectSettings currentProjectSettings = null;
            this._projectSettings.Load();
            bool correctProject = false;
            foreach (ProjectSettings projectSettings in this._projectSettings.ProjectSettingsList)
            {
                foreach (string sequenceFile in this.GetSequencesFiles(projectSettings.SequenceFolderPath))
                {
                    // Sequence folder path is the path of .seq or sub directory containing .seq
                    // Sequence folder path is unaware of folder structure (e.g. \s87z001\*.seq)
                    if (sequenceContext.ProcessModelClient.Path.ToLower().Contains(sequenceFile.ToLower()))
                    {
                        correctProject = true;
                        break;
                    }
                }

                if (correctProject)
                {
                    currentProjectSettings = projectSettings;
                    break;
                }
            }

            return currentProjectSettings;
        }

        /// <summary>
        /// A path ending in ".seq" is returned as it is. Otherwise, the .seq files of each
        /// immediate subdirectory are listed, but not files lying directly in the folder. An empty
        /// or null path gives an empty list, and on an IO error the files gathered so far are
        /// returned.
        /// </summary>
        private IEnumerable<string> GetSequencesFiles(string seqFolderPath)
        {
            List<string> sequenceFiles = new List<string>();

            if (!string.IsNullOrEmpty(seqFolderPath))
            {
                try
                {
                    if (seqFolderPath.ToLower().EndsWith(".seq"))
                    {
                        sequenceFiles.Add(seqFolderPath);
                    }
                    else
                    {
                        foreach (string dir in Directory.GetDirectories(seqFolderPath))
                        {
                            sequenceFiles.AddRange(Directory.GetFiles(dir, "*.seq", SearchOption.TopDirectoryOnly));
                        }
                    }
                }
                catch (Exception e)
                {
                    Log<AutomaticCND>.Error($"Unable to Locate Sequence(s): {e}");
                }
            }

            return sequenceFiles;
        }

        /// <summary>
        /// Walks the results depth-first, so subsequence results are added before the result of
        /// their calling step. A result is added once for each of its AdditionalResults entries
        /// whose Code matches, ignoring case.
        /// </summary>
        private void GetPcodeResultList(PropertyObject[] resultList, ref string pCodeNumber, ref List<PropertyObject> poResultList)
        {
            foreach (PropertyObject result in resultList)
            {
                // Concat Subsequence's ReultLists to local ResultList
                if (result.Exists("TS.SequenceCall.ResultList", (int)PropertyOptions.PropOption_CaseInsensitiveLookup))
                {
                    this.GetPcodeResultList(result.GetPropertyObjectElements("TS.SequenceCall.ResultList", (int)PropertyOptions.PropOption_CaseInsensitiveLookup), ref pCodeNumber, ref poResultList);
                }

                // Contains matches both NumericLimitTest and NI_MultipleNumericLimitTest step
                // types.
                if (result.Exists("AdditionalResults", (int)PropertyOptions.PropOption_CaseInsensitiveLookup) && result.GetValString("TS.StepType", (int)PropertyOptions.PropOption_CaseInsensitiveLookup).ToLower().Contains("NumericLimitTest".ToLower()))
                {
                    PropertyObject[] additionalResults = result.GetPropertyObjectElements("AdditionalResults", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
                    foreach (PropertyObject additionalResult in additionalResults)
                    {
                        if (additionalResult.Exists("Code", (int)PropertyOptions.PropOption_CaseInsensitiveLookup) && additionalResult.GetValString("Code", (int)PropertyOptions.PropOption_CaseInsensitiveLookup).ToLower().Equals(pCodeNumber.ToLower()))
                        {
                            poResultList.Add(result);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finished retests become -1. Otherwise a value of 0 or more moves up by one, for example
        /// 2 becomes 3, while -1 stays -1.
        /// </summary>
        private static void UpdateRestestIndex(ref RetestRequirements retestRequirements, bool retestsDoneForThisStep)
        {
            if (retestsDoneForThisStep)
            {
                retestRequirements.RetestIndex = -1;
                return;
            }

            if (retestRequirements.RetestIndex > -1)
            {
                retestRequirements.RetestIndex++;
            }
        }

        private static void AddRetestIndexToStepName(Step step, RetestRequirements retestRequirements)
        {
            string retestStatus = string.Empty;
            if (retestRequirements.RetestIndex > 0 && retestRequirements.RetestIndex <= retestRequirements.TotalRetests)
            {
                retestStatus = $": Retest #{retestRequirements.RetestIndex}";
            }

            // The base name is read from the sequence file's copy of the step, found by index in
            // the Main group, so repeated renames never stack suffixes.
            step.Name = step.Sequence.SequenceFile.GetSequenceByName(step.Sequence.Name).GetStep(step.StepIndex, StepGroups.StepGroup_Main).Name + retestStatus;
        }

        private static void AddRetestIndexToStepName(Step step, int retestIndex)
        {
            // Unlike the other overload, this always adds a suffix, even for 0.
            string retestStatus = $": Retest #{retestIndex}";

            step.Name = step.Sequence.SequenceFile.GetSequenceByName(step.Sequence.Name).GetStep(step.StepIndex, StepGroups.StepGroup_Main).Name + retestStatus;
        }

        private static void RemoveRetestFromStepName(Step step)
        {
            step.Name = step.Sequence.SequenceFile.GetSequenceByName(step.Sequence.Name).GetStep(step.StepIndex, StepGroups.StepGroup_Main).Name;
        }

        /// <summary>
        /// When the retests are used up, it marks them done, or with Cpk required, computes
        /// statistics and repeats the step while Cpk is too low. Otherwise, for a retest index of 0
        /// or more, it picks the jump target from the policy mode. Because clientSequenceContext is
        /// passed by ref, Dynamic mode can swap it for the main context.
        /// </summary>
        private static void SetNextTestIndex(ref SequenceContext clientSequenceContext, RetestRequirements retestRequirements, double stepResult, PropertyObject[] resultList, Tuple<Step, string> cndTest, ref bool retestsDoneForThisStep)
        {
            SequenceContext processModelSeqContext = clientSequenceContext.Root;
            Step step = clientSequenceContext.Step;

            SequenceContext mainSeqContext = null;
            FindClientSequenceContext(clientSequenceContext, ref mainSeqContext);

            // For example, with TotalRetests 3, indices 1 and 2 take the else branch, and index 3
            // ends the retests.
            if (retestRequirements.RetestIndex >= retestRequirements.TotalRetests)
            {
                retestsDoneForThisStep = true;
                if (retestRequirements.CpkRequired && resultList != null)
                {
                    CalculateStats(stepResult, resultList, retestRequirements.RetestIndex, retestRequirements.PCodeNumber, out double mean, out double stdev, out double cpk);

                    // CalculateStats leaves Cpk at 0 when it cannot compute it, so that case also
                    // repeats the step.
                    if (cpk < retestRequirements.CpkMin)
                    {
                        retestsDoneForThisStep = false;
                        // Trace with InitialRetestsInDynamic 3 and TotalRetestsNeededInDynamic 6:
                        // a low Cpk at index 3 moves the counter to 4. Then GetRetestRequirements
                        // sets the total to 6 without Cpk, so index 4 repeats the step, and at
                        // index 5 the main sequence restarts from step 0.
                        clientSequenceContext.NextStepIndex = step.StepIndex;
                    }

                    // for TIS & CND Summary Reports
                    processModelSeqContext.Locals.SetValString("UUT.AdditionalData.DEFINE_HEADER CND_Stats_PCode_" + retestRequirements.PCodeNumber, (int)PropertyOptions.PropOption_InsertIfMissing, "CND STATISTICS, S128");
                    processModelSeqContext.Locals.SetFlags("UUT.AdditionalData.DEFINE_HEADER CND_Stats_PCode_" + retestRequirements.PCodeNumber, (int)PropertyOptions.PropOption_CaseInsensitiveLookup, 8192);

                    // The entries are keyed per pcode, so several retested pcodes each get their
                    // own header and statistics entry.
                    processModelSeqContext.Locals.SetValString($"UUT.AdditionalData.CND_Stats_PCode_{retestRequirements.PCodeNumber}", (int)PropertyOptions.PropOption_InsertIfMissing, $"mean({mean:F3}) sigma({stdev:F5}) Cpk({cpk:F2})");
                    processModelSeqContext.Locals.SetFlags($"UUT.AdditionalData.CND_Stats_PCode_{retestRequirements.PCodeNumber}", (int)PropertyOptions.PropOption_CaseInsensitiveLookup, 8192);
                    // Only the Cpk branch returns here. Without Cpk, the retests are marked done
                    // and NextStepIndex is untouched, so the sequence moves on.
                    return;
                }
            }
            else if (retestRequirements.RetestIndex >= 0)
            {
                // A value of -1 means no branch chose a target and NextStepIndex stays as the
                // engine set it.
                int jumpIndex = -1;
                if (_fastRetestPolicy.RetestMode == RetestMode.Static)
                {
                    if (!retestRequirements.FullRetestRequired && _fastRetestPolicy.IsPartialAllowed)
                    {
                        // With no full retest required and partial retests allowed, the failed
                        // step alone is repeated.
                        jumpIndex = cndTest.Item1.StepIndex;
                    }
                    else if (retestRequirements.FullRetestRequired && !_fastRetestPolicy.IsPartialAllowed && mainSeqContext.StepIndex == mainSeqContext.Sequence.GetNumSteps(StepGroups.StepGroup_Main) - 1)
                    {
                        // if the failing test occurs on the last step of the main sequence and full
                        // regression is required later, allow the last step to run normally, then set to 0 next
                        jumpIndex = 0;
                        // Reached only when the failing step is the last main step. The jump to 0
                        // is still applied below, and step 0 is marked through Result.IsAFullTest.
                        SetFullTestFlag(mainSeqContext.Sequence.GetStep(jumpIndex, StepGroups.StepGroup_Main).AsPropertyObject());
                    }
                    else if (retestRequirements.FullRetestRequired && _fastRetestPolicy.IsPartialAllowed)
                    {
                        // With partial retests allowed, the step is repeated until the last
                        // retest, which restarts from step 0 instead.
                        jumpIndex = cndTest.Item1.StepIndex;

                        // Checking whether the next run is the last retest, if so run full test
                        if (retestRequirements.TotalRetests - retestRequirements.RetestIndex == 1)
                        {
                            // For example, with TotalRetests 3 and RetestIndex 2, the next pass is
                            // the last one, so it runs the full sequence.
                            jumpIndex = 0;
                            SetFullTestFlag(mainSeqContext.Sequence.GetStep(jumpIndex, StepGroups.StepGroup_Main).AsPropertyObject());
                        }
                    }
                    else if (!retestRequirements.FullRetestRequired && !_fastRetestPolicy.IsPartialAllowed)
                    {
                        // Writing back the current NextStepIndex keeps normal flow.
                        jumpIndex = clientSequenceContext.NextStepIndex;
                    }
                }

                // In Dynamic mode, the last retest with a full retest required unwinds to the main
                // sequence and restarts it from step 0. Every other retest repeats the failed
                // step.
                if (_fastRetestPolicy.RetestMode == RetestMode.Dynamic)
                {
                    if (retestRequirements.FullRetestRequired &&
                        retestRequirements.TotalRetests - retestRequirements.RetestIndex == 1) // check for last retest
                    {
                        jumpIndex = 0;

                        // Go back to main seqeunce before cleaning up and jumping
                        if (clientSequenceContext.CallStackDepth > 1)
                        {
                            // Marks cleanup on every context from the client up to, but not
                            // including, depth 1, so each subsequence exits before the main
                            // sequence jumps.
                            for (var seqCont = clientSequenceContext; seqCont.CallStackDepth > 1; seqCont = seqCont.Caller)
                            {
                                seqCont.GotoCleanup = true;
                            }

                            // Because the parameter is passed by ref, this also changes the
                            // caller's variable, and the jump below applies to the main sequence.
                            clientSequenceContext = mainSeqContext;
                        }

                        SetFullTestFlag(mainSeqContext.Sequence.GetStep(jumpIndex, StepGroups.StepGroup_Main).AsPropertyObject());
                    }
                    else
                    {
                        jumpIndex = cndTest.Item1.StepIndex;
                    }
                }

                // goto selected test step based on policy settings
                if (jumpIndex > -1)
                {
                    clientSequenceContext.NextStepIndex = jumpIndex;
                }
            }
        }

        /// <summary>
        /// Reads the live measurement value: the array element at the measurement index for
        /// multiple-numeric steps, or Result.Numeric for single-numeric steps. For other step types
        /// it returns false and leaves stepResult unchanged.
        /// </summary>
        private static bool GetStepResult(Step step, int measurementIndex, ref double stepResult)
        {
            bool commonMeasurement = false;

            if (step.StepType.Name.Equals("NI_MultipleNumericLimitTest"))
            {
                if (step.AsPropertyObject().Exists($"NumericArray[{measurementIndex}]", (int)PropertyOptions.PropOption_CaseInsensitiveLookup))
                {
                    stepResult = step.AsPropertyObject().GetValNumber($"NumericArray[{measurementIndex}]", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
                    commonMeasurement = true;
                }
            }
            else if (step.StepType.Name.Equals("NumericLimitTest"))
            {
                if (step.AsPropertyObject().Exists("Result.Numeric", (int)PropertyOptions.PropOption_CaseInsensitiveLookup))
                {
                    stepResult = step.AsPropertyObject().GetValNumber("Result.Numeric", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
                    commonMeasurement = true;
                }
            }

            return commonMeasurement;
        }

        /// <summary>
        /// Selects the last key whose pcode equals the given one, ignoring case. An empty pcode
        /// matches nothing and leaves cndTest unchanged.
        /// </summary>
        private static void FindMatchingCndTest(string pcodeNumber, Dictionary<Tuple<Step, string>, int> performedCND, ref Tuple<Step, string> cndTest)
        {
            foreach (Tuple<Step, string> entry in performedCND.Keys)
            {
                if (!string.IsNullOrEmpty(pcodeNumber) && pcodeNumber.ToLower().Equals(entry.Item2.ToLower()))
                {
                    cndTest = entry;
                }
            }
        }

        /// <summary>
        /// Selects the last entry in enumeration order with a positive retest number. Entries
        /// holding 0 or -1 are never selected.
        /// </summary>
        private static void FindInProgressCndTest(Dictionary<Tuple<Step, string>, int> performedCND, ref Tuple<Step, string> cndTest)
        {
            foreach (Tuple<Step, string> entry in performedCND.Keys) // index: test, retest count
            {
                performedCND.TryGetValue(entry, out int retestCount);
                if (retestCount > 0)
                {
                    cndTest = entry;
                }
            }
        }

        /// <summary>
        /// Evaluates each pdel custom result's logged expression in the client context and compares
        /// it exactly, case-sensitively, with the pcode.
        /// </summary>
        private static void FindMeasurementIndex(SequenceContext clientSequenceContext, Step step, string pcodeNumber, ref int measurementIndex)
        {
            int x = 0;
            for (x = 0; x < step.AdditionalResults.CustomResults.Count; x++)
            {
                if (step.AdditionalResults.CustomResults[x].Name.ToLower().Equals("\"pdel\""))
                {
                    string pcode = clientSequenceContext.AsPropertyObject().EvaluateEx(step.AdditionalResults.CustomResults[x].Elements[0].ValueToLog, 0)
                        .GetValString(string.Empty, 0);
                    if (pcode.Equals(pcodeNumber))
                    {
                        // TestStand reverses the naming order of CustomResults. The last index is the first defined.
                        measurementIndex = step.AdditionalResults.CustomResults.Count - x - 1;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Status defaults to Result.Status, and a per-measurement status replaces it when one
        /// exists. The first failing pdel, compared ignoring case, gives the pcode and sets
        /// pdelIndex to its reversed measurement index.
        /// </summary>
        private static string FindPCodeNumberAndIndex(SequenceContext clientSequenceContext, Step step, ref int pdelIndex)
        {
            string pcodeNumber = string.Empty;

            for (int i = 0; i < step.AdditionalResults.CustomResults.Count; i++)
            {
                if (step.AdditionalResults.CustomResults[i].Name.ToLower().Equals("\"pdel\""))
                {
                    string status = string.Empty;
                    if (step.AsPropertyObject().Exists("Result.Status", (int)PropertyOptions.PropOption_CaseInsensitiveLookup))
                    {
                        status = step.AsPropertyObject().GetValString("Result.Status", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
                    }

                    // TestStand reverses the naming order of CustomResults. The last index is the first defined.
                    int measurementIndex = step.AdditionalResults.CustomResults.Count - i - 1;
                    // For example, with 3 custom results, i = 0 maps to measurement 2.
                    if (step.AsPropertyObject().Exists($"Result.Measurement[{measurementIndex}].Status", (int)PropertyOptions.PropOption_CaseInsensitiveLookup))
                    {
                        status = step.AsPropertyObject().GetValString($"Result.Measurement[{measurementIndex}].Status", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
                    }

                    if (status.ToLower().Equals("failed"))
                    {
                        pcodeNumber = clientSequenceContext.AsPropertyObject()
                            .EvaluateEx(step.AdditionalResults.CustomResults[i].Elements[0].ValueToLog, 0)
                            .GetValString(string.Empty, 0);
                        pdelIndex = measurementIndex;
                        break;
                    }
                }
            }

            return pcodeNumber;
        }

        /// <summary>
        /// Returns 0 when the lookup is missing, and negative values are also clamped to 0.
        /// </summary>
        private static int GetSocketIndex(SequenceContext processModel)
        {
            int socketIndex = 0;
            if (processModel.Locals.Exists(TestSocketIndex, (int)PropertyOptions.PropOption_CaseInsensitiveLookup))
            {
                socketIndex = (int)processModel.Locals.GetValNumber(TestSocketIndex, (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
                socketIndex = (socketIndex < 0) ? 0 : socketIndex;
            }

            return socketIndex;
        }

        /// <summary>
        /// This will find the main seq/client step either starting at a specific step or just per sequence.
        /// </summary>
        /// <param name="sequenceContext">Client sequence context being passed in</param>
        /// <param name="clientSequenceContext">Client sequence context to be modified</param>
        /// <param name="step">Step if specific step object is required</param>
        private static void FindClientSequenceContext(SequenceContext sequenceContext, ref SequenceContext clientSequenceContext, Step step = null)
        {
            // if desire to add the step repeat for a failed pcode using the step's context
            if (step != null)
            {
                // Walks up through Caller for at most CallStackSize levels and stops at the first
                // context whose current step is the given step. If none matches, the ref value is
                // left as the caller set it.
                for (int callstackLevel = 0; callstackLevel < sequenceContext.Execution.ForegroundThread.CallStackSize; sequenceContext = sequenceContext.Caller, callstackLevel++)
                {
                    if (sequenceContext.Step.Equals(step))
                    {
                        clientSequenceContext = sequenceContext;
                        break;
                    }

                    if (sequenceContext.Caller == null)
                    {
                        break;
                    }
                }
            }
            else
            {
                // basic search for the main seq per call stack
                for (int callstackLevel = 0; callstackLevel < sequenceContext.Execution.ForegroundThread.CallStackSize; sequenceContext = sequenceContext.Caller, callstackLevel++)
                {
                    // Need to use .Name only because main.sequence returns a copy of the sequence file - but not by identical reference
                    if (sequenceContext.Main.Sequence.Name.Equals(sequenceContext.Sequence.Name))
                    {
                        // Selects the first context, going up the stack, whose sequence name
                        // equals its Main sequence name.
                        clientSequenceContext = sequenceContext;
                        break;
                    }

                    if (sequenceContext.Caller == null)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Any exception gives null, which turns StartCndTests and CheckCndProgress into no-ops.
        /// </summary>
        private static FastRetestPolicy ReadFastRetestPolicy(string cndPolicyFolder, string cndDatabase, string cndPartition)
        {
            EPDataClient cndDataClient = new EPDataClient(string.Empty, cndPolicyFolder);

            try
            {
                return cndDataClient.GetFastRetestPolicy(cndDatabase, cndPartition);
            }
            catch
            {
                // let this fully fail later during CND Tests
                return null;
            }
        }

        /// <summary>
        /// Starts a retest cycle for the failing step. It does nothing in interactive mode, when
        /// the retest mode is Undefined, or when no failed pcode is found.
        /// </summary>
        private static void RunCndTests(SequenceContext sequenceContext)
        {
            SequenceContext processModelSeqContext = sequenceContext.Root;
            Step clientStep = sequenceContext.Step;

            if (_fastRetestPolicy != null && !sequenceContext.Execution.InInteractiveMode)
            {
                // FindPCodeNumberAndIndex overwrites this with the reversed index of the failing
                // measurement. It stays 0 when no failure is found.
                int measurementIndex = 0;
                SequenceContext clientSequenceContext = null;
                FindClientSequenceContext(sequenceContext, ref clientSequenceContext, clientStep);
                string pcodeNumber = FindPCodeNumberAndIndex(clientSequenceContext, clientStep, ref measurementIndex);

                if (_fastRetestPolicy.RetestMode == RetestMode.Undefined || pcodeNumber.Equals(string.Empty))
                {
                    if (pcodeNumber.Equals(string.Empty))
                    {
                        Log<AutomaticCND>.Info($"No pcode for failed test: {clientStep.Name}, exiting AutoCND process early.");
                    }

                    if (_fastRetestPolicy.RetestMode == RetestMode.Undefined)
                    {
                        Log<AutomaticCND>.Info("FAST Retest Mode is Undefined, exiting AutoCND process early.");
                    }

                    return;
                }

                // Starts at the first retest. With the index at 1, Dynamic mode normally requires
                // Cpk for numeric checks.
                var retestRequirements = new RetestRequirements()
                {
                    RetestIndex = 1,
                    FullRetestRequired = true,
                };

                GetRetestRequirements(clientStep, ref retestRequirements, measurementIndex);

                int socketIndex = GetSocketIndex(processModelSeqContext);

                var cndTest = new Tuple<Step, string>(clientStep, pcodeNumber);

                var performedCND = new Dictionary<Tuple<Step, string>, int>();
                int upperBound = _socketsUsingCnd.GetUpperBound(0);
                if (socketIndex <= upperBound)
                {
                    performedCND = _socketsUsingCnd[socketIndex];
                }

                // Only a new pair with at least one retest is registered. A repeated pair, or a
                // policy giving 0 retests, logs a warning and moves to the next step.
                if (!performedCND.ContainsKey(cndTest) && retestRequirements.TotalRetests > 0)
                {
                    Log<AutomaticCND>.Info($"Running CND tests for {clientStep.Name}, pcode: {pcodeNumber}, socket Index: {socketIndex}");
                    performedCND.Add(cndTest, retestRequirements.RetestIndex);

                    // add updated information to _socketsUsingCnd
                    _socketsUsingCnd[socketIndex] = performedCND;

                    // Dynamic mode, or Static mode with partial retests allowed, repeats just the
                    // failing step.
                    if (_fastRetestPolicy.RetestMode == RetestMode.Dynamic || _fastRetestPolicy.IsPartialAllowed)
                    {
                        // retest the current step
                        sequenceContext.NextStepIndex = clientStep.StepIndex;
                    }

                    // This can only be done at the main sequence level
                    if (_fastRetestPolicy.RetestMode == RetestMode.Static && !_fastRetestPolicy.IsPartialAllowed)
                    {
                        // TestSequenceThread CallStack needs to be 1
                        while (sequenceContext.CallStackDepth > 1)
                        {
                            // Marks each subsequence for cleanup on the way up to depth 1, then
                            // restarts the main sequence at step 0.
                            sequenceContext.GotoCleanup = true;
                            sequenceContext = sequenceContext.Caller;
                        }

                        sequenceContext.NextStepIndex = 0;
                    }

                    // for TIS & CND Summary Reports
                    processModelSeqContext.Locals.SetValString("UUT.AdditionalData.DEFINE_HEADER CND_Status", (int)PropertyOptions.PropOption_InsertIfMissing, "CND STATUS, S128");
                    processModelSeqContext.Locals.SetFlags("UUT.AdditionalData.DEFINE_HEADER CND_Status", (int)PropertyOptions.PropOption_CaseInsensitiveLookup, 8192);

                    // The header and status strings are inserted if missing, so later retests of
                    // the same UUT overwrite the same entries.
                    processModelSeqContext.Locals.SetValString("UUT.AdditionalData.CND_Status", (int)PropertyOptions.PropOption_InsertIfMissing, "CND was attempted. Review test results to determine CND outcome.");
                    processModelSeqContext.Locals.SetFlags("UUT.AdditionalData.CND_Status", (int)PropertyOptions.PropOption_CaseInsensitiveLookup, 8192);
                }
                else
                {
                    Log<AutomaticCND>.Warn($"Failure repeated for {clientStep.Name}, pcode: {pcodeNumber}");
                    // Skipping the failing step avoids repeating a failure that has already been
                    // retested.
                    sequenceContext.NextStepIndex = clientStep.StepIndex + 1;
                }
            }
        }

        /// <summary>
        /// This sets the Total Retests, Full Retest and Cpk fields in the retestRequirements
        /// </summary>
        /// <param name="step">The <see cref="Step" /> step is the measurement step being tested.</param>
        /// <param name="retestRequirements">Updated retest requirements</param>
        /// <param name="measurementIndex">the index of the measurement to validate.</param>
        private static void GetRetestRequirements(Step step, ref RetestRequirements retestRequirements, int measurementIndex)
        {
            // The step-level Comp is used only when the per-measurement Comp is missing. An empty
            // comparison string counts as numeric.
            string compMember = "Comp";
            string extendedCompMember = $"Result.Measurement[{measurementIndex}].Comp";

            // In Undefined mode neither block runs, and the requirements keep the caller's values.
            if (_fastRetestPolicy.RetestMode == RetestMode.Static)
            {
                retestRequirements.TotalRetests = _fastRetestPolicy.Retests;
                retestRequirements.FullRetestRequired = _fastRetestPolicy.IsFinalFullRequired;
            }

            if (_fastRetestPolicy.RetestMode == RetestMode.Dynamic)
            {
                string measurementComparison = string.Empty;
                if (step.AsPropertyObject().Exists(extendedCompMember, (int)PropertyOptions.PropOption_CaseInsensitiveLookup))
                {
                    measurementComparison = step.AsPropertyObject().GetValString(extendedCompMember, (int)PropertyOptions.PropOption_CaseInsensitiveLookup).ToUpper();
                }
                else if (step.AsPropertyObject().Exists(compMember, (int)PropertyOptions.PropOption_CaseInsensitiveLookup))
                {
                    measurementComparison = step.AsPropertyObject().GetValString(compMember, (int)PropertyOptions.PropOption_CaseInsensitiveLookup).ToUpper();
                }

                // Pass/fail, string and EQ/NE checks use a fixed retest count, with no Cpk.
                if (step.StepType.Name.Equals("PassFailTest") || step.StepType.Name.Equals("StringValueTest") || measurementComparison.Equals("EQ") || measurementComparison.Equals("NE"))
                {
                    retestRequirements.TotalRetests = _fastRetestPolicy.RetestsNeededToClearAttributeFailure;
                }
                else
                {
                    retestRequirements.TotalRetests = _fastRetestPolicy.InitialRetestsInDynamic;
                    // For example, with InitialRetestsInDynamic 3, indices 1 to 3 need Cpk over 3
                    // retests, while index 4 switches to TotalRetestsNeededInDynamic.
                    if (retestRequirements.RetestIndex <= _fastRetestPolicy.InitialRetestsInDynamic)
                    {
                        retestRequirements.CpkRequired = true;
                    }
                    else
                    {
                        retestRequirements.TotalRetests = _fastRetestPolicy.TotalRetestsNeededInDynamic;
                    }
                }
            }
        }

        private static void SetFullTestFlag(PropertyObject stepObject)
        {
            // Creates the boolean first, since setting a value on a missing property is not
            // attempted here. Nothing in this class resets the flag to false.
            if (!stepObject.Exists("Result.IsAFullTest", (int)PropertyOptions.PropOption_CaseInsensitiveLookup))
            {
                stepObject.NewSubProperty("Result.IsAFullTest", PropertyValueTypes.PropValType_Boolean, false, string.Empty, 0);
            }

            stepObject.SetValBoolean("Result.IsAFullTest", 0, true);
        }

        /// <summary>
        /// Calculate mean and standard deviation using test results from a list of pcodes. Mean calculation includes the failed result if the result is within 4 sigmas.
        /// Cpk is computed whenever standard deviation is positive and non-zero.
        /// </summary>
        /// <param name="stepResult">Failed result</param>
        /// <param name="resultList">List of results that carry the pcode</param>
        /// <param name="retests">The number of retests to be performed</param>
        /// <param name="pcode">Pcode in concern</param>
        /// <param name="mean">Mean of the test results for the pcode in concern</param>
        /// <param name="stdev">Standard deviation</param>
        /// <param name="cpk">Calculated Cpk using the test results for the pcode in concern</param>
        private static void CalculateStats(double stepResult, PropertyObject[] resultList, int retests, string pcode, out double mean, out double stdev, out double cpk)
        {
            mean = 0;
            stdev = 0;
            cpk = 0;
            // The failed value counts as the first sample, so sampleCount starts at 1.
            var sumResults = stepResult;
            double upperResult;
            double lowerResult;

            double measuredResult = 0;
            // These defaults apply when limits are missing. Each matching result overwrites them,
            // so the last matching result's limits are used.
            double truePcodeLimit = double.MaxValue;
            double truePcodeLowLimit = double.MinValue;
            var sampleCount = 1;
            var sumSqrDev = 0.0;
            int indexIncrement;
            double measurement = 0;

            // 1. Sum the passing results.
            foreach (PropertyObject result in resultList)
            {
                if (result.Exists("AdditionalResults", (int)PropertyOptions.PropOption_CaseInsensitiveLookup) && result.GetValString("TS.StepType", (int)PropertyOptions.PropOption_CaseInsensitiveLookup).ToLower().Contains("NumericLimitTest".ToLower()))
                {
                    indexIncrement = -1;
                    int additionalResultSize = result.GetPropertyObjectElements("AdditionalResults", (int)PropertyOptions.PropOption_CaseInsensitiveLookup).GetLength(0);
                    foreach (PropertyObject additionalResult in result.GetPropertyObjectElements("AdditionalResults", (int)PropertyOptions.PropOption_CaseInsensitiveLookup))
                    {
                        ++indexIncrement;
                        if (additionalResult.Exists("Code", (int)PropertyOptions.PropOption_CaseInsensitiveLookup) && additionalResult.GetValString("Code", (int)PropertyOptions.PropOption_CaseInsensitiveLookup).ToLower().Equals(pcode.ToLower()))
                        {
                            // Turns the forward position into the reversed measurement index; for
                            // example, 3 entries with a match at position 0 give measurement 2.
                            indexIncrement = additionalResultSize - 1 - indexIncrement;

                            string status = string.Empty;
                            if (result.GetValString("TS.StepType", (int)PropertyOptions.PropOption_CaseInsensitiveLookup).ToLower().Equals("NumericLimitTest".ToLower()))
                            {
                                measurement = result.GetValNumber("Numeric", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
                                if (result.Exists("Limits.Low", (int)PropertyOptions.PropOption_CaseInsensitiveLookup))
                                {
                                    truePcodeLowLimit = result.GetValNumber("Limits.Low", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
                                }

                                if (result.Exists("Limits.High", (int)PropertyOptions.PropOption_CaseInsensitiveLookup))
                                {
                                    truePcodeLimit = result.GetValNumber("Limits.High", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
                                }

                                status = result.GetValString("Status", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
                            }
                            else if (result.GetValString("TS.StepType", (int)PropertyOptions.PropOption_CaseInsensitiveLookup).ToLower().Equals("NI_MultipleNumericLimitTest".ToLower()))
                            {
                                measurement = result.GetValNumber($"Measurement[{indexIncrement}].Data", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
                                if (result.Exists($"Measurement[{indexIncrement}].Limits.Low", (int)PropertyOptions.PropOption_CaseInsensitiveLookup))
                                {
                                    truePcodeLowLimit = result.GetValNumber($"Measurement[{indexIncrement}].Limits.Low", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
                                }

                                if (result.Exists($"Measurement[{indexIncrement}].Limits.High", (int)PropertyOptions.PropOption_CaseInsensitiveLookup))
                                {
                                    truePcodeLimit = result.GetValNumber($"Measurement[{indexIncrement}].Limits.High", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
                                }

                                status = result.GetValString($"Measurement[{indexIncrement}].Status", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
                            }

                            // Passing values raise the sum and count. A non-passing value is
                            // stored in measuredResult, and the last one found wins.
                            if (status.ToLower().Equals("passed"))
                            {
                                sumResults += measurement;
                                ++sampleCount;
                            }
                            else
                            {
                                measuredResult = measurement;
                            }
                        }
                    }
                }
            }

            // 2. Return if sample count does not match number of retests, otherwise compute initial mean
            if (sampleCount != retests)
            {
                // The counts must match exactly; with retests 3, exactly two passing results plus
                // the failed value are needed. Otherwise Cpk stays 0.
                Log<AutomaticCND>.Error("CalculateStats: sampleCount does not match known retest count, unable to compute mean. CND will perform maximum tests by setting cpk = 0.");
                return;
            }

            // For example, a failed value of 1.0 with passes of 2.0 and 3.0 gives a mean of 2.0.
            mean = sumResults / sampleCount;

            // 3. Compute sum of squared deviation
            sumSqrDev = Math.Pow(stepResult - mean, 2);

            // The second pass adds the squared deviation of every value not equal to
            // measuredResult, including values from passing results.
            foreach (PropertyObject result in resultList)
            {
                if (result.Exists("AdditionalResults", (int)PropertyOptions.PropOption_CaseInsensitiveLookup) && result.GetValString("TS.StepType", (int)PropertyOptions.PropOption_CaseInsensitiveLookup).ToLower().Contains("NumericLimitTest".ToLower()))
                {
                    indexIncrement = -1;
                    int additionalResultSize = result.GetPropertyObjectElements("AdditionalResults", (int)PropertyOptions.PropOption_CaseInsensitiveLookup).GetLength(0);
                    foreach (PropertyObject additionalResult in result.GetPropertyObjectElements("AdditionalResults", (int)PropertyOptions.PropOption_CaseInsensitiveLookup))
                    {
                        ++indexIncrement;
                        if (additionalResult.Exists("Code", (int)PropertyOptions.PropOption_CaseInsensitiveLookup) && additionalResult.GetValString("Code", (int)PropertyOptions.PropOption_CaseInsensitiveLookup).ToLower().Equals(pcode.ToLower()))
                        {
                            indexIncrement = additionalResultSize - 1 - indexIncrement;

                            if (result.GetValString("TS.StepType", (int)PropertyOptions.PropOption_CaseInsensitiveLookup).ToLower().Equals("NumericLimitTest".ToLower()))
                            {
                                measurement = result.GetValNumber("Numeric", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
                            }
                            else if (result.GetValString("TS.StepType", (int)PropertyOptions.PropOption_CaseInsensitiveLookup).ToLower().Equals("NI_MultipleNumericLimitTest".ToLower()))
                            {
                                measurement = result.GetValNumber($"Measurement[{indexIncrement}].Data", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
                            }

                            // Values equal to measuredResult are left out so the stored failed
                            // value is not counted here; it is added in step 5 only if it lies
                            // within 4 sigma.
                            if (measurement != measuredResult)
                            {
                                sumSqrDev += Math.Pow(measurement - mean, 2);
                            }
                        }
                    }
                }
            }

            // 4. recompute mean and standard deviation of m samples
            stdev = Math.Sqrt(sumSqrDev / (sampleCount));

            // The sum is divided by n, not n - 1. With deviations of 1, 0 and 1, the result is
            // sqrt(2/3), about 0.816.
            Log<AutomaticCND>.Info($"Initial calculations using {sampleCount} data samples: mean = {mean}, standard deviation = {stdev}");

            // 5. Recompute statistics (mean & stdev) after taking into account the outlier.
            if (measuredResult >= mean - (4 * stdev) && measuredResult <= mean + (4 * stdev))
            {
                // When no non-passing result was found, measuredResult is still 0, and that is the
                // value tested here.
                Log<AutomaticCND>.Info($"Fail result = {measuredResult} and is within 4 sigma ({(4 * stdev)}) of the passing retests mean.");
                sumResults += measuredResult;
                // The count is set to retests + 1, not incremented, so it assumes the earlier
                // check held.
                sampleCount = retests + 1; // reset to the expected count
                Log<AutomaticCND>.Info($"Updating stats using {sampleCount} data samples.");
                mean = sumResults / sampleCount;
                sumSqrDev += Math.Pow(measuredResult - mean, 2);
                stdev = Math.Sqrt(sumSqrDev / (sampleCount));

                Log<AutomaticCND>.Info($"Updated calculations: mean = {mean}, standard deviation = {stdev}");
            }

            // 6. Compute Cpk
            if (stdev > 0)
            {
                // Cpk is the smaller of the distances from the mean to the two limits, divided by
                // 3 sigma. For example, limits 0 and 5 with mean 2 and sigma 0.5 give min(2,
                // 1.33), which is 1.33.
                upperResult = Math.Abs(truePcodeLimit - mean) / (3 * stdev);
                lowerResult = Math.Abs(mean - truePcodeLowLimit) / (3 * stdev);
                cpk = Math.Min(upperResult, lowerResult);
                Log<AutomaticCND>.Info($"Cpk = {cpk} using {sampleCount} data samples.");
                return;
            }

            // Reached when every counted value equals the mean, so sigma is 0 and Cpk stays 0.
            Log<AutomaticCND>.Error("Standard Deviation is non-positive, unable to compute Cpk.");
        }

        private static Dictionary<string, string> ReadCndPolicySettings(string path)
        {
            Dictionary<string, string> cascadingPolicySettings = new Dictionary<string, string>();

            // The path is lower-cased before the replacement; for example, "C:\Seq\Main.seq"
            // becomes "c:\seq\main_CndPolicySettings.json".
            string jsonPath = path.ToLower().Replace(".seq", "_CndPolicySettings.json");

            if (File.Exists(jsonPath))
            {
                string jsonFile = File.ReadAllText(jsonPath);
                MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(jsonFile));
                // Expects a JSON object of string values. The as cast gives null if the result is
                // not that dictionary type.
                cascadingPolicySettings = new DataContractJsonSerializer(cascadingPolicySettings.GetType()).ReadObject(stream) as Dictionary<string, string>;
                stream.Close();
            }

            return cascadingPolicySettings;
        }
    }
}
