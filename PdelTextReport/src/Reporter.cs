/*
 * Turns TestStand step results into the rows of an IEEE-1545 style text report, and supplies
 * helpers for file naming and value formatting. There are two paths. ProcessResultList and
 * ProcessResultListOtf walk result lists and append rows at once, recursing into subsequence and
 * post-action result lists. PreProcessResultList walks the same data into the static
 * ResultListItems groups, and starts a new group when a step is flagged as a full test or repeats
 * a code already in the current group. Each group is later written by ProcessResultListIndex and
 * judged by ProcessTestStatusIndex, so InitializeResultListItems must reset the shared groups
 * before a new run is pre-processed. Header rows come from ProcessHeaderListStart and
 * ProcessHeaderListFinish, and every row is finally emitted through AppendReportSingleRow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using NationalInstruments.TestStand.Interop.API;
using TextReport;

namespace PdelTextReport
{
    /// <summary>
    /// All state lives in static fields, so every caller in the process shares the same result
    /// groups and the same code set.
    /// </summary>
    public static class Reporter
    {
        // ReSharper disable InconsistentNaming
        private const string TS = "TS";
        /// <summary>
        /// Both call kinds are checked in turn; when a result holds a ResultList under either
        /// prefix, that nested list is processed with the same options.
        /// </summary>
        private const string TSSequenceCall = "TS.SequenceCall";
        private const string TSPostAction = "TS.PostAction";
        /// <summary>
        /// When a result has no AsyncMode property, the presence of this property alone decides
        /// whether the on-the-fly path treats the result as part of the main sequence.
        /// </summary>
        private const string TSServer = "TS.Server";
        private const string TSStartTime = "TS.StartTime";
        /// <summary>
        /// On the on-the-fly path, results that carry this property are skipped entirely.
        /// </summary>
        private const string TSThreadComplete = "TS.ThreadComplete";
        /// <summary>
        /// When present on a call result, its numeric value replaces the thread id passed down into
        /// the nested result list.
        /// </summary>
        private const string AsyncId = "AsyncId";
        /// <summary>
        /// A true value marks the result as not part of the main sequence, which stops the
        /// on-the-fly path from descending into its nested calls.
        /// </summary>
        private const string AsyncMode = "AsyncMode";
        /// <summary>
        /// Upper bound on custom header rows read from one result; reading also stops at the first
        /// missing index, so a result yields between 0 and 200 rows.
        /// </summary>
        private const int CustomHeaderMaxElements = 200;
        /// <summary>
        /// GetPCode returns this when autogeneration finds no step name, and
        /// AppendReportDefineValue writes the text of double.MinValue in its place when it appears
        /// as a value.
        /// </summary>
        private const string MissingValue = "MISSING";
        private const string Sequence = "Sequence";
        private const string SequenceFile = "SequenceFile";
        private const string ResultList = "ResultList";
        /// <summary>
        /// Codes and descriptions are looked up first by the named "PDEL" entry and then by the
        /// indexed path; a non-empty value from the first path wins.
        /// </summary>
        private const string PcodeSearchStr1 = "AdditionalResults[\"PDEL\"].Code";
        private const string PcodeSearchStr2 = "AdditionalResults[0][0][0].Code";
        private const string DescriptionSearchStr1 = "AdditionalResults[\"PDEL\"].Description";
        private const string DescriptionSearchStr2 = "AdditionalResults[0][0][0].Description";
        /// <summary>
        /// GetLimitType returns a value read from this path as is, without mapping it to a report
        /// limit keyword.
        /// </summary>
        private const string LimitTypeSearchStr1 = "AdditionalResults[0][0][0].LimitType";
        /// <summary>
        /// Attribute that, when it exists and is true on a flagged header property, adds a
        /// DEFINE_HEADER row declaring that property as S128.
        /// </summary>
        private const string TorvitecPdelHeaderIsCustom = "Torvitec.PdelHeader.IsCustom";
        /// <summary>
        /// Declared type used for every custom DEFINE_HEADER row, whatever the header value holds.
        /// </summary>
        private const string StringDataType128Chars = "S128";
        /// <summary>
        /// Only sub-properties whose GetFlags result contains this bit are written as header rows
        /// in ProcessHeaderListStart.
        /// </summary>
        private const int HeaderDataItemFlag = 0x2000;

        /// <summary>
        /// Groups of pre-processed results keyed 0, 1, 2 and up; each group is one report, and
        /// inside a group each code appears once. New keys are always the current maximum plus one,
        /// so the keys stay consecutive.
        /// </summary>
        private static readonly Dictionary<int, Dictionary<string, ResultListItem>> ResultListItems = new Dictionary<int, Dictionary<string, ResultListItem>>
        {
            { 0, new Dictionary<string, ResultListItem>() }
        };

        /// <summary>
        /// Cleared when the header starts; no other shown code reads or writes it.
        /// </summary>
        private static readonly Dictionary<string, int> PCodesUsed = new Dictionary<string, int>();

        /// <summary>
        /// Tick count of the Unix epoch; Ts2UtcTime adds it so that seconds counted from that epoch
        /// become absolute DateTime ticks.
        /// </summary>
        private static readonly long EPOCH_1970_TICKS = new DateTime(1970, 1, 1, 0, 0, 0).Ticks;

        // ReSharper restore InconsistentNaming

        private static bool IsHandledCallback(string callbackName)
        {
            // Only results reached through these two callback names are reported on the on-the-fly
            // path; any other name is skipped.
            return callbackName == "SequenceCall" || callbackName == "PostAction";
        }

        /// <summary>
        /// Resets the shared groups so a new run starts with exactly one empty group 0.
        /// </summary>
        public static void InitializeResultListItems()
        {
            ResultListItems.Clear();
            // Group 0 must exist because CheckIfFullTestOrDuplicatePcode and GetCurrentDictionary
            // call Keys.Max(), which throws on an empty dictionary.
            ResultListItems.Add(0, new Dictionary<string, ResultListItem>());
        }

        /// <summary>
        /// Fills ResultListItems from a result list without writing rows, and reports where each
        /// group starts. The returned Count is the total number of groups, and NewReportIndices
        /// holds the element offsets at which the group count rose above the number of offsets
        /// recorded so far. Example: with one group on entry, element 0 records 0; if element 3
        /// then opens group 1, 3 is recorded, giving [0, 3] and Count 2.
        /// </summary>
        public static PdelFiles PreProcessResultList(ReportSection reportSection, PropertyObject resultList, ref PdelReportOptions options, ref PdelReportRuntimeVariables runtimeVariables, string sequence, string sequenceFile, int threadId)
        {
            //this function does a pre-process of the results and returns back what new reports need to be created.
            var elementCount = resultList.GetNumElements();
            // Local to this call, so a recursive call for a subsequence builds its own list, and
            // the outer call never sees that list.
            List<int> newReportStart = new List<int>();

            PdelFiles pdelFiles;
            // These first values are replaced after the loop, which sets both fields from the
            // final state.
            pdelFiles.Count = newReportStart.Count;
            pdelFiles.NewReportIndices = newReportStart.ToArray();

            for (var i = 0; i < elementCount; i++)
            {
                var result = resultList.GetPropertyObjectByOffset(i);
                // May add groups to the shared ResultListItems and, through PreProcessOneResult,
                // recurse into nested result lists.
                PreProcessOneResult(reportSection, result, ref options, ref runtimeVariables, sequence, sequenceFile, threadId, true);
                // At most one offset is recorded per element, even if that element opened several
                // groups.
                if (ResultListItems.Count > newReportStart.Count) //create a new report based on results
                    newReportStart.Add(i);
            }

            // Counts every group, including groups that existed before this call and groups opened
            // by nested lists.
            pdelFiles.Count = ResultListItems.Count;
            pdelFiles.NewReportIndices = newReportStart.ToArray();

            return pdelFiles;
        }

        /// <summary>
        /// Writes rows at once for every element and always descends into nested calls, because
        /// processSubsequenceCalls is passed as true.
        /// </summary>
        public static void ProcessResultList(ReportSection reportSection, PropertyObject resultList, ref PdelReportOptions options, ref PdelReportRuntimeVariables runtimeVariables, string sequence, string sequenceFile, int threadId)
        {
            var elementCount = resultList.GetNumElements();
            for (var i = 0; i < elementCount; i++)
            {
                //for each test within this list
                var result = resultList.GetPropertyObjectByOffset(i);
                // Through ProcessOneResult this recurses back into this method for each
                // SequenceCall or PostAction result list, so the whole call tree is walked depth
                // first.
                ProcessOneResult(reportSection, result, ref options, ref runtimeVariables, sequence, sequenceFile, threadId, true);
            }
        }

        /// <summary>
        /// Writes the rows of one pre-processed group; an index outside 0 to Count-1 writes
        /// nothing.
        /// </summary>
        public static void ProcessResultListIndex(ReportSection reportSection, int resultListIndex)
        {
            if (resultListIndex < 0 || ResultListItems.Count <= resultListIndex)
                return;

            // Rows come out in the dictionary's enumeration order of the group's codes.
            foreach (var result in ResultListItems[resultListIndex])
            {
                var value = result.Value;
                ProcessOneResultIndex(reportSection, value);
            }
        }

        /// <summary>
        /// PassFail, StringValue and CallExecutable items are written without a DEFINE_LIMIT row;
        /// NumericLimit and MultipleLimit items are written with one.
        /// </summary>
        private static void ProcessOneResultIndex(ReportSection reportSection, ResultListItem resultListItem)
        {
            if (resultListItem.TestType == TestType.PassFail || resultListItem.TestType == TestType.StringValue ||
                resultListItem.TestType == TestType.CallExecutable)
            {
                AppendDefineDataWithoutLimits(reportSection, resultListItem.Code, resultListItem.Description, resultListItem.DataType, resultListItem.Units,
                    resultListItem.Result, resultListItem.Comment);
            }
            else
            {
                AppendDefineDataWithLimits(reportSection, resultListItem.Code, resultListItem.Description, resultListItem.LimitDescription, resultListItem.DataType,
                    resultListItem.Units, resultListItem.LimitType, resultListItem.LowLimit, resultListItem.HighLimit, resultListItem.Result, resultListItem.Comment);
            }
        }

        /// <summary>
        /// Returns "Unknown" for an index outside the groups, "Failed" for an empty group or a
        /// group holding any item whose Status is not exactly "Passed", and "Passed" otherwise.
        /// </summary>
        public static string ProcessTestStatusIndex(int resultListIndex)
        {
            var normalizedTestStatus = "Passed";

            if (resultListIndex < 0 || ResultListItems.Count == 0 || ResultListItems.Count <= resultListIndex)
                return "Unknown";

            // The comparison is ordinal and case-sensitive, and a null item or null Status also
            // counts as not passed; for example, a group with one "Passed" and one "Skipped" item
            // gives "Failed".
            if (!ResultListItems[resultListIndex].Any() || ResultListItems[resultListIndex].Any(r => r.Value?.Status != normalizedTestStatus))
                normalizedTestStatus = "Failed";

            return normalizedTestStatus;
        }

        /// <summary>
        /// Writes the opening header rows, each as a padded "NAME = value;" line. Built-in keys
        /// come first in insertion order, then flagged sub-properties of additionalData. The method
        /// ends by clearing PCodesUsed.
        /// </summary>
        public static void ProcessHeaderListStart(ReportSection reportSection, PropertyObject additionalData, string serialNumber, string partNumber, string stationId, string operatorId, string startTime)
        {
            // Clearly display batch serial number even if empty by setting to "N/A".
            var batchSerialNumber = additionalData.Parent.GetValString("BatchSerialNumber", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
            // An empty or missing batch serial number is written as "N/A", so the header row is
            // always present.
            if (string.IsNullOrEmpty(batchSerialNumber))
                batchSerialNumber = "N/A";
            // TestSocketIndex from UI is -1 based. Force this to be >= 0.
            var tss = additionalData.Parent.GetValNumber("TestSocketIndex", (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
            // Any negative socket index is written as "0"; other values use the number's default
            // ToString.
            var testSocketIndex = tss < 0 ? "0" : tss.ToString();

            // OrderedDictionary keeps insertion order, which is the order in which the rows are
            // written; keys that start with "DEFINE_HEADER " produce declaration rows placed
            // before their value rows.
            var headers = new OrderedDictionary
            {
                {"TEST_DATA_STANDARD_VERSION", "IEEE-1545-1999"},
                {"DATA_FILE_WRITE_TIME", DateTime.Now.ToString("yyyyMMdd:HHmmss")},
                {"UUT_IDENTIFICATION", partNumber},
                {"TEST_START_TIME", startTime},
                {"TEST_OPERATOR", operatorId},
                {"UUT_SERIAL_NUMBER", serialNumber},
                {"TEST_SET_IDENTIFICATION", stationId},

                // Additional TestStand specific data elements.
                {"DEFINE_HEADER BATCH_SERIAL_NUMBER", "BATCH_SERIAL_NUMBER, S128"},
                {"BATCH_SERIAL_NUMBER", batchSerialNumber},
                {"DEFINE_HEADER TEST_SOCKET_INDEX", "TEST_SOCKET_INDEX, S128"},
                {"TEST_SOCKET_INDEX", testSocketIndex},
            };

            // Each flagged sub-property becomes a header row; sub-properties without the flag bit
            // are ignored.
            foreach (var additionalDatum in additionalData.GetSubProperties())
            {
                var attributes = additionalDatum.GetFlags();
                // The attribute must both exist and be true; when it is absent, the lookup of its
                // value is skipped.
                var isCustom = additionalDatum.Attributes.Exists(TorvitecPdelHeaderIsCustom, (int)PropertyOptions.PropOption_CaseInsensitiveLookup)
                               && additionalDatum.Attributes.GetValBoolean(TorvitecPdelHeaderIsCustom, (int)PropertyOptions.PropOption_CaseInsensitiveLookup);
                if ((attributes & HeaderDataItemFlag) == HeaderDataItemFlag)
                {
                    var name = additionalDatum.Name;
                    // The value is formatted by name from additionalData itself, so a sub-property
                    // name that reads as a path is looked up as that path.
                    var value = additionalData.GetFormattedValue(name);

                    // If it already exists, then we know it is a built in value, so
                    // no define is necessary, so remove the entry, adding it back in later if needed.
                    if (headers.Contains(name))
                        headers.Remove(name);

                    // Indexer assignment replaces an existing key in place or adds it at the end,
                    // so a custom item that matches a built-in define keeps that define's
                    // position.
                    if (isCustom)
                        headers["DEFINE_HEADER " + name] = name + ", " + StringDataType128Chars;

                    // Because a built-in key of the same name was removed above, an overridden
                    // built-in value moves to the end of the rows. For example, a flagged
                    // TEST_OPERATOR is written after TEST_SOCKET_INDEX.
                    headers[name] = value;
                }
            }

            foreach (DictionaryEntry entry in headers)
            {
                // Names are padded to 35 characters, so "TEST_OPERATOR" (13 characters) gets 22
                // trailing spaces before " = ".
                AppendReportDefineValuePaddedFirstColumn(reportSection, entry.Key.ToString(), entry.Value.ToString(), 35);
            }

            // Clears the shared code set at the start of each header.
            PCodesUsed.Clear();
        }

        /// <summary>
        /// Writes the closing TEST_STOP_TIME and UUT_TEST_STATUS rows, padded to the same
        /// 35-character column as the opening header.
        /// </summary>
        public static void ProcessHeaderListFinish(ReportSection reportSection, string overallStatus)
        {
            // The stop time uses the local clock in the same yyyyMMdd:HHmmss form as
            // DATA_FILE_WRITE_TIME.
            var endTimestamp = DateTime.Now.ToString("yyyyMMdd:HHmmss");

            var headers = new Dictionary<string, string>
            {
                { "TEST_STOP_TIME", endTimestamp },
                { "UUT_TEST_STATUS", overallStatus }
            };

            // Add final group of header values in same style as beginning sections.
            foreach (var entry in headers)
            {
                AppendReportDefineValuePaddedFirstColumn(reportSection, entry.Key, entry.Value, 35);
            }
        }

        /// <summary>
        /// Writes the custom header rows of each result in the list, recursing through nested call
        /// result lists.
        /// </summary>
        public static void ProcessCustomHeaderList(ReportSection reportSection, PropertyObject resultList)
        {
            var elementCount = resultList.GetNumElements();
            for (var i = 0; i < elementCount; i++)
            {
                //for each test within this list
                var result = resultList.GetPropertyObjectByOffset(i);
                // Passing true makes each result also descend into its SequenceCall and PostAction
                // result lists.
                ProcessOneCustomHeaderResult(reportSection, result, true);
            }
        }

        /// <summary>
        /// On-the-fly variant: callbackNames must have at least as many entries as the list has
        /// elements, since each name is read by the same offset as its result.
        /// </summary>
        public static void ProcessResultListOtf(ReportSection reportSection, PropertyObject resultList, int[] parentIds, string[] callbackNames, ref PdelReportOptions options, ref PdelReportRuntimeVariables runtimeVariables, string sequence, string sequenceFile, int threadId)
        {
            var elementCount = resultList.GetNumElements();
            for (var i = 0; i < elementCount; i++)
            {
                //for each test within this list
                if (!IsHandledCallback(callbackNames[i]))
                    continue;
                var result = resultList.GetPropertyObjectByOffset(i);
                // Results that carry the thread-complete marker write no rows and do not descend.
                if (result.Exists(TSThreadComplete))
                    continue;
                // Without AsyncMode, a result counts as main sequence only if it has TS.Server.
                // The flag then decides whether ProcessOneResult descends into nested calls; it
                // does not decide whether this result's own rows are written.
                var isMainSequence = result.Exists(AsyncMode) ? !result.GetValBoolean(AsyncMode) : result.Exists(TSServer);
                // The step's own rows are written at once; nested lists reached from here go
                // through ProcessResultList, which always descends further.
                ProcessOneResult(reportSection, result, ref options, ref runtimeVariables, sequence, sequenceFile, threadId, isMainSequence);
            }
        }

        /// <summary>
        /// Writes the rows for one step at once, then optionally recurses. Only the five recognised
        /// step types that also have TS.StartTime produce rows; a step whose code is empty after
        /// GetPCode is skipped silently.
        /// </summary>
        private static void ProcessOneResult(ReportSection reportSection, PropertyObject result, ref PdelReportOptions options, ref PdelReportRuntimeVariables runtimeVariables, string sequence, string sequenceFile, int threadId, bool processSubsequenceCalls)
        {
            var testType = GetTestType(result);

            // NotATest results write nothing here but can still hold nested result lists, handled
            // at the end of the method.
            if (testType == TestType.PassFail || testType == TestType.NumericLimit || testType == TestType.StringValue ||
                testType == TestType.MultipleLimit || testType == TestType.CallExecutable)
            {
                if (result.Exists(TSStartTime))
                {
                    // get the time it started
                    var timeUtc = TsToLocalTime(result.GetValNumber(TSStartTime), runtimeVariables.EngineStartTimeUtc);

                    // A fresh DateTimeFormatInfo is culture independent, so the time text does not
                    // depend on the machine's culture; for example, a start at 14:03:07.25 local
                    // time gives "14:03:07.250".
                    var df = new DateTimeFormatInfo();
                    var timePart = string.Format(df, "{0:HH}:{0:mm}:{0:ss}.{0:fff}", timeUtc);

                    Notation notation;
                    // Notation falls back to Scientific when the option is empty or names no
                    // Notation member; parsing ignores case.
                    if (string.IsNullOrEmpty(options.Notation) ||
                        !Enum.TryParse(options.Notation, true, out notation))
                    {
                        //default to scientific notation
                        notation = Notation.Scientific;
                    }

                    if (testType == TestType.NumericLimit)
                    {
                        // get the pcode
                        var pCode = GetPCode(result, PcodeSearchStr1, PcodeSearchStr2, 0, options.AutogenerateCodes);
                        // With autogeneration off, a step with no code under either path is left
                        // out of the report.
                        if (!string.IsNullOrEmpty(pCode))
                        {
                            var units = string.Empty;
                            // The description has commas, semicolons and equals signs replaced, so
                            // it cannot split the DEFINE_DATA fields.
                            var description = GetDescription(result, DescriptionSearchStr1, DescriptionSearchStr2);
                            //if applicable append optional comment
                            var reportComment = string.Empty;
                            // ReportText becomes a COMMENT row only when InsertComments is set.
                            if (options.InsertComments && result.Exists("ReportText"))
                                reportComment = result.GetFormattedValue("ReportText");
                            var lowLimit = string.Empty;
                            if (result.Exists("Limits.Low"))
                                lowLimit = result.GetFormattedValue("Limits.Low");
                            var highLimit = string.Empty;
                            if (result.Exists("Limits.High"))
                                highLimit = result.GetFormattedValue("Limits.High");
                            if (result.Exists("Units"))
                                units = result.GetFormattedValue("Units");
                            // Missing or empty units are written as "NONE".
                            if (string.IsNullOrEmpty(units))
                                units = "NONE";
                            // The limit type is read first from the indexed additional-results
                            // path, then from "Comp" mapped through GetLimitType.
                            var limitType = GetLimitType(result, LimitTypeSearchStr1, "Comp");
                            var resultValue = string.Empty;
                            // A missing Numeric property leaves the value empty, which
                            // InferDataType then reports as type "R".
                            if (result.Exists("Numeric"))
                                resultValue = result.GetFormattedValue("Numeric");

                            // InferDataType may rewrite the value and both limits (hex, binary,
                            // octal or scientific text) as well as choosing the data type.
                            var dataType = InferDataType(ref resultValue, ref lowLimit, ref highLimit, notation);
                            // Each description is prefixed with the step start time in brackets,
                            // for example "[14:03:07.250] Supply voltage".
                            AppendDefineDataWithLimits(reportSection, pCode, "[" + timePart + "] " + description,
                                options.LimitDescription,
                                dataType, units,
                                limitType, lowLimit, highLimit, resultValue, reportComment);
                        }
                    }
                    else if (testType == TestType.PassFail)
                    {
                        // get PCode
                        var pCode = GetPCode(result, PcodeSearchStr1, PcodeSearchStr2, 0, options.AutogenerateCodes);
                        if (!string.IsNullOrEmpty(pCode))
                        {
                            var units = "FLAG";
                            var description = GetDescription(result, DescriptionSearchStr1, DescriptionSearchStr2);

                            //if applicable append optional comment
                            var reportComment = string.Empty;
                            if (options.InsertComments && result.Exists("ReportText"))
                                reportComment = result.GetFormattedValue("ReportText");
                            // pass fail, need to convert from True/False to PASS/FAIL
                            var resultValue = string.Empty;
                            // A PassFail value of "True" becomes "TRUE"; a missing or empty value
                            // becomes "UNKNOWN". Either way the data type is the logical type "L"
                            // with units "FLAG".
                            if (result.Exists("PassFail"))
                                resultValue = result.GetFormattedValue("PassFail");
                            if (string.IsNullOrEmpty(resultValue))
                                resultValue = "UNKNOWN";
                            else
                                resultValue = resultValue.ToUpper(); //true|false -> TRUE|FALSE

                            var dataType = "L";

                            AppendDefineDataWithoutLimits(reportSection, pCode, "[" + timePart + "] " + description,
                                dataType, units,
                                resultValue, reportComment);
                        }
                    }
                    else if (testType == TestType.StringValue)
                    {
                        // get the PCode
                        var pCode = GetPCode(result, PcodeSearchStr1, PcodeSearchStr2, 0, options.AutogenerateCodes);
                        if (!string.IsNullOrEmpty(pCode))
                        {
                            var description = GetDescription(result, DescriptionSearchStr1, DescriptionSearchStr2);
                            //if applicable append optional comment
                            var reportComment = string.Empty;
                            if (options.InsertComments && result.Exists("ReportText"))
                                reportComment = result.GetFormattedValue("ReportText");
                            var resultValue = string.Empty;
                            if (result.Exists("String"))
                                resultValue = result.GetFormattedValue("String");
                            // String results are typed by length, so "ABC" is declared "S3" and an
                            // empty string "S0".
                            var dataType = $"S{resultValue.Length}";
                            var units = "NONE";
                            AppendDefineDataWithoutLimits(reportSection, pCode, "[" + timePart + "] " + description,
                                dataType, units,
                                resultValue, reportComment);
                        }
                    }
                    else if (testType == TestType.CallExecutable)
                    {
                        // get the PCode
                        var pCode = GetPCode(result, PcodeSearchStr1, PcodeSearchStr2, 0, options.AutogenerateCodes);
                        if (!string.IsNullOrEmpty(pCode))
                        {
                            var description = GetDescription(result, DescriptionSearchStr1, DescriptionSearchStr2);
                            //if applicable append optional comment
                            var reportComment = string.Empty;
                            if (options.InsertComments && result.Exists("ReportText"))
                                reportComment = result.GetFormattedValue("ReportText");
                            var resultValue = string.Empty;
                            // The exit code is written as formatted text and typed like a string,
                            // so an exit code of 0 is declared "S1".
                            if (result.Exists("ExitCode"))
                                resultValue = result.GetFormattedValue("ExitCode");
                            var dataType = $"S{resultValue.Length}";
                            var units = "NONE";
                            AppendDefineDataWithoutLimits(reportSection, pCode, "[" + timePart + "] " + description,
                                dataType, units,
                                resultValue, reportComment);
                        }
                    }
                    else if (testType == TestType.MultipleLimit)
                    {
                        //involves the multi-measurement test step type, so we have to do something a bit trickier
                        if (result.Exists("Measurement"))
                        {
                            // These four are declared outside the measurement loop. A measurement
                            // that lacks one of these properties reuses the text left by the
                            // previous measurement, including any rewrite made by InferDataType.
                            var resultValue = string.Empty;
                            var lowLimit = string.Empty;
                            var highLimit = string.Empty;
                            var units = string.Empty;
                            // Measurements are read from index 0 upward until the first index that
                            // does not exist, so a gap ends the loop.
                            for (var iAdditionalResult = 0;
                                result.Exists($"Measurement[{iAdditionalResult}]");
                                iAdditionalResult++)
                            {
                                //for each measurement within a multi-measurement test
                                var pCode = GetPCode(result,
                                    $"AdditionalResults[{iAdditionalResult}].Code", string.Empty,
                                    iAdditionalResult,
                                    options.AutogenerateCodes);
                                // Codes for a measurement come only from
                                // AdditionalResults[i].Code. When GetPCode autogenerates one, the
                                // measurement index is appended for every measurement after the
                                // first, keeping the codes within one step distinct.
                                if (!string.IsNullOrEmpty(pCode)) //you can get a measurement with no PCode
                                {
                                    var description = GetDescription(result,
                                        $"AdditionalResults[{iAdditionalResult}].Description", string.Empty);

                                    //if applicable append optional comment
                                    string reportComment;
                                    // Only the first measurement carries the step's ReportText
                                    // comment, so a step writes at most one COMMENT row.
                                    if (options.InsertComments && result.Exists("ReportText") && iAdditionalResult == 0)
                                        reportComment = result.GetFormattedValue("ReportText");
                                    else
                                        reportComment = string.Empty;

                                    if (result.Exists($"Measurement[{iAdditionalResult}].Data"))
                                        resultValue = result.GetFormattedValue(
                                            $"Measurement[{iAdditionalResult}].Data");
                                    if (result.Exists($"Measurement[{iAdditionalResult}].Limits.Low"))
                                        lowLimit = result.GetFormattedValue(
                                            $"Measurement[{iAdditionalResult}].Limits.Low");
                                    if (result.Exists($"Measurement[{iAdditionalResult}].Limits.High"))
                                        highLimit = result.GetFormattedValue(
                                            $"Measurement[{iAdditionalResult}].Limits.High");
                                    if (result.Exists($"Measurement[{iAdditionalResult}].Units"))
                                        units = result.GetFormattedValue($"Measurement[{iAdditionalResult}].Units");
                                    if (string.IsNullOrEmpty(units)) //default units to NONE
                                        units = "NONE";
                                    // Only the measurement's Comp is consulted here, mapped
                                    // through GetLimitType.
                                    var limitType = GetLimitType(result, string.Empty,
                                        $"Measurement[{iAdditionalResult}].Comp");
                                    var dataType = InferDataType(ref resultValue, ref lowLimit, ref highLimit, notation);
                                    AppendDefineDataWithLimits(reportSection, pCode,
                                        "[" + timePart + "] " + description,
                                        options.LimitDescription, dataType, units, limitType, lowLimit, highLimit,
                                        resultValue, reportComment);
                                }
                            }
                        }
                    }
                }
            }

            // When false, the step's nested SequenceCall and PostAction lists are not visited.
            if (!processSubsequenceCalls)
                return;
            // SequenceCall is checked before PostAction, so a step holding both writes the called
            // sequence's rows first.
            var callSubType = new[] { TSSequenceCall, TSPostAction };
            foreach (var callType in callSubType)
            {
                if (!result.Exists($"{callType}.{ResultList}"))
                    continue;

                // The thread id change persists for the PostAction pass that follows in this loop.
                if (result.Exists(AsyncId))
                    threadId = (int)result.GetValNumber(AsyncId);

                // subsequence call
                sequence = result.GetValString($"{callType}.{Sequence}");
                // sequence and sequenceFile are overwritten from the call record; they are then
                // passed along without being read in this file.
                sequenceFile = result.GetValString($"{callType}.{SequenceFile}");
                // get the result list out
                var resultList = result.GetPropertyObject($"{callType}.{ResultList}");
                // ProcessResultList always descends, so every deeper level is walked regardless of
                // this level's flag.
                ProcessResultList(reportSection, resultList, ref options, ref runtimeVariables, sequence,
                    sequenceFile, threadId);
            }
        }

        /// <summary>
        /// Mirrors ProcessOneResult, but stores each reportable measurement as a ResultListItem in
        /// the current group instead of writing rows. Missing limits are stored as "NONE", and the
        /// status is captured for ProcessTestStatusIndex.
        /// </summary>
        private static void PreProcessOneResult(ReportSection reportSection, PropertyObject result, ref PdelReportOptions options, ref PdelReportRuntimeVariables runtimeVariables, string sequence, string sequenceFile, int threadId, bool processSubsequenceCalls)
        {
            // Shared by every measurement of a multi-limit step, so a measurement with no Status
            // property keeps the previous measurement's status, or an empty status for the first,
            // and an empty status counts as not passed.
            var status = string.Empty;

            var testType = GetTestType(result);

            if (testType == TestType.PassFail || testType == TestType.NumericLimit || testType == TestType.StringValue ||
                testType == TestType.MultipleLimit || testType == TestType.CallExecutable)
            {
                if (result.Exists(TSStartTime))
                {
                    // These hold the text of the last measurement handled, in the same way as in
                    // ProcessOneResult.
                    var units = string.Empty;
                    var lowLimit = string.Empty;
                    var highLimit = string.Empty;
                    var resultValue = string.Empty;
                    var dataType = string.Empty;
                    var comment2 = string.Empty;

                    // get the time it started
                    var timeUtc = TsToLocalTime(result.GetValNumber(TSStartTime), runtimeVariables.EngineStartTimeUtc);
                    var df = new DateTimeFormatInfo();
                    var timePart = string.Format(df, "{0:HH}:{0:mm}:{0:ss}.{0:fff}", timeUtc);

                    Notation notation;
                    // The notation choice follows the same rule as in ProcessOneResult.
                    if (string.IsNullOrEmpty(options.Notation) ||
                        !Enum.TryParse(options.Notation, true, out notation))
                    {
                        //default to scientific notation
                        notation = Notation.Scientific;
                    }

                    //Find if this to be a full test, if so create a new result list item.
                    //If the pcode, already exist within the current result list, create a new result list
                    //item to handle the pcode, a new item will be created that will result in a new test
                    var resultListItem = CheckIfFullTestOrDuplicatePcode(result, string.Empty);

                    // This call's return value is replaced below by GetCurrentDictionary; its
                    // effect is that a step flagged IsAFullTest opens a new group whenever the
                    // current group already has items, so the step starts a new report.
                    if (testType == TestType.PassFail || testType == TestType.NumericLimit ||
                        testType == TestType.StringValue || testType == TestType.CallExecutable)
                    {
                        // get the pcode
                        var pCode = GetPCode(result, PcodeSearchStr1, PcodeSearchStr2, 0, options.AutogenerateCodes);
                        if (!string.IsNullOrEmpty(pCode))
                        {
                            var description = GetDescription(result, DescriptionSearchStr1, DescriptionSearchStr2);
                            // The step-level Status text is stored and later compared exactly with
                            // "Passed" when the group is judged.
                            status = result.GetFormattedValue("Status");
                            // The limit type is read for every single-value type, although only
                            // NumericLimit items are later written with limits.
                            var limitType = GetLimitType(result, LimitTypeSearchStr1, "Comp");

                            if (testType == TestType.NumericLimit)
                            {
                                // Unlike the direct path, a missing limit is stored as "NONE"
                                // before InferDataType sees it.
                                lowLimit = result.Exists("Limits.Low") ? result.GetFormattedValue("Limits.Low") : "NONE";
                                highLimit = result.Exists("Limits.High") ? result.GetFormattedValue("Limits.High") : "NONE";
                                if (result.Exists("Units"))
                                    units = result.GetFormattedValue("Units");
                                if (string.IsNullOrEmpty(units))
                                    units = "NONE";
                                //if applicable append optional comment
                                if (options.InsertComments && result.Exists("ReportText"))
                                    comment2 = result.GetFormattedValue("ReportText");
                                if (result.Exists("Numeric"))
                                    resultValue = result.GetFormattedValue("Numeric");

                                dataType = InferDataType(ref resultValue, ref lowLimit, ref highLimit, notation);
                            }
                            else if (testType == TestType.PassFail)
                            {
                                if (result.Exists("PassFail"))
                                    resultValue = result.GetFormattedValue("PassFail");
                                //if applicable append optional comment
                                if (options.InsertComments && result.Exists("ReportText"))
                                    comment2 = result.GetFormattedValue("ReportText");
                                //pass fail, need to convert from True/False to PASS/FAIL
                                resultValue = string.IsNullOrEmpty(resultValue) ? "UNKNOWN" : resultValue.ToUpper(); //true|false -> TRUE|FALSE
                                // PassFail items are stored as logical type "L" with units "FLAG",
                                // matching the direct path.
                                dataType = "L";

                                units = "FLAG";
                            }
                            else if (testType == TestType.StringValue)
                            {
                                if (result.Exists("String"))
                                    resultValue = result.GetFormattedValue("String");
                                //if applicable append optional comment
                                if (options.InsertComments && result.Exists("ReportText"))
                                    comment2 = result.GetFormattedValue("ReportText");
                                // Both string and executable results are typed by text length, as
                                // on the direct path.
                                dataType = $"S{resultValue.Length}";
                                units = "NONE";
                            }
                            else if (testType == TestType.CallExecutable)
                            {
                                if (result.Exists("ExitCode"))
                                    resultValue = result.GetFormattedValue("ExitCode");
                                //if applicable append optional comment
                                if (options.InsertComments && result.Exists("ReportText"))
                                    comment2 = result.GetFormattedValue("ReportText");
                                dataType = $"S{resultValue.Length}";
                                units = "NONE";
                            }

                            // If the newest group already holds this code, a new group is opened.
                            // Example: steps with codes P1, P2, P1 give group 0 {P1, P2} and group
                            // 1 {P1}.
                            resultListItem = GetCurrentDictionary(pCode);

                            // GetCurrentDictionary returns a group that does not yet hold pCode,
                            // so each code is stored once per group.
                            if (!resultListItem.ContainsKey(pCode))
                            {
                                resultListItem.Add(pCode, new ResultListItem
                                {
                                    Code = pCode,
                                    Result = resultValue,
                                    Description = "[" + timePart + "] " + description,
                                    LimitType = limitType,
                                    Units = units,
                                    LowLimit = lowLimit,
                                    HighLimit = highLimit,
                                    LimitDescription = options.LimitDescription,
                                    DataType = dataType,
                                    Status = status,
                                    TestType = testType,
                                    Comment = comment2
                                });
                            }
                        }
                    }
                    else if (testType == TestType.MultipleLimit)
                    {
                        //involves the multi-measurement test step type, so we have to do something a bit trickier
                        if (result.Exists("Measurement"))
                        {
                            // Each measurement that has a code becomes its own item, and any
                            // measurement can open a new group if its code is already taken.
                            for (var iAdditionalResult = 0;
                                result.Exists($"Measurement[{iAdditionalResult}]");
                                iAdditionalResult++)
                            {
                                //for each measurement within a multi-measurement test
                                var pCode = GetPCode(result, $"AdditionalResults[{iAdditionalResult}].Code",
                                    string.Empty, iAdditionalResult, options.AutogenerateCodes);
                                if (!string.IsNullOrEmpty(pCode)) //you can get a measurement with no PCode
                                {
                                    var description = GetDescription(result,
                                        $"AdditionalResults[{iAdditionalResult}].Description", string.Empty);
                                    //if applicable append optional comment
                                    if (options.InsertComments && result.Exists("ReportText") && iAdditionalResult == 0)
                                        comment2 = result.GetFormattedValue("ReportText");
                                    else
                                        comment2 = string.Empty;
                                    // The status is read per measurement from
                                    // Measurement[i].Status; the step's overall Status is not read
                                    // here.
                                    if (result.Exists($"Measurement[{iAdditionalResult}].Status"))
                                        status = result.GetFormattedValue($"Measurement[{iAdditionalResult}].Status");
                                    if (result.Exists($"Measurement[{iAdditionalResult}].Data"))
                                        resultValue =
                                            result.GetFormattedValue($"Measurement[{iAdditionalResult}].Data");
                                    // Missing limits become "NONE", as on the single-value path.
                                    lowLimit = result.Exists($"Measurement[{iAdditionalResult}].Limits.Low")
                                        ? result.GetFormattedValue($"Measurement[{iAdditionalResult}].Limits.Low")
                                        : "NONE";
                                    highLimit = result.Exists($"Measurement[{iAdditionalResult}].Limits.High")
                                        ? result.GetFormattedValue($"Measurement[{iAdditionalResult}].Limits.High")
                                        : "NONE";
                                    if (result.Exists($"Measurement[{iAdditionalResult}].Units"))
                                        units = result.GetFormattedValue($"Measurement[{iAdditionalResult}].Units");
                                    if (string.IsNullOrEmpty(units)) //default units to NONE
                                        units = "NONE";
                                    var limitType = GetLimitType(result, string.Empty,
                                        $"Measurement[{iAdditionalResult}].Comp");
                                    // The value and limits may be rewritten in place before they
                                    // are stored.
                                    dataType = InferDataType(ref resultValue, ref lowLimit, ref highLimit, notation);

                                    // Looked up again for each measurement, because an earlier
                                    // measurement may have opened a new group.
                                    resultListItem = GetCurrentDictionary(pCode);
                                    // Add cannot hit a duplicate key here, because
                                    // GetCurrentDictionary has just ensured the returned group
                                    // lacks this code.
                                    resultListItem.Add(pCode, new ResultListItem
                                    {
                                        Code = pCode,
                                        Result = resultValue,
                                        Description = "[" + timePart + "] " + description,
                                        LimitType = limitType,
                                        Units = units,
                                        LowLimit = lowLimit,
                                        HighLimit = highLimit,
                                        LimitDescription = options.LimitDescription,
                                        DataType = dataType,
                                        Status = status,
                                        TestType = testType,
                                        Comment = comment2
                                    });
                                }
                            }
                        }
                    }
                }
            }

            // Nested lists are pre-processed through PreProcessResultList, whose offsets and
            // counts are discarded here; the lists add to the same shared groups.
            if (!processSubsequenceCalls)
                return;
            var callSubType = new[] { TSSequenceCall, TSPostAction };
            foreach (var callType in callSubType)
            {
                if (!result.Exists($"{callType}.{ResultList}"))
                    continue;

                if (result.Exists(AsyncId))
                    threadId = (int)result.GetValNumber(AsyncId);

                // subsequence call
                sequence = result.GetValString($"{callType}.{Sequence}");
                sequenceFile = result.GetValString($"{callType}.{SequenceFile}");
                // get the result list out
                var resultList = result.GetPropertyObject($"{callType}.{ResultList}");
                // Groups opened inside the nested list are still seen by the enclosing
                // PreProcessResultList, because they raise the shared group count.
                PreProcessResultList(reportSection, resultList, ref options, ref runtimeVariables, sequence, sequenceFile, threadId);
            }
        }

        /// <summary>
        /// Reads raw rows from AdditionalResults[0][0][0][i], for i from 0 up to the first missing
        /// index or 200, and writes each one unchanged as a report row.
        /// </summary>
        private static void ProcessOneCustomHeaderResult(ReportSection reportSection, PropertyObject result, bool processSubsequenceCalls)
        {
            var testResults = new List<string>();
            for (var i = 0; i < CustomHeaderMaxElements; i++)
            {
                // Each element is one complete row of text; it gets no padding, no terminator
                // beyond the newline, and no escaping.
                var key = $"AdditionalResults[0][0][0][{i}]";
                if (!result.Exists(key))
                    break;

                // Values are taken as formatted text, so non-string elements are written in
                // TestStand's formatted form.
                var value = result.GetFormattedValue(key);
                testResults.Add(value);
            }

            if (testResults.Any())
            {
                foreach (var testResult in testResults)
                {
                    AppendReportSingleRow(reportSection, testResult);
                }
            }

            // ProcessCustomHeaderList always passes true, so in practice every nesting level is
            // visited.
            if (!processSubsequenceCalls)
                return;

            var callSubType = new[] { TSSequenceCall, TSPostAction };
            foreach (var callType in callSubType)
            {
                // if this step has this propertyobject then it has children results
                if (result.Exists($"{callType}.{ResultList}"))
                {
                    // get the result list out
                    var resultList = result.GetPropertyObject($"{callType}.{ResultList}");
                    // Recurses through ProcessCustomHeaderList, which calls back into this method
                    // for each nested result.
                    ProcessCustomHeaderList(reportSection, resultList);
                }
            }
        }

        /// <summary>
        /// Maps a TestStand comparison code to a report limit keyword. A non-empty value found at
        /// searchString1 is returned unmapped, and only a value read from searchString2 goes
        /// through the switch.
        /// </summary>
        private static string GetLimitType(PropertyObject result, string searchString1, string searchString2)
        {
            var limitType = string.Empty;
            // An empty first path is skipped, as on the multi-limit path, which goes straight to
            // the measurement's Comp.
            if (!string.IsNullOrEmpty(searchString1) && result.Exists(searchString1))
                limitType = result.GetFormattedValue(searchString1);

            if (!string.IsNullOrEmpty(limitType))
                return limitType;

            if (result.Exists(searchString2))
                limitType = result.GetFormattedValue(searchString2);

            // Matching is exact and case-sensitive, so "ge" falls to the default "NONE".
            switch (limitType)
            {
                // The two-character codes map one to one onto report keywords, for example "GE" to
                // "GR_THAN_EQ".
                case "EQ":
                case "EQUAL":
                // "NE" shares the "EQUAL" keyword with "EQ" and "EQUAL".
                case "NE":
                    return "EQUAL";
                case "GT":
                    return "GR_THAN";
                case "LT":
                    return "LESS_THAN";
                case "GE":
                    return "GR_THAN_EQ";
                case "LE":
                    return "LESS_THAN_EQ";
                // Every two-sided comparison and "EQT" map to "RANGE", whose low and high limits
                // are written unchanged.
                case "EQT":
                case "GTLT":
                case "GELE":
                case "GELT":
                case "GTLE":
                case "LTGT":
                case "LEGE":
                case "LEGT":
                case "LTGE":
                    return "RANGE";
                // An unknown code or a missing Comp property gives "NONE".
                default:
                    return "NONE";
            }
        }

        /// <summary>
        /// Finds a step's code from the first path, then the second, then, only if autogenerate is
        /// set, builds one from the step name and id; if that also fails the result is "MISSING".
        /// With autogenerate off, an empty code is returned as is.
        /// </summary>
        private static string GetPCode(PropertyObject result, string searchString1, string searchString2, int sequenceNumber, bool autogenerate)
        {
            var pCode = string.Empty;

            // searchString1 is not checked for emptiness before the lookup, unlike searchString2.
            if (result.Exists(searchString1))
                pCode = result.GetFormattedValue(searchString1);

            if (string.IsNullOrEmpty(pCode) && !string.IsNullOrEmpty(searchString2) && result.Exists(searchString2))
                // Try the back up
                pCode = result.GetFormattedValue(searchString2);

            // if Autogenerate PCode option is enabled:
            if (autogenerate && string.IsNullOrEmpty(pCode))
            {
                // Example: step name "Measure Volt", step id "ABCDEFGH" and measurement 2 give
                // "Measure_Volt_EFGH_2"; with measurement 0 the suffix is left off, giving
                // "Measure_Volt_EFGH".
                var stepId = string.Empty;
                // Get the step name:
                if (result.Exists($"{TS}.StepName"))
                {
                    // Get the Step ID:
                    if (result.Exists($"{TS}.StepId"))
                    {
                        // An id of four characters or fewer is used whole; a missing id leaves the
                        // code ending in an underscore, such as "Measure_Volt_".
                        var stepIdString = result.GetFormattedValue($"{TS}.StepId");
                        if (!string.IsNullOrEmpty(stepIdString))
                            // Take the Step ID from the fifth character to the end.
                            stepId = stepIdString.Length > 4 ? stepIdString.Substring(4) : stepIdString;
                    }

                    // Build the PCode using the Step name (spaces replaced with underscores), ID, and Sequence number.
                    pCode = $"{result.GetFormattedValue($"{TS}.StepName").Replace(' ', '_')}_{stepId}{(sequenceNumber > 0 ? "_" + sequenceNumber : "")}";
                }

                // If pCode is empty, assign it to "MISSING".
                if (string.IsNullOrEmpty(pCode))
                {
                    // "MISSING" is reached only when the step has no TS.StepName, because a
                    // present step name always yields at least a separator.
                    pCode = MissingValue;
                }
            }

            return pCode;
        }

        /// <summary>
        /// Gets a test description from prioritized elements of a result record:
        /// 1) [searchString1] element
        /// 2) [searchString2] element
        /// 3) "TS.StepName" element
        /// 4) "ReportText" element.
        /// </summary>
        /// <param name="result">test result property list node</param>
        /// <param name="searchString1">preferred description element</param>
        /// <param name="searchString2">alternate description element</param>
        /// <returns>A consolidated description.</returns>
        private static string GetDescription(PropertyObject result, string searchString1, string searchString2)
        {
            // Falls through four sources and keeps the first non-empty one.
            string value = null;
            if (result.Exists(searchString1))
                value = result.GetFormattedValue(searchString1);

            if (string.IsNullOrEmpty(value))
            {
                if (!string.IsNullOrEmpty(searchString2) && result.Exists(searchString2))
                    value = result.GetFormattedValue(searchString2);
            }

            // Step names are tried before ReportText, so a step with a name never uses its report
            // text as a description.
            if (string.IsNullOrEmpty(value))
            {
                if (result.Exists("TS.StepName"))
                    value = result.GetFormattedValue("TS.StepName");
            }

            // Last fallback source; it is consulted only when the step has no usable description
            // and no step name.
            if (string.IsNullOrEmpty(value))
            {
                //Last Resort
                if (result.Exists("ReportText"))
                    value = result.GetFormattedValue("ReportText");
            }

            // A result with none of the four sources yields an empty description rather than null.
            value = value ?? string.Empty;

            // Commas, semicolons and equals signs separate fields in the DEFINE_DATA row, so they
            // are replaced by markers. For example, "Vout, max=5" becomes "Vout[COM] max[EQ]5".
            value = value.Replace(",", "[COM]").Replace(";", "[SMCOL]").Replace("=", "[EQ]");
            return value;
        }

        /// <summary>
        /// Classifies a result by the exact, case-sensitive text of TS.StepType.
        /// </summary>
        private static TestType GetTestType(PropertyObject result)
        {
            if (result.Exists("TS.StepType"))
            {
                var stepType = result.GetFormattedValue("TS.StepType");
                switch (stepType)
                {
                    case "NumericLimitTest":
                        return TestType.NumericLimit;
                    case "NI_MultipleNumericLimitTest":
                        return TestType.MultipleLimit;
                    case "StringValueTest":
                        return TestType.StringValue;
                    case "PassFailTest":
                        return TestType.PassFail;
                    case "CallExecutable":
                        return TestType.CallExecutable;
                    // Any other step type, including a missing TS.StepType, is reported as
                    // NotATest and produces no rows.
                    default:
                        break;
                }
            }
            return TestType.NotATest;
        }

        /// <summary>
        /// Works on the newest group (the highest key). A step flagged IsAFullTest opens a new
        /// group only when the newest group already has items, so consecutive full-test steps do
        /// not leave empty groups behind.
        /// </summary>
        private static Dictionary<string, ResultListItem> CheckIfFullTestOrDuplicatePcode(PropertyObject result, string pcode)
        {
            // Keys.Max() requires at least one group, which InitializeResultListItems guarantees.
            var keyToUse = ResultListItems.Keys.Max();

            // TORVITEC:
            // special handling so that we call each overall step its own test,
            // which we do by making each top level step call a new resultListItem
            if (result.Exists("IsAFullTest", (int)PropertyOptions.PropOption_CaseInsensitiveLookup) && result.GetValBoolean("IsAFullTest", (int)PropertyOptions.PropOption_CaseInsensitiveLookup) && ResultListItems[keyToUse].Any())
            {
                //create a test for this step
                keyToUse += 1;
                // The new key is always one above the previous maximum, so the keys stay
                // consecutive and match the report indices returned by PreProcessResultList.
                ResultListItems.Add(keyToUse, new Dictionary<string, ResultListItem>());
                return ResultListItems[keyToUse];
            }

            // TORVITEC:
            // we need to ensure that we handle the situation where we are adding a result, but
            // the Pcode already exists, this means that we should create a new Pcode here
            if (ResultListItems[keyToUse].ContainsKey(pcode))
            {
                // This branch opens a group only if the newest group already holds the given key;
                // the pre-processing path passes an empty key here.
                keyToUse += 1;
                ResultListItems.Add(keyToUse, new Dictionary<string, ResultListItem>());
            }

            // Returns the newest group, which may be the one just added.
            return ResultListItems[keyToUse];
        }

        /// <summary>
        /// Returns the newest group unless it already holds pcode, in which case a new empty group
        /// is opened and returned. Every stored code therefore lands in a group where it is unique.
        /// </summary>
        private static Dictionary<string, ResultListItem> GetCurrentDictionary(string pcode)
        {
            // Requires at least one group, as in CheckIfFullTestOrDuplicatePcode.
            var keyToUse = ResultListItems.Keys.Max();

            // TORVITEC:
            // we need to ensure that we handle the situation where we are adding a result, but
            // the Pcode already exists, this means that we should create a new Pcode here
            if (ResultListItems[keyToUse].ContainsKey(pcode))
            {
                // Opening a group here means the next report begins at this result.
                keyToUse += 1;
                ResultListItems.Add(keyToUse, new Dictionary<string, ResultListItem>());
            }

            return ResultListItems[keyToUse];
        }

        /// <summary>
        /// Writes one limited measurement as an optional COMMENT row, then DEFINE_DATA,
        /// DEFINE_LIMIT and value rows, then a blank row. GR_THAN and LESS_THAN are rewritten as
        /// one-sided limits; other limit types keep both limits as given.
        /// </summary>
        public static void AppendDefineDataWithLimits(ReportSection reportSection, string pcode, string description, string limitDescription, string dataType,
                                                        string units, string limitType, string limit1, string limit2, string resultValue,
                                                        string comment)
        {
            // convert equality limit type to a range
            if (limitType == "GR_THAN")
            {
                // For "GR_THAN" the low limit gets a ">" prefix and the high limit becomes "NONE";
                // for example, low "5" gives ">5" and "NONE".
                limit2 = "NONE";
                limit1 = ">" + limit1;
            }
            else if (limitType == "LESS_THAN")
            {
                // For "LESS_THAN" the bound is taken from limit1; for example, limit1 "5" gives
                // "NONE" and "<5".
                limit2 = "<" + limit1;
                limit1 = "NONE";
            }

            //default to NONE unless the limits have a value
            if (string.IsNullOrEmpty(limit1))
                limit1 = "NONE";
            // Limits that are still empty are written as "NONE", so the DEFINE_LIMIT row always
            // has both fields filled.
            if (string.IsNullOrEmpty(limit2))
                limit2 = "NONE";

            // The comment row, when written, comes before the data rows for the same code.
            if (!string.IsNullOrEmpty(comment))
            {
                AppendReportDefineComment(reportSection, comment);
            }

            // write the data entries
            AppendReportDefineData(reportSection, pcode, description, dataType, units);
            // The limit description from the options fills the limit-type field of the
            // DEFINE_LIMIT row.
            AppendReportDefineLimit(reportSection, pcode, limitDescription, limit1, limit2);
            // The value row may turn "MISSING" into the text of double.MinValue.
            AppendReportDefineValue(reportSection, pcode, resultValue);

            // A blank row separates this code's block from the next one.
            AppendReportEmptyRow(reportSection);
        }

        /// <summary>
        /// Same row layout as AppendDefineDataWithLimits, without the DEFINE_LIMIT row.
        /// </summary>
        public static void AppendDefineDataWithoutLimits(ReportSection reportSection, string pcode, string description, string dataType,
                                                               string units, string resultValue, string comment)
        {
            if (!string.IsNullOrEmpty(comment))
            {
                AppendReportDefineComment(reportSection, comment);
            }


            // write the data entries
            AppendReportDefineData(reportSection, pcode, description, dataType, units);

            // Written straight after DEFINE_DATA, with no limit row between them.
            AppendReportDefineValue(reportSection, pcode, resultValue);

            AppendReportEmptyRow(reportSection);
        }

        /// <summary>
        /// Every row in the report passes through here; null or empty data still produces one row
        /// holding only a newline.
        /// </summary>
        public static void AppendReportSingleRow(ReportSection reportSection, string data)
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(data))
                sb.Append(data);

            // The newline is added here, so callers pass row text without a terminator.
            sb.Append('\n');

            // Each row becomes its own subsection, inserted at index -1, with empty text in the
            // first and last arguments.
            reportSection.ReportSubsections.Insert(-1, string.Empty, sb.ToString(), string.Empty);

        }

        /// <summary>
        /// Example: name "P1", description "[14:03:07.250] Vout", type "R4E4" and units "V" give
        /// "DEFINE_DATA P1 = [14:03:07.250] Vout, R4E4, V;".
        /// </summary>
        public static void AppendReportDefineData(ReportSection reportSection, string name, string description, string type, string units)
        {
            AppendReportSingleRow(reportSection,
                "DEFINE_DATA " + name + " = " + description + ", " + type + ", " + units + ";");
        }

        /// <summary>
        /// Example: "DEFINE_LIMIT P1 = &lt;limit description&gt;, &gt;5, NONE;" for a GR_THAN limit
        /// of 5.
        /// </summary>
        public static void AppendReportDefineLimit(ReportSection reportSection, string name, string limitType, string low, string high)
        {
            AppendReportSingleRow(reportSection,
                "DEFINE_LIMIT " + name + " = " + limitType + ", " + low + ", " + high + ";");
        }

        /// <summary>
        /// Writes "name = value;"; nothing is escaped here.
        /// </summary>
        public static void AppendReportDefineValue(ReportSection reportSection, string name, string value)
        {
            // Only a value exactly equal to "MISSING" is replaced.
            if (value == MissingValue)
            {
                // The replacement text comes from double.MinValue.ToString(), so it follows the
                // current culture's number format.
                value = double.MinValue.ToString(); //MISSING will indicate NI_min_value
            }

            AppendReportSingleRow(reportSection, name + " = " + value + ";");
        }

        /// <summary>
        /// Pads the name with spaces on the right to totalWidth; a longer name is left as is, and
        /// its " = " is not aligned.
        /// </summary>
        public static void AppendReportDefineValuePaddedFirstColumn(ReportSection reportSection, string name, string value, int totalWidth)
        {
            var paddedColumnValue = name.PadRight(totalWidth);
                //I'll make IEEE proud and make it so that we line everything up for easy reading
            AppendReportSingleRow(reportSection, paddedColumnValue + " = " + value + ";");
        }

        /// <summary>
        /// Builds "DEFINE_HEADER name = description, type;" as a single row.
        /// </summary>
        public static void AppendReportDefineHeader(ReportSection reportSection, string name, string description, string headerType)
        {
            AppendReportSingleRow(reportSection,
                "DEFINE_HEADER " + name + " = " + description + ", " + headerType + ";");
        }

        /// <summary>
        /// Image tags are removed before the comment is written; other markup is kept as is.
        /// </summary>
        public static void AppendReportDefineComment(ReportSection reportSection, string comment)
        {
            // A comment that is nothing but an image tag leaves a "COMMENT = ;" row.
            var reportText = RemoveImageTags(comment);
            AppendReportSingleRow(reportSection, "COMMENT = " + reportText + ";");
        }

        /// <summary>
        /// The row holds only the newline that AppendReportSingleRow adds.
        /// </summary>
        public static void AppendReportEmptyRow(ReportSection reportSection)
        {
            AppendReportSingleRow(reportSection, "");
        }

        /// <summary>
        /// Converts a TestStand relative time to local time via UTC; callers format the result
        /// directly as a time of day.
        /// </summary>
        private static DateTime TsToLocalTime(double tsTime, double engineStartTimeUtc)
        {
            return Ts2UtcTime(tsTime, engineStartTimeUtc).ToLocalTime();
        }

        /// <summary>
        /// Takes seconds relative to engine start plus the engine start in seconds from the epoch,
        /// and returns a UTC DateTime.
        /// </summary>
        private static DateTime Ts2UtcTime(double tsTime, double engineStartTimeUtc)
        {
            tsTime += engineStartTimeUtc; // TS.StartTime is relative to EngineStartTimeUtc. So convert to UTC.
            // Example: engine start 1,000,000,000 s and step time 12.5 s give 1,000,000,012.5 s,
            // which is 10,000,000,125,000,000 ticks before the epoch offset is added.
            tsTime *= 1e7; // Convert seconds to ticks
            tsTime += EPOCH_1970_TICKS; // Ticks are relative to 1/1/0001
            // The cast truncates any fraction of a tick.
            return new DateTime((long)tsTime, DateTimeKind.Utc);
        }

        // According to http://tools.ietf.org/html/rfc4180 (CSV)
        //  Each field may or may not be enclosed in double quotes (however some programs,
        //  such as Microsoft Excel, do not use double quotes at all).
        //  If fields are not enclosed with double quotes, then double quotes may not appear inside the fields."

        private static readonly char[] NeedCsvEscape = new[] { ',', '\"', '\n', '\r' };

        /// <summary>
        /// Wraps a field in double quotes and doubles its inner quotes. Wrapping happens only when
        /// always is true or the field holds a comma, quote, CR or LF; otherwise the field is
        /// returned unchanged.
        /// </summary>
        private static string CsvEscape(string field, bool always)
        {
            // Null is treated as an empty field, which is returned as empty text, or as two quote
            // characters when always is true.
            if (field == null)
                field = string.Empty; // must not return Nothing or caller index will go out of range
            if (!always && field.IndexOfAny(NeedCsvEscape) == -1)
                // don't need to escape unless there's at least one reserved character
                return field;

            var stringBuilder = new StringBuilder(field.Length + 16); // initial capacity estimate
            stringBuilder.Append('"');
            stringBuilder.Append(field);
            // The replacement starts at index 1 to skip the opening quote and spans the original
            // field's length, so only the field's own quotes are doubled. For example, a"b becomes
            // "a""b".
            stringBuilder.Replace("\"", "\"\"", 1, field.Length);
            stringBuilder.Append('"');
            field = stringBuilder.ToString();
            return field;
        }

        /// <summary>
        /// Returns how many spaces to write after previousField so the next field starts at
        /// desiredFieldWidth, but always at least 1.
        /// </summary>
        private static int WhitespacePadding(int desiredFieldWidth, string previousField)
        {
            // Make sure there is always AT LEAST 1 space.

            var numSpaces = desiredFieldWidth - 1; // Subtract 1 for our mandatory extra space.
            // Example: width 10 with previous field "abc" gives 10 - 1 - 3 = 6 spaces; a null
            // previous field gives 9.
            if (previousField != null)
            { // NULL may be passed to request a field no more than n characters wide.
                numSpaces -= previousField.Length;
            }

            // A previous field that fills or overflows the width still gets one separating space.
            if (numSpaces <= 0)
                return 1;
            return numSpaces;
        }

        private static string ReplaceInvalidFileNameChars(string fileName)
        {
            // Each character in Path.GetInvalidFileNameChars is replaced by '_', so directory
            // separators in a base name also become underscores.
            return Path.GetInvalidFileNameChars().Aggregate(fileName, (current, invalidChar) => current.Replace(invalidChar, '_'));
        }

        private static string ReplaceInvalidPathChars(string path)
        {
            // Only the characters in Path.GetInvalidPathChars are replaced, so separators are kept
            // and the directory structure survives.
            return Path.GetInvalidPathChars().Aggregate(path, (current, invalidChar) => current.Replace(invalidChar, '_'));
        }

        /// <summary>
        /// Reserves a new file by creating it empty. It tries base.ext first, then base_2.ext,
        /// base_3.ext and so on, up to maxTries names capped at 1024, and returns the first path it
        /// could create.
        /// </summary>
        public static string GenerateUniqueReportPath(string reportDirectory, string reportBaseName, string dotExtension,
            int maxTries)
        {
            reportBaseName = ReplaceInvalidFileNameChars(reportBaseName);
            reportDirectory = ReplaceInvalidPathChars(reportDirectory);

            // Creates the whole directory chain if it is missing; an existing directory is left as
            // is.
            Directory.CreateDirectory(reportDirectory);
            var filePathWithoutExtension = Path.Combine(reportDirectory, reportBaseName);
            var fullPath = filePathWithoutExtension + dotExtension;
            // A maxTries of zero or less skips the loop and throws at once.
            maxTries = Math.Min(maxTries, 1024);
            int tryIndex;
            for (tryIndex = 0; tryIndex < maxTries; tryIndex++)
            {
                try
                {
                    // FileMode.CreateNew fails with IOException if the file exists, and the empty
                    // file left behind marks the name as taken for later calls.
                    File.Open(fullPath, FileMode.CreateNew).Close();
                    return fullPath;
                }
                catch (IOException)
                {
                    // Any IOException, not only a name clash, moves on to the next numbered name;
                    // the try at index 0 failing leads to suffix _2.
                    fullPath = filePathWithoutExtension + "_" + (tryIndex + 2) + dotExtension; //appending pattern like "filename_#"
                }
            }
            // The message shows the unsuffixed path and the capped attempt count.
            throw new IOException($"Unable to create unique filename for\"{filePathWithoutExtension}{dotExtension}\" after {maxTries} attempts.");
        }

        private static void ExpandPathMacros(ref string reportDirectory)
        {
            var replacements = new List<string> { "$(UUT)", "$(UUTPartNum)" };
        }

        #region Data Type and Data Formatting

        /// <summary>
        /// Picks an IEEE data type code from the value and its limits, and may rewrite all three in
        /// place. It checks in order: logical words, binary, hex or octal limits, a time pattern,
        /// plain digits, then decimals; anything else is typed "R".
        /// </summary>
        public static string InferDataType(ref string resultValue, ref string lowLimit, ref string highLimit, Notation notation)
        {
            // "true", "false" and "unknown" in any case are typed "L" and left unchanged.
            if (string.Equals(resultValue, @"true", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(resultValue, @"false", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(resultValue, @"unknown", StringComparison.OrdinalIgnoreCase))
                return @"L";

            // The radix is chosen from the limits, not the value. Example: limit "b101" and value
            // "b110" give value "110" and type "B3".
            if (IsBinary(lowLimit) || IsBinary(highLimit))
            {
                resultValue = FormatBinaryValue(resultValue);
                lowLimit = FormatBinaryValue(lowLimit);
                highLimit = FormatBinaryValue(highLimit);
                return $"B{resultValue.Length}";
            }

            // Example: limit "0x1F" and value "0xff" give limit "1F", value "FF" and type "H2".
            if (IsHex(lowLimit) || IsHex(highLimit))
            {
                resultValue = FormatHexValue(resultValue);
                lowLimit = FormatHexValue(lowLimit);
                highLimit = FormatHexValue(highLimit);
                return $"H{resultValue.Length}";
            }

            // Octal limits such as "0o17" lose their prefix, and the type counts the formatted
            // value's characters.
            if (IsOctal(lowLimit) || IsOctal(highLimit))
            {
                resultValue = FormatOctalValue(resultValue);
                lowLimit = FormatOctalValue(lowLimit);
                highLimit = FormatOctalValue(highLimit);
                return $"O{resultValue.Length}";
            }

            // The time check runs only on the value and matches the pattern anywhere in it.
            if (IsTime(resultValue))
                return @"T";

            // Only unsigned digit strings qualify, so "42" gives "I2", while "-42" has no dot and
            // falls through to "R".
            if (IsDigitsOnly(resultValue))
                return $"I{resultValue.Length}";

            //if the number has a decimal point anywhere, it is a real
            if (resultValue.Contains("."))
            {
                // Limits are reformatted only when the value contains a dot, and each limit only
                // if it parses as a double in the current culture.
                double d;
                if (double.TryParse(lowLimit, out d))
                {
                    if (notation == Notation.Engineering)
                        lowLimit = d.ToEngineering();
                    else
                        lowLimit = d.ToScientific();
                }
                if (double.TryParse(highLimit, out d))
                {
                    if (notation == Notation.Engineering)
                        highLimit = d.ToEngineering();
                    else
                        highLimit = d.ToScientific();
                }
                // A value with a dot that does not parse as a double leaves the type as plain "R".
                if (double.TryParse(resultValue, out d))
                {
                    if (notation == Notation.Engineering)
                        resultValue = d.ToEngineering();
                    else
                        resultValue = d.ToScientific();

                    // The formatted value must contain an upper-case "E", since everything before
                    // it is taken as the mantissa.
                    var ePos = resultValue.IndexOf("E", 0, StringComparison.Ordinal);
                    var length = resultValue.Substring(0, ePos);

                    // The type is R, then the digit count of the mantissa, then E, then the length
                    // of the text after the E. For example, if the formatted value were
                    // "3.250E+000", the type would be "R4E4".
                    return
                        $"R{NumberOfDigits(length)}E{resultValue.Length - (ePos + 1)}";
                }
            }

            return "R";
        }

        /// <summary>
        /// True only for a non-empty string made entirely of decimal digits.
        /// </summary>
        private static bool IsDigitsOnly(string val)
        {
            if (string.IsNullOrEmpty(val))
                return false;
            // \d also matches Unicode decimal digits, not only ASCII 0 to 9.
            var re = new Regex(@"^\d+$");
            return re.IsMatch(val);
        }

        /// <summary>
        /// True when the text starts with b or B followed by binary digits.
        /// </summary>
        private static bool IsBinary(string val)
        {
            if (string.IsNullOrEmpty(val))
                return false;
            // Anchored only at the start, so "b10xyz" also counts as binary.
            var re = new Regex(@"^[Bb][01]+"); //first character must be either 'b' or 'B' followed by a 1 or 0
            return re.IsMatch(val);
        }

        /// <summary>
        /// True when the text starts with 0x or 0X followed by hex digits; like the binary check,
        /// it is not anchored at the end.
        /// </summary>
        private static bool IsHex(string val)
        {
            if (string.IsNullOrEmpty(val))
                return false;
            var re = new Regex(@"^(?:0[xX])[0-9a-fA-F]+"); //1st 2 characters must '0x' or '0X', followed by one or more hex numbers/letter
            return re.IsMatch(val);
        }

        /// <summary>
        /// True when the text starts with 0o or 0O followed by octal digits; trailing text is
        /// allowed.
        /// </summary>
        private static bool IsOctal(string val)
        {
            if (string.IsNullOrEmpty(val))
                return false;
            var re = new Regex(@"^(?:0[oO])[0-7]+"); //1st 2 characters must '0o' or '0O', followed by one or more numbers 0-7
            return re.IsMatch(val);
        }

        /// <summary>
        /// Strips the 0x prefix and upper-cases the digits; text without a match is returned whole
        /// in upper case.
        /// </summary>
        private static string FormatHexValue(string val)
        {
            // The match may occur anywhere, so a value such as "A0x1f" yields "1F".
            var match = Regex.Match(val, @"(?:0[xX])([0-9a-fA-F]+)");

            // If we couldn't parse anything, just return the uppercase value.
            if (!match.Success)
                return val.ToUpper();

            return match.Groups[1].Value.ToUpper();
        }

        /// <summary>
        /// Strips the b prefix from the first b followed by binary digits; text without a match is
        /// returned upper-cased.
        /// </summary>
        private static string FormatBinaryValue(string val)
        {
            var match = Regex.Match(val, @"(?:[Bb])([01]+)");

            // If we couldn't parse anything, just return the uppercase value.
            if (!match.Success)
                return val.ToUpper();

            return match.Groups[1].Value.ToUpper();
        }

        private static string FormatOctalValue(string val)
        {
            // Finds the first 0o-prefixed run of octal digits and returns only the digits.
            var match = Regex.Match(val, @"(?:0[oO])([0-7]+)");

            // If we couldn't parse anything, just return the uppercase value.
            if (!match.Success)
                return val.ToUpper();

            return match.Groups[1].Value.ToUpper();
        }

        /// <summary>
        /// True when eight digits, a colon and six digits appear anywhere in the text; the digits
        /// are not checked as a real date or time.
        /// </summary>
        private static bool IsTime(string val)
        {
            if (string.IsNullOrEmpty(val))
                return false;
            var re = new Regex(@"\d{8}:\d{6}"); //Matches a date/time pattern of yyyyMMdd:hhmmss
            return re.IsMatch(val);
        }

        /// <summary>
        /// Counts every digit in the text and ignores signs and the decimal point, so "-3.250"
        /// counts 4.
        /// </summary>
        private static int NumberOfDigits(string val)
        {
            if (string.IsNullOrEmpty(val))
                return 0;
            //Find all digits and determine the count.
            return Regex.Matches(val, @"\d").Count;
        }

        #endregion

        #region Data Preparation and Cleanup

        /// <summary>
        /// Removes image tags from comment text and returns null or empty input as is.
        /// </summary>
        private static string RemoveImageTags(string data)
        {
            if (string.IsNullOrEmpty(data))
                return data;

            // The pattern is greedy and '.' stops at a newline, so on one line it removes
            // everything from the first "<img" to the last tag ending found on that line.
            return !data.Contains("<img") ? data : Regex.Replace(data, @"<img.*((</img>)|(""\s?>)|(/>))", string.Empty);
        }

        #endregion

    }
}
