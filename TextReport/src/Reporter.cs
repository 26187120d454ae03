using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;

namespace TextReport
{
    /// <summary>
    /// Reporter object.  Used to process all the necessary data from the results list,
    /// and create the report from the template.
    /// </summary>
    public static class Reporter
    {
        /// <summary>
        /// This holds the result count printed in the footer. ProcessHeaderListStart sets it, and
        /// each on-the-fly row adds one.
        /// </summary>
        private static int TotalResults;

        //step names
        private const string TS = "TS";
        private const string TSSequenceCall = "TS.SequenceCall";
        private const string TSPostAction = "TS.PostAction";
        private const string TSServer = "TS.Server";
        private const string TSStartTime = "TS.StartTime";
        private const string TSThreadComplete = "TS.ThreadComplete";
        private const string AsyncId = "AsyncId";
        private const string AsyncMode = "AsyncMode";

        private const int CustomHeaderMaxElements = 200;
        // string for defining an unknown or missing value
        private const string MissingValue = "MISSING";

        // string for a partial test
        private const string PartialText = "################### WARNING: PARTIAL TEST ###################";

        // strings used in Mapping result list information to report keywords
        private const string Sequence = "Sequence";

        private const string SequenceFile = "SequenceFile";

        //misc strings
        private const string ResultList = "ResultList";

        private const string PcodeSearchStr1 = "AdditionalResults[\"PDEL\"].Code";
        private const string PcodeSearchStr2 = "AdditionalResults[0][0][0].Code";

        private const string DescriptionSearchStr1 = "AdditionalResults[\"PDEL\"].Description";
        private const string DescriptionSearchStr2 = "AdditionalResults[0][0][0].Description";

        private const string LimitTypeSearchStr1 = "AdditionalResults[0][0][0].LimitType";

        // property option used for lookups that must not throw
        private const int NoExceptionOption = 0x1000;
        // property flag marking additional data to be shown in the report
        private const int IncludeInReportFlag = 0x2000;

        /// <summary>
        /// This is set in ProcessHeaderListStart. DisplayHeader and ProcessFooter use it for their
        /// bars, so the header must be processed first or the bars use a stale or zero length.
        /// </summary>
        public static int BarLength;

        /// <summary>
        /// Check to see if the callback name is one of the callbacks handled in certain functions
        /// </summary>
        /// <param name="callbackName"></param>
        /// <returns></returns>
        private static bool IsHandledCallback(string callbackName)
        {
            // Only these callback kinds are walked by the on-the-fly pass. Results from any other
            // callback name are ignored there.
            return callbackName == "SequenceCall" || callbackName == "PostAction";
        }

        /// <summary>
        /// Recursive function to iterate through steps in the Results List
        /// </summary>
        /// <param name="reportSection"></param>
        /// <param name="resultList"></param>
        /// <param name="options"></param>
        /// <param name="runtimeVariables"></param>
        /// <param name="sequence"></param>
        /// <param name="sequenceFile"></param>
        /// <param name="threadId"></param>
        public static void ProcessResultList(ReportSection reportSection, PropertyObject resultList, ref TextReportOptions options, ref TextReportRuntimeVariables runtimeVariables, string sequence, string sequenceFile, int threadId)
        {
            // Each element is handled by ProcessOneResult, which recurses back here for nested
            // sequence-call and post-action lists.
            int resultCount = resultList.GetNumElements();
            for (int listItem = 0; listItem < resultCount; listItem++)
            {
                PropertyObject result = resultList.GetPropertyObjectByOffset(listItem, 0);

                //add result to list of report if its a valid one
                ProcessOneResult(reportSection, result, ref options, ref runtimeVariables, sequence, sequenceFile, threadId, true);
            }
        }

        /// <summary>
        /// Function to pre-iterate through result list
        /// </summary>
        /// <param name="reportSection"></param>
        /// <param name="resultList"></param>
        /// <param name="options"></param>
        /// <param name="runtimeVariables"></param>
        /// <param name="sequence"></param>
        /// <param name="sequenceFile"></param>
        /// <param name="threadId"></param>
        /// <returns>resultListIndex</returns>
        public static int PreProcessResultList(ReportSection reportSection, PropertyObject resultList, ref TextReportOptions options, ref TextReportRuntimeVariables runtimeVariables, string sequence, string sequenceFile, int threadId)
        {
            var resultCount = resultList.GetNumElements();

            // The list is cleared only for the top-level sequence (compared case-insensitively).
            // Nested sequence calls are walked by PreProcessOneResult and append to the same list,
            // not reset it.
            if (sequence.ToLower().Equals("mainsequence"))
                ResultListItems.Clear();
            for (var listItem = 0; listItem < resultCount; listItem++)
            {
                var result = resultList.GetPropertyObjectByOffset(listItem, 0);

                //add result to list of report if its a valid one
                PreProcessOneResult(reportSection, result, ref options, ref runtimeVariables, sequence, sequenceFile, threadId, true);
            }

            // This count includes items from every nested sequence collected so far, not just this
            // list.
            return ResultListItems.Count;
        }

        /// <summary>
        /// Function to process each element of report, via resultListIndex
        /// </summary>
        /// <param name="reportSection"></param>
        /// <param name="resultListIndex"></param>
        public static void ProcessResultListIndex(ReportSection reportSection, int resultListIndex)
        {
            // The index only gates whether anything is written. When the gate passes, every
            // collected item is written, not just the one at this index.
            if ( ( (resultListIndex < 0) || (ResultListItems.Count == 0) || (ResultListItems.Count <= resultListIndex) ) )
                return;

            try
            {
                foreach (var resultListItem in ResultListItems)
                {
                    // The first item with any null field ends the loop, so that item and all items
                    // after it are not written.
                    if (resultListItem.Code == null || resultListItem.Description == null || resultListItem.LimitType == null || resultListItem.LowLimit == null || 
                        resultListItem.HighLimit == null || resultListItem.Units == null || resultListItem.Result == null || resultListItem.Status == null)
                        break;
                    // Column widths are recomputed from the whole list for every row, so all rows
                    // share one layout. The code cell gets two extra spaces below, so code+2 plus
                    // description+2 lines up with the header, which pads the description by +4 and
                    // has no spacer after the code.
                    ProcessOneResultIndex(reportSection, resultListItem, ResultListItems.Max(r => r.Code.Length), ResultListItems.Max(r => r.Description.Length) + 2, 
                                          ResultListItems.Max(r => r.LimitType.Length) + 2, ResultListItems.Max(r => r.LowLimit.Length) + 2, ResultListItems.Max(r => r.HighLimit.Length) + 2, 
                                          ResultListItems.Max(r => r.Units.Length) + 2, ResultListItems.Max(r => r.Result.Length) + 2, ResultListItems.Max(r => r.Status.Length) + 2);
                }
            }
            catch(InvalidOperationException)
            {
                
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Function to process test status
        /// </summary>
        /// <param name="resultListIndex"></param>
        /// <returns>Pass/Fail/Done/Error/Skipped/Terminated/Unknown</returns>
        public static string ProcessTestStatusIndex(int resultListIndex)
        {
            // An empty list keeps "Passed" unless the index check below returns "Unknown" first.
            var status = "Passed";

            if ((resultListIndex < 0) || (ResultListItems.Count <= resultListIndex))
                return "Unknown";

            foreach (var resultListItem in ResultListItems)
            {
                // The last non-"Passed" status in list order wins, except that Skipped or Done does
                // not replace an earlier non-passing status. Example: Passed, Failed, Error,
                // Passed yields "Error", not "Failed".
                if(resultListItem.Status != "Passed" && (status == "Passed" || (resultListItem.Status != "Skipped" && resultListItem.Status != "Done")))
                    status = resultListItem.Status;
            }

            return status;
        }

        public static void ProcessHeaderListStart(ReportSection reportSection, PropertyObject additionalData, string serialNumber, string partNumber, string stationId, string operatorId, string startTime, string header)
        {
            try
            {
                int codeLength, descriptionLength, limitTypeLength, lowLimitLength, highLimitLength, unitsLength, valueLength, statusLength;
                // These widths must match the per-row widths in ProcessResultListIndex, or the
                // header and rows will not line up. Description uses +4 here because rows add a
                // two-space spacer after the code plus +2 padding.
                codeLength = !ResultListItems.Any() ? 20 : ResultListItems.Max(r => r.Code.Length);
                // A default of 62 is used when no items were pre-processed, such as a run where
                // only on-the-fly rows are written.
                descriptionLength = !ResultListItems.Any() ? 62 : ResultListItems.Max(r => r.Description.Length) + 4;
                limitTypeLength = !ResultListItems.Any() ? 14 : ResultListItems.Max(r => r.LimitType.Length) + 2;
                lowLimitLength = !ResultListItems.Any() ? 20 : ResultListItems.Max(r => r.LowLimit.Length) + 2;
                highLimitLength = !ResultListItems.Any() ? 20 : ResultListItems.Max(r => r.HighLimit.Length) + 2;
                unitsLength = !ResultListItems.Any() ? 20 : ResultListItems.Max(r => r.Units.Length) + 2;
                valueLength = !ResultListItems.Any() ? 20 : ResultListItems.Max(r => r.Result.Length) + 2;
                statusLength = !ResultListItems.Any() ? 10 : ResultListItems.Max(r => r.Status.Length) + 2;

                // The bar spans every column width, less 2. With an empty list the defaults give
                // 20+62+14+20+20+20+20+10-2 = 184 characters.
                BarLength = codeLength + descriptionLength + limitTypeLength + lowLimitLength + highLimitLength + unitsLength + valueLength + statusLength - 2;
                // This sets the count shown in the footer. The on-the-fly path increments it
                // afterwards, so this header must be written before those rows.
                TotalResults = ResultListItems.Any() ? ResultListItems.Count : 0;

                DisplayCustomHeader(reportSection, header);
                DisplayHeader(reportSection, additionalData, serialNumber, partNumber, stationId, operatorId, startTime);

                AppendReportSingleRow(reportSection, new string('-', BarLength));
                // display the actual delimited header line
                AppendReportSingleRow(reportSection, string.Format("{0}{1}{2}{3}{4}{5}{6}{7}",
                    ("PCode").PadLeft(codeLength),
                    ("  Description").PadRight(descriptionLength),
                    ("T").PadRight(limitTypeLength),
                    ("LL").PadRight(lowLimitLength),
                    ("UL").PadRight(highLimitLength),
                    ("Units").PadRight(unitsLength),
                    ("Value").PadRight(valueLength),
                    ("Status").PadRight(statusLength)));
                AppendReportSingleRow(reportSection, new string('-', BarLength));

            }
            catch (InvalidOperationException)
            {
                
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static void DisplayCustomHeader(ReportSection reportSection, string customHeader)
        {
            // A null or empty custom header writes nothing, including the blank line after it.
            if (!string.IsNullOrEmpty(customHeader))
            {
                AppendReportSingleRow(reportSection, customHeader);
                AppendReportEmptyRow(reportSection);
            }
        }

        /// <summary>
        /// Creates a subsection element that contains the header of the UUT report
        /// </summary>
        /// <param name="reportSection">The ReportSection that will be appened to a top-level subsection.</param>
        /// <param name="additionalData"></param>
        /// <param name="serialNumber"></param>
        /// <param name="partNumber"></param>
        /// <param name="stationId"></param>
        /// <param name="operatorId"></param>
        /// <param name="startTime"></param>
        public static void DisplayHeader(ReportSection reportSection, PropertyObject additionalData, string serialNumber, string partNumber, string stationId, string operatorId, string startTime)
        {
            DateTime time;
            // The start time must be exactly yyyyMMdd:HHmmss, such as 20240101:093000. Any other
            // text, including null, falls back to the current local time.
            if (!DateTime.TryParseExact(startTime, "yyyyMMdd:HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                time = DateTime.Now;

            // NoExceptionOption makes a missing property return an empty string instead of
            // throwing, and empty values are then shown as "N/A".
            var batchNum = additionalData.Parent.GetValString("BatchSerialNumber", NoExceptionOption);
            if (string.IsNullOrEmpty(batchNum))
                batchNum = "N/A";
            // A missing socket index is expected to come back as a number. Any negative value is
            // printed as "0".
            var socketIndex = additionalData.Parent.GetValNumber("TestSocketIndex", NoExceptionOption);
            var socketIndexStr = socketIndex < 0 ? "0" : socketIndex.ToString();
            AppendReportSingleRow(reportSection, new string('*', BarLength));
            // The header fields use a 40-character name column, independent of the result column
            // widths.
            AppendReportSingleRow(reportSection, "UUT Report");
            AppendReportDefineValuePaddedFirstColumn(reportSection, "Station ID", stationId, 40);
            AppendReportDefineValuePaddedFirstColumn(reportSection, "Serial Number", serialNumber, 40);
            AppendReportDefineValuePaddedFirstColumn(reportSection, "Date", time.ToLongDateString(), 40);
            AppendReportDefineValuePaddedFirstColumn(reportSection, "Time", time.ToLongTimeString(), 40);
            AppendReportDefineValuePaddedFirstColumn(reportSection, "Operator", operatorId, 40);
            AppendReportDefineValuePaddedFirstColumn(reportSection, "Part Number", partNumber, 40);
            AppendReportDefineValuePaddedFirstColumn(reportSection, "Batch Serial Number", batchNum, 40);
            AppendReportDefineValuePaddedFirstColumn(reportSection, "Test Socket Index", socketIndexStr, 40);

            //Iterate through all subproperties in Additional Data adding them for Custom Data
            var subPropObjs = additionalData.GetSubProperties("", 0);
            foreach (PropertyObject subPropObj in subPropObjs)
            {
                // Only sub-properties flagged for the report are listed. All others are skipped
                // silently.
                if ((subPropObj.GetFlags("", 0) & IncludeInReportFlag) != IncludeInReportFlag)
                    continue;
                var titleString = subPropObj.Name;
                //Change underscore to spaces and capital every first character of every word
                var subValue = additionalData.GetFormattedValue(titleString, 0, "", true, "");
                if (!string.IsNullOrEmpty(titleString))
                {
                    var titleStringNoUnderscores = titleString.Replace('_', ' ');
                    // The name is lowercased first because ToTitleCase leaves all-caps words
                    // unchanged. Example: "LOT_CODE" becomes "Lot Code".
                    titleString = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(titleStringNoUnderscores.ToLower());
                }
                AppendReportDefineValuePaddedFirstColumn(reportSection, titleString, subValue, 40);
            }


            AppendReportSingleRow(reportSection, new string('*', BarLength));

            var earlyTermination = false;
            try
            {
                // A missing or unreadable EarlyTerm property counts as a complete test, so the
                // warning line is omitted.
                if (additionalData.Exists("EarlyTerm", NoExceptionOption))
                    earlyTermination = additionalData.GetValBoolean("EarlyTerm", NoExceptionOption);
            }
            catch (Exception)
            {
                earlyTermination = false;
            }
            if (earlyTermination)
                AppendReportSingleRow(reportSection, PartialText);
        }

        /// <summary>
        /// The footer writes a dash rule and then the starred summary block. The partial-test
        /// warning is added after the block.
        /// </summary>
        public static void ProcessFooter(ReportSection reportSection, string overallStatus, bool partialTest)
        {
            //delimit the footer with dashes
            AppendReportSingleRow(reportSection, new string('-', BarLength));
            AppendReportSingleRow(reportSection, new string('*', BarLength));
            // Labels are left-aligned to 20 characters so the values line up in one column.
            AppendReportSingleRow(reportSection, string.Format("{0,-20}{1}", "Number of Results:", TotalResults));
            AppendReportSingleRow(reportSection, string.Format("{0,-20}{1}", "UUT Status:", overallStatus));
            AppendReportSingleRow(reportSection, new string ('*', BarLength));
            if (partialTest)
                AppendReportSingleRow(reportSection, PartialText);
        }

        /// <summary>
        /// Creates a subsection element that contains the footer of the UUT report
        /// </summary>
        /// <param name="reportSection">The ReportSection that will be appened to a top-level subsection.</param>
        /// <param name="overallStatus"></param>
        /// <param name="footer"></param>
        public static void ProcessHeaderListFinish(ReportSection reportSection, string overallStatus, string footer)
        {
            // A null or empty footer adds nothing, not even the blank separator line.
            if (!String.IsNullOrEmpty(footer))
            {
                AppendReportEmptyRow(reportSection);
                AppendReportSingleRow(reportSection, footer);
            }

            // Clearing here leaves the next unit's pre-pass starting from an empty list, even when
            // its sequence name is not "mainsequence".
            ResultListItems.Clear();
        }

        /// <summary>
        /// Function to process each result to be included in the report, via index.
        /// </summary>
        /// <param name="reportSection"></param>
        /// <param name="resultListItem"></param>
        /// <param name="codeLength"></param>
        /// <param name="descriptionLength"></param>
        /// <param name="limitTypeLength"></param>
        /// <param name="lowLimitLength"></param>
        /// <param name="highLimitLength"></param>
        /// <param name="unitsLength"></param>
        /// <param name="resultLength"></param>
        /// <param name="statusLength"></param>
        static void ProcessOneResultIndex(ReportSection reportSection, ResultListItem resultListItem, int codeLength = 20, int descriptionLength = 60, int limitTypeLength = 14, int lowLimitLength = 20, int highLimitLength = 20, int unitsLength = 20, int resultLength = 20, int statusLength = 10)
        {
            AppendReportSingleRow(reportSection, string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", 
                resultListItem.Code.PadLeft(codeLength) + "  ",
                resultListItem.Description.PadRight(descriptionLength),
                resultListItem.LimitType.PadRight(limitTypeLength),
                resultListItem.LowLimit.PadRight(lowLimitLength),
                resultListItem.HighLimit.PadRight(highLimitLength),
                resultListItem.Units.PadRight(unitsLength),
                resultListItem.Result.PadRight(resultLength),
                resultListItem.Status.PadRight(statusLength)));
        }

        public static void ProcessResultListOtf(ReportSection reportSection, PropertyObject resultList, int[] parentIds, string[] callbackNames, ref TextReportOptions options, ref TextReportRuntimeVariables runtimeVariables, string sequence, string sequenceFile, int threadId)
        {
            var resultCount = resultList.GetNumElements();
            for (var listItem = 0; listItem < resultCount; listItem++)
            {
                // callbackNames is read at the same index as resultList, so it must hold at least
                // as many entries as the result list.
                if (IsHandledCallback(callbackNames[listItem]))
                {
                    var result = resultList.GetPropertyObjectByOffset(listItem, 0);

                    //add result to list of report if its a valid one
                    if (result.Exists(TSThreadComplete, 0))
                        continue;   // if result exists and has ThreadComplete child property, ignore it

                    bool processSubResults;
                    // Sub-results are walked only for non-asynchronous calls. Without an AsyncMode
                    // flag, they are walked only when a TS.Server property exists.
                    if (result.Exists(AsyncMode, 0))
                        processSubResults = !result.GetValBoolean(AsyncMode, 0);
                    else
                        processSubResults = result.Exists(TSServer, 0);
                    
                    ProcessOneResult(reportSection, result, ref options, ref runtimeVariables, sequence, sequenceFile, threadId, processSubResults);
                }
            }
        }

        /// <summary>
        /// Function to add a result to the report
        /// </summary>
        /// <param name="reportSection"></param>
        /// <param name="result"></param>
        /// <param name="options"></param>
        /// <param name="runtimeVariables"></param>
        /// <param name="sequence"></param>
        /// <param name="sequenceFile"></param>
        /// <param name="threadId"></param>
        /// <param name="processSubResults">False for on-the-fly results</param>
        private static void ProcessOneResult(ReportSection reportSection, PropertyObject result, ref TextReportOptions options, ref TextReportRuntimeVariables runtimeVariables, string sequence, string sequenceFile, int threadId, bool processSubResults)
        {
            // Steps that are not one of the five test types write no row but can still have their
            // nested lists walked below.
            var testType = GetTestType(result);
            if ((testType == TestType.PassFail) ||
                (testType == TestType.NumericLimit) ||
                (testType == TestType.StringValue) ||
                (testType == TestType.MultipleLimit) ||
                (testType == TestType.CallExecutable))
            {
                //ensure we have a start time for the step
                if (result.Exists(TSStartTime, 0))
                {
                    string alarmType;
                    var units = string.Empty;
                    var lowLimit = string.Empty;
                    var highLimit = string.Empty;
                    var value = string.Empty;
                    var limitType = string.Empty;
                    var status = string.Empty;

                    var startTime = TsToLocalTime(result.GetValNumber(TSStartTime, 0), runtimeVariables.EngineStartTimeUtc);
                    // The format pins the output to 24-hour HH:mm:ss.fff, such as 14:03:07.250.
                    // The same pattern is used in the pre-pass, so the description widths match.
                    var stepStartTime = string.Format(new DateTimeFormatInfo(), "{0:HH}:{0:mm}:{0:ss}.{0:fff}", startTime);

                    Notation scientificNotation;
                    // An empty or unrecognised notation option falls back to scientific. Parsing
                    // ignores case.
                    if (string.IsNullOrEmpty(options.Notation) || !Enum.TryParse(options.Notation, true, out scientificNotation))
                        scientificNotation = Notation.Scientific;   // default to scientific notation

                    if (testType == TestType.NumericLimit)  // NumericLimitTest
                    {
                        // get the pcode and skip this step if its empty
                        var pcode = GetPCode(result, PcodeSearchStr1, PcodeSearchStr2, 0, options.AutogenerateCodes);
                        // Status is read even for steps whose pcode is empty.
                        status = result.GetFormattedValue("Status", 0, "", true, "");

                        if (!string.IsNullOrEmpty(pcode))
                        {
                            var description = GetDescription(result, DescriptionSearchStr1, DescriptionSearchStr2);
                            if (result.Exists("Limits.Low", 0))
                                lowLimit = result.GetFormattedValue("Limits.Low", 0, "", true, "");
                            if (result.Exists("Limits.High", 0))
                                highLimit = result.GetFormattedValue("Limits.High", 0, "", true, "");
                            if (result.Exists("Units", 0))
                                units = result.GetFormattedValue("Units", 0, "", true, "");
                            if (string.IsNullOrEmpty(units))
                                units = "NONE";
                            limitType = GetLimitType(result, LimitTypeSearchStr1, "Comp");
                            if (result.Exists("Numeric", 0))
                                value = result.GetFormattedValue("Numeric", 0, "", true, "");
                            string dataType = InferDataType(ref value, ref lowLimit, ref highLimit, scientificNotation, limitType);

                            // Each on-the-fly row adds to the count that ProcessHeaderListStart
                            // set from the pre-pass.
                            TotalResults++;

                            ProcessOneResultIndex(reportSection, new ResultListItem
                            {
                                Code = pcode,
                                Result = value,
                                Description = "[" + stepStartTime + "] " + description,
                                LimitType = limitType,
                                Units = units,
                                LowLimit = lowLimit,
                                HighLimit = highLimit,
                                LimitDescription = options.LimitDescription,
                                DataType = dataType,
                                Status = status,
                                TestType = testType
                            });
                        }
                    }
                    else if (testType == TestType.PassFail) // PassFailTest
                    {
                        // get the pcode and skip this step if its empty
                        var pcode = GetPCode(result, PcodeSearchStr1, PcodeSearchStr2, 0, options.AutogenerateCodes);
                        status = result.GetFormattedValue("Status", 0, "", true, "");

                        if (!string.IsNullOrEmpty(pcode))
                        {
                            var description = GetDescription(result, DescriptionSearchStr1, DescriptionSearchStr2);
                            if (result.Exists("PassFail", 0))
                                value = result.GetFormattedValue("PassFail", 0, "", true, "");
                            // The value is uppercased so that InferDataType and readers see TRUE
                            // or FALSE. A missing value becomes "UNKNOWN".
                            value = string.IsNullOrEmpty(value) ? "UNKNOWN" : value.ToUpper();
                            alarmType = "L";    // PassFail results are logical types
                            units = "FLAG";

                            TotalResults++;

                            ProcessOneResultIndex(reportSection, new ResultListItem
                            {
                                Code = pcode,
                                Result = value,
                                Description = "[" + stepStartTime + "] " + description,
                                LimitType = "",
                                Units = units,
                                LowLimit = lowLimit,
                                HighLimit = highLimit,
                                LimitDescription = options.LimitDescription,
                                DataType = alarmType,
                                Status = status,
                                TestType = testType
                            });
                        }
                    }
                    else if (testType == TestType.StringValue) // StringValueTest
                    {
                        // get the pcode and skip this step if its empty
                        var pcode = GetPCode(result, PcodeSearchStr1, PcodeSearchStr2, 0, options.AutogenerateCodes);
                        status = result.GetFormattedValue("Status", 0, "", true, "");

                        if (!string.IsNullOrEmpty(pcode))
                        {
                            var description = GetDescription(result, DescriptionSearchStr1, DescriptionSearchStr2);
                            if (result.Exists("String", 0))
                                value = result.GetFormattedValue("String", 0, "", true, "");
                            // The string type carries the value length. Example: "ABC" gives "S3",
                            // and an empty value gives "S0".
                            alarmType = string.Format("S{0}", value.Length);
                            units = "NONE";

                            TotalResults++;

                            ProcessOneResultIndex(reportSection, new ResultListItem
                            {
                                Code = pcode,
                                Result = value,
                                Description = "[" + stepStartTime + "] " + description,
                                LimitType = "",
                                Units = units,
                                LowLimit = lowLimit,
                                HighLimit = highLimit,
                                LimitDescription = options.LimitDescription,
                                DataType = alarmType,
                                Status = status,
                                TestType = testType
                            });
                        }
                    }
                    else if (testType == TestType.CallExecutable) // Call Executable
                    {
                        // get the pcode and skip this step if its empty
                        var pcode = GetPCode(result, PcodeSearchStr1, PcodeSearchStr2, 0, options.AutogenerateCodes);
                        status = result.GetFormattedValue("Status", 0, "", true, "");

                        if (!string.IsNullOrEmpty(pcode))
                        {
                            var description = GetDescription(result, DescriptionSearchStr1, DescriptionSearchStr2);
                            if (result.Exists("ExitCode", 0))
                                value = result.GetFormattedValue("ExitCode", 0, "", true, "");
                            alarmType = string.Format("S{0}", value.Length);
                            units = "NONE";

                            TotalResults++;

                            ProcessOneResultIndex(reportSection, new ResultListItem
                            {
                                Code = pcode,
                                Result = value,
                                Description = "[" + stepStartTime + "] " + description,
                                LimitType = "",
                                Units = units,
                                LowLimit = lowLimit,
                                HighLimit = highLimit,
                                LimitDescription = options.LimitDescription,
                                DataType = alarmType,
                                Status = status,
                                TestType = testType
                            });
                        }
                    }
                    else if ((testType == TestType.MultipleLimit) && result.Exists("Measurement", 0))    // NI_MultipleNumericLimitTest
                    {
                        // the "Measurement" array contains multiple measurements, each reported on its own row

                        // loop through each measurement (on-the-fly)
                        for (var measIdx = 0; result.Exists(String.Format("Measurement[{0}]", measIdx), 0); measIdx++)
                        {
                            var pcode = GetPCode(result, String.Format("AdditionalResults[{0}].Code", measIdx), string.Empty, measIdx, options.AutogenerateCodes);
                            if (!string.IsNullOrEmpty(pcode))
                            {
                                var description = GetDescription(result, String.Format("AdditionalResults[{0}].Description", measIdx), string.Empty);
                                // If a measurement lacks one of these properties, the field keeps
                                // the empty value set at the end of the previous row.
                                if (result.Exists(String.Format("Measurement[{0}].Status", measIdx), 0))
                                    status = result.GetFormattedValue(String.Format("Measurement[{0}].Status", measIdx), 0, "", true, "");
                                if(result.Exists(string.Format("Measurement[{0}].Data", measIdx), 0))
                                    value = result.GetFormattedValue(String.Format("Measurement[{0}].Data", measIdx), 0, "", true, "");
                                if(result.Exists(String.Format("Measurement[{0}].Limits.Low", measIdx), 0))
                                    lowLimit = result.GetFormattedValue(String.Format("Measurement[{0}].Limits.Low", measIdx), 0, "", true, "");
                                if(result.Exists(String.Format("Measurement[{0}].Limits.High", measIdx), 0))
                                    highLimit = result.GetFormattedValue(String.Format("Measurement[{0}].Limits.High", measIdx), 0, "", true, "");
                                if(result.Exists(String.Format("Measurement[{0}].Units", measIdx), 0))
                                    units = result.GetFormattedValue(String.Format("Measurement[{0}].Units", measIdx), 0, "", true, "");
                                if(string.IsNullOrEmpty(units))
                                    units = "NONE";
                                limitType = GetLimitType(result, string.Empty, String.Format("Measurement[{0}].Comp", measIdx));
                                var dataType = InferDataType(ref value, ref lowLimit, ref highLimit, scientificNotation, limitType);


                                TotalResults++;

                                ProcessOneResultIndex(reportSection, new ResultListItem
                                {
                                    Code = pcode,
                                    Result = value,
                                    Description = "[" + stepStartTime + "] " + description,
                                    LimitType = limitType,
                                    Units = units,
                                    LowLimit = lowLimit,
                                    HighLimit = highLimit,
                                    LimitDescription = options.LimitDescription,
                                    DataType = dataType,
                                    Status = status,
                                    TestType = testType
                                });
                                // clear the values in case they have to perform a lookup
                                status = string.Empty;
                                value = string.Empty;
                                lowLimit = string.Empty;
                                highLimit = string.Empty;
                                units = string.Empty;
                            }
                        }
                    }
                }
            }

            // On-the-fly callers pass false for results whose nested lists are reported
            // separately. Walking them here as well would write their rows twice.
            if (!processSubResults) // future handling of sub-sub results
                return;

            var callbacks = new[] {TSSequenceCall, TSPostAction};
            foreach( var callback in callbacks) // process sequence call and post action results
            {
                if (result.Exists(callback + ".ResultList", 0))
                {
                    // Results from an asynchronous call are reported under that call's id rather
                    // than the caller's thread id.
                    if (result.Exists(AsyncId, 0))
                        threadId = (int)result.GetValNumber(AsyncId, 0);
                    // The sequence and file names are overwritten with the called sequence's names
                    // before recursing, so nested rows are attributed to the callee.
                    sequence = result.GetValString(callback + ".Sequence", 0);
                    sequenceFile = result.GetValString(callback + ".SequenceFile", 0);
                    var subResultList = result.GetPropertyObject(callback + ".ResultList", 0);
                    ProcessResultList(reportSection, subResultList, ref options, ref runtimeVariables, sequence, sequenceFile, threadId);
                }
            }
                 
        }          

        /// <summary>
        /// Pre process each result to be included in the report, in this function, very 
        /// similar to ProcessOneResult, except that nothing is written to the report, used 
        /// to pre-iterate through list of results to support auto column length calculations
        /// and any other preliminary requirements of the report.
        /// </summary>
        /// <param name="reportSection"></param>
        /// <param name="result"></param>
        /// <param name="options"></param>
        /// <param name="runtimeVariables"></param>
        /// <param name="sequence"></param>
        /// <param name="sequenceFile"></param>
        /// <param name="threadId"></param>
        /// <param name="processSubResults"></param>
        /// <returns></returns>
        static void PreProcessOneResult(ReportSection reportSection, PropertyObject result, ref TextReportOptions options, ref TextReportRuntimeVariables runtimeVariables, string sequence, string sequenceFile, int threadId, bool processSubResults)
        {
            // The types accepted here must match ProcessOneResult, or the widths and count will
            // not match the rows that are written.
            var testType = GetTestType(result);
            if ((testType == TestType.PassFail) ||
                (testType == TestType.NumericLimit) ||
                (testType == TestType.StringValue) ||
                (testType == TestType.MultipleLimit) ||
                (testType == TestType.CallExecutable))
            {
                //ensure we have a start time for the step
                if (result.Exists(TSStartTime, 0))
                {
                    string stepStartTime;
                    var alarmType = string.Empty;
                    var units = string.Empty;
                    var lowLimit = string.Empty;
                    var highLimit = string.Empty;
                    var value = string.Empty;
                    var limitType = string.Empty;
                    var status = string.Empty;

                    var startTime = TsToLocalTime(result.GetValNumber(TSStartTime, 0), runtimeVariables.EngineStartTimeUtc);
                    stepStartTime = string.Format(new DateTimeFormatInfo(), "{0:HH}:{0:mm}:{0:ss}.{0:fff}", startTime);

                    Notation scientificNotation;
                    if (string.IsNullOrEmpty(options.Notation) || !Enum.TryParse(options.Notation, true, out scientificNotation))
                        scientificNotation = Notation.Scientific;   // default to scientific notation

                    if ((testType == TestType.PassFail) ||
                        (testType == TestType.NumericLimit) ||
                        (testType == TestType.StringValue) ||
                        (testType == TestType.CallExecutable))
                    {
                        // get the pcode and skip this step if its empty
                        var pcode = GetPCode(result, PcodeSearchStr1, PcodeSearchStr2, 0, options.AutogenerateCodes);

                        if (!string.IsNullOrEmpty(pcode))
                        {
                            var description = GetDescription(result, DescriptionSearchStr1, DescriptionSearchStr2);
                            status = result.GetFormattedValue("Status", 0, "", true, "");
                            // The pre-pass records a limit type for every single-value step. The
                            // on-the-fly writer leaves it empty for PassFail, String and
                            // CallExecutable, so widths can be sized for text those rows do not
                            // print.
                            limitType = GetLimitType(result, LimitTypeSearchStr1, "Comp");

                            if (testType == TestType.NumericLimit)  // NumericLimitTest
                            {
                                if (result.Exists("Limits.Low", 0))
                                    lowLimit = result.GetFormattedValue("Limits.Low", 0, "", true, ""); ;
                                if (result.Exists("Limits.High", 0))
                                    highLimit = result.GetFormattedValue("Limits.High", 0, "", true, ""); ;
                                if (result.Exists("Units", 0))
                                    units = result.GetFormattedValue("Units", 0, "", true, ""); ;
                                if (string.IsNullOrEmpty(units))
                                    units = "NONE";

                                if (result.Exists("Numeric", 0))
                                    value = result.GetFormattedValue("Numeric", 0, "", true, "");

                                // Because the value and limits are passed by reference, the stored
                                // item keeps the reformatted text. The widths are therefore
                                // measured on what is printed.
                                alarmType = InferDataType(ref value, ref lowLimit, ref highLimit, scientificNotation, limitType);
                            }
                            else if (testType == TestType.PassFail) // PassFailTest
                            {
                                if (result.Exists("PassFail", 0))
                                    value = result.GetFormattedValue("PassFail", 0, "", true, "");
                                value = string.IsNullOrEmpty(value) ? "UNKNOWN" : value.ToUpper();
                                alarmType = "L";    // PassFail results are logical types
                                units = "FLAG";
                            }
                            else if (testType == TestType.StringValue) // StringValueTest
                            {
                                if (result.Exists("String", 0))
                                    value = result.GetFormattedValue("String", 0, "", true, "");
                                alarmType = string.Format("S{0}", value.Length);
                                units = "NONE";
                            }
                            else if (testType == TestType.CallExecutable) // Call Executable
                            {
                                if (result.Exists("ExitCode", 0))
                                    value = result.GetFormattedValue("ExitCode", 0, "", true, "");
                                alarmType = string.Format("S{0}", value.Length);
                                units = "NONE";
                            }

                            // This item is stored even when the step's status is not one counted
                            // elsewhere. Every stored item contributes to the widths and the final
                            // status.
                            ResultListItems.Add(new ResultListItem
                            {
                                Code = pcode,
                                Result = value,
                                Description = "[" + stepStartTime + "] " + description,
                                LimitType = limitType,
                                Units = units,
                                LowLimit = lowLimit,
                                HighLimit = highLimit,
                                LimitDescription = options.LimitDescription,
                                DataType = alarmType,
                                Status = status,
                                TestType = testType
                            });
                        }
                    }
                    else if ((testType == TestType.MultipleLimit) && result.Exists("Measurement", 0))    // NI_MultipleNumericLimitTest
                    {
                        // the "Measurement" array contains multiple measurements, each listed on its own row

                        // loop through each measurement
                        for (var measIdx = 0; result.Exists(String.Format("Measurement[{0}]", measIdx), 0); measIdx++)
                        {
                            var pcode = GetPCode(result, String.Format("AdditionalResults[{0}].Code", measIdx), string.Empty, measIdx, options.AutogenerateCodes);
                            if (!string.IsNullOrEmpty(pcode))
                            {
                                var description = GetDescription(result, String.Format("AdditionalResults[{0}].Description", measIdx), string.Empty);
                                if (result.Exists(String.Format("Measurement[{0}].Status", measIdx), 0))
                                    status = result.GetFormattedValue(String.Format("Measurement[{0}].Status", measIdx), 0, "", true, ""); ;

                                if (result.Exists(String.Format("Measurement[{0}].Data", measIdx), 0))
                                    value = result.GetFormattedValue(String.Format("Measurement[{0}].Data", measIdx), 0, "", true, ""); ;
                                if (result.Exists(String.Format("Measurement[{0}].Limits.Low", measIdx), 0))
                                    lowLimit = result.GetFormattedValue(String.Format("Measurement[{0}].Limits.Low", measIdx), 0, "", true, ""); ;
                                if (result.Exists(String.Format("Measurement[{0}].Limits.High", measIdx), 0))
                                    highLimit = result.GetFormattedValue(String.Format("Measurement[{0}].Limits.High", measIdx), 0, "", true, ""); ;
                                if (result.Exists(String.Format("Measurement[{0}].Units", measIdx), 0))
                                    units = result.GetFormattedValue(String.Format("Measurement[{0}].Units", measIdx), 0, "", true, ""); ;
                                if (string.IsNullOrEmpty(units))
                                    units = "NONE";
                                limitType = GetLimitType(result, string.Empty, String.Format("Measurement[{0}].Comp", measIdx));
                                // Same by-reference reformatting as the single-value case, so the
                                // stored row matches the printed row.
                                alarmType = InferDataType(ref value, ref lowLimit, ref highLimit, scientificNotation, limitType);

                                ResultListItems.Add(new ResultListItem
                                {
                                    Code = pcode,
                                    Result = value,
                                    Description = "[" + stepStartTime + "] " + description,
                                    LimitType = limitType,
                                    Units = units,
                                    LowLimit = lowLimit,
                                    HighLimit = highLimit,
                                    LimitDescription = options.LimitDescription,
                                    DataType = alarmType,
                                    Status = status,
                                    TestType = testType
                                });
                                // clear the values in case they have to perform a lookup
                                status = string.Empty;
                                value = string.Empty;
                                lowLimit = string.Empty;
                                highLimit = string.Empty;
                                units = string.Empty;
                            }
                        }
                    }
                }
            }

            if (!processSubResults) // future handling of sub-sub results
                return;

            var callbacks = new[] { TSSequenceCall, TSPostAction };
            foreach (var callback in callbacks) // process sequence call and post action results
            {
                if (result.Exists(callback + ".ResultList", 0))
                {
                    // This mirrors ProcessOneResult. The pre-pass must walk exactly the same
                    // nested lists as the writer so that the column widths cover every row
                    // written.
                    if (result.Exists(AsyncId, 0))
                        threadId = (int)result.GetValNumber(AsyncId, 0);
                    sequence = result.GetValString(callback + ".Sequence", 0);
                    sequenceFile = result.GetValString(callback + ".SequenceFile", 0);
                    var subResultList = result.GetPropertyObject(callback + ".ResultList", 0);
                    // This recursion walks the nested list directly, so the shared list is never
                    // cleared here, whatever the nested sequence is named.
                    var subResultCount = subResultList.GetNumElements();
                    for (var subItem = 0; subItem < subResultCount; subItem++)
                        PreProcessOneResult(reportSection, subResultList.GetPropertyObjectByOffset(subItem, 0), ref options, ref runtimeVariables, sequence, sequenceFile, threadId, true);
                }
            }
        }

        /// <summary>
        /// Get limit type helper function
        /// </summary>
        /// <param name="result"></param>
        /// <param name="searchString1"></param>
        /// <param name="searchString2"></param>
        /// <returns></returns>
        private static string GetLimitType(PropertyObject result, string searchString1, string searchString2)
        {
            var limitType = string.Empty;

            // An explicit limit type from the additional results takes priority over the step's
            // comparison property.
            if (!string.IsNullOrEmpty(searchString1) && result.Exists(searchString1, 0))
                limitType = result.GetFormattedValue(searchString1, 0, "", true, "");

            if (!string.IsNullOrEmpty(limitType))
                return limitType;

            if (result.Exists(searchString2, 0))
                limitType = result.GetFormattedValue(searchString2, 0, "", true, "");

            // TestStand comparison codes are mapped to report terms. Single-sided codes map to
            // their own terms, two-sided codes map to "RANGE", and anything unmapped, including an
            // empty or missing value, maps to "NONE".
            switch (limitType)
            {
                // some of these are a matter of interpretation cause these aren't true TestStand comparison types.
                // Basically we're trying to match them to the glossary terms that ATE expects to keep backwards compatibility.               
                case "EQ" :
                case "EQUAL" :
                case "NE" :		// This isn't an ATE glossary term so just convert it to "EQUAL" with the idea that it at least represents a single limit.
                    // InferDataType compares against these returned names, not the raw codes.
                    // Renaming "LESS_THAN" or "LESS_THAN_EQ" changes which limits get swapped
                    // there.
                    return "EQUAL";	
                case "GT" :
                    return "GR_THAN";
                case "LT" :
                    return "LESS_THAN";
                case "GE" :
                    return "GR_THAN_EQ";
                case "LE" :
                    return "LESS_THAN_EQ";
                case "EQT" :
                case "GTLT" :
                case "GELE" :
                case "GELT" :
                case "GTLE" :
                case "LTGT" :
                case "LEGE" :
                case "LEGT" :
                case "LTGE" :
                    return "RANGE";
            }
        
            // "IGNORE", "NONE", etc.
            return "NONE";
        }

        /// <summary>
        /// Get PCode helper function
        /// </summary>
        /// <param name="result"></param>
        /// <param name="searchString1"></param>
        /// <param name="searchString2"></param>
        /// <param name="sequenceNumber"></param>
        /// <param name="autogenerate"></param>
        /// <returns></returns>
        private static string GetPCode(PropertyObject result, string searchString1, string searchString2, int sequenceNumber, bool autogenerate)
        {
            var pcode = string.Empty;

            if (result.Exists(searchString1, 0))
                pcode = result.GetFormattedValue(searchString1, 0, "", true, "");

            // The second path is tried only when the first gives nothing. An empty searchString2
            // skips it, as in the multiple-limit lookups.
            if (string.IsNullOrEmpty(pcode) && !string.IsNullOrEmpty(searchString2) && result.Exists(searchString2, 0))
                pcode = result.GetFormattedValue(searchString2, 0, "", true, "");

            //not defined so auto generate using step name
            if (string.IsNullOrEmpty(pcode))
            {
                if (autogenerate) 
                {
                    var idstr = string.Empty;
                    if (result.Exists("TS.StepName", 0))
                    {
                        if (result.Exists("TS.StepId", 0))
                        {
                            var stepId = result.GetFormattedValue("TS.StepId", 0, "", true, "");
                            if (!string.IsNullOrEmpty(stepId))
                                idstr = stepId.Length > 4 ? stepId.Substring(4) : stepId;
                        }
                        // Spaces in the step name become underscores. A suffix is added only for
                        // measurement indexes above 0. Example: step "Check Volt", id "ABCD1234",
                        // index 2 gives "Check_Volt_1234_2", while index 0 gives
                        // "Check_Volt_1234".
                        pcode = result.GetFormattedValue("TS.StepName", 0, "", true, "").Replace(' ','_') + "_" + idstr + (sequenceNumber > 0 ? "_" + sequenceNumber : "");
                    }

                    //not possible unless the "TS.StepName" step result doesn't exist.
                    if (string.IsNullOrEmpty(pcode))
                    {
                        // This is reached only when TS.StepName is absent.
                        pcode = MissingValue;
                    }
                }
                else
                {
                    
                    // GetPCode never returns an empty string. The autogenerate path falls back to
                    // MissingValue and this path returns dashes, so the callers' empty-pcode
                    // checks do not skip any step.
                    pcode = "------";
                }
            }

            return pcode;
        }

        /// <summary>
        /// Get Description helper function
        /// </summary>
        /// <param name="result"></param>
        /// <param name="searchString1"></param>
        /// <param name="searchString2"></param>
        /// <returns></returns>
        private static string GetDescription(PropertyObject result, string searchString1, string searchString2)
        {
            var description = string.Empty;

            if (result.Exists(searchString1, 0))
                description = result.GetFormattedValue(searchString1, 0, "", true, "");

            if (string.IsNullOrEmpty(description) && !string.IsNullOrEmpty(searchString2) && result.Exists(searchString2, 0))
                description = result.GetFormattedValue(searchString2, 0, "", true, "");

            // If no description is found, it falls back to the step name and then to ReportText.
            // The result may still be empty.
            if (string.IsNullOrEmpty(description) && result.Exists("TS.StepName", 0))
                description = result.GetFormattedValue("TS.StepName", 0, "", true, "");

            if (string.IsNullOrEmpty(description) && result.Exists("ReportText", 0))
                description = result.GetFormattedValue("ReportText", 0, "", true, "");

            return description;
        }

        /// <summary>
        /// Get The type of test from the result
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private static TestType GetTestType(PropertyObject result)
        {
            // ignore actions and steps that didn't perform a test i.e. were setup or cleanup
            if (result.Exists("TS.StepType", 0))
            {
                var testType = result.GetFormattedValue("TS.StepType", 0, "", true, "");
                // Step types are matched exactly and case-sensitively. Any other type, or a
                // missing one, is not a test.
                if (testType == "NumericLimitTest")
                    return TestType.NumericLimit;
                if (testType == "NI_MultipleNumericLimitTest")
                    return TestType.MultipleLimit;
                if (testType == "StringValueTest")
                    return TestType.StringValue;
                if (testType == "PassFailTest")
                    return TestType.PassFail;
                if (testType == "CallExecutable")
                    return TestType.CallExecutable;
            }
            return TestType.NotATest;
        }

        /// <summary>
        /// Function to append data to report
        /// </summary>
        /// <param name="reportSection"></param>
        /// <param name="data"></param>
        public static void AppendReportSingleRow(ReportSection reportSection, string data)
        {
            // Every row ends with '\n', so null or empty data still produces a blank line.
            var strb = new StringBuilder();
            if (!string.IsNullOrEmpty(data))
                strb.Append(data);
            strb.Append('\n');
            reportSection.ReportSubsections.Insert(-1, "", strb.ToString(), "");
        }

        /// <summary>
        /// Function to append data to report
        /// </summary>
        /// <param name="reportSection"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="totalWidth"></param>
        public static void AppendReportDefineValuePaddedFirstColumn(ReportSection reportSection, string name, string value, int totalWidth)
        {
            // Names longer than the width are not truncated, so the value follows them directly.
            // Each line ends with ';'.
            AppendReportSingleRow(reportSection, name.PadRight(totalWidth) + value + ";");
        }

        /// <summary>
        /// Function to append data to report
        /// </summary>
        /// <param name="reportSection"></param>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <param name="headerType"></param>
        public static void AppendReportDefineHeader(ReportSection reportSection, string name, string description, string headerType)
        {
            // Format: DEFINE_HEADER name = description, type;
            AppendReportSingleRow(reportSection, "DEFINE_HEADER " + name + " = " + description + ", " + headerType + ";");
        }

        /// <summary>
        /// Function to append data to report
        /// </summary>
        /// <param name="reportSection"></param>
        /// <param name="comment"></param>
        public static void AppendReportDefineComment(ReportSection reportSection, string comment)
        {
            // Format: COMMENT = text;
            AppendReportSingleRow(reportSection, "COMMENT = " + comment + ";");
        }

        /// <summary>
        /// Function to append data to report
        /// </summary>
        /// <param name="reportSection"></param>
        public static void AppendReportEmptyRow(ReportSection reportSection)
        {
            AppendReportSingleRow(reportSection, "");
        }

        /// <summary>
        /// A helper function to convert TestStand time to local time.
        /// </summary>
        /// <param name="tsTime"></param>
        /// <param name="engineStartTimeUtc"></param>
        /// <returns></returns>
        private static DateTime TsToLocalTime(double tsTime, double engineStartTimeUtc)
        {
            // The result is converted with the machine's current local offset.
            return Ts2UtcTime(tsTime, engineStartTimeUtc).ToLocalTime();
        }

        /// <summary>
        /// A helper function to convert TestStand time to Utc time.
        /// </summary>
        /// <param name="tsTime"></param>
        /// <param name="engineStartTimeUtc"></param>
        /// <returns></returns>
        private static DateTime Ts2UtcTime(double tsTime, double engineStartTimeUtc)
        {
            // TestStand step times are seconds relative to engine start, so the engine's UTC start
            // (seconds since 1970) is added first to get absolute seconds since 1970. Example:
            // tsTime 2.5 and engine start 1,000,000 give 1,000,002.5 s.
            tsTime += engineStartTimeUtc;
            // A DateTime tick is 100 ns, so there are 10,000,000 ticks per second. The 1,000,002.5
            // s from the example becomes 10,000,025,000,000 ticks.
            tsTime *= 10000000.0;
            // DateTime ticks count from 0001-01-01 rather than 1970, so the epoch offset is added
            // to make the value a valid tick count.
            tsTime += EPOCH_1970_TICKS;
            // The cast truncates any fraction of a tick. The result is marked UTC so that
            // ToLocalTime in TsToLocalTime applies the local offset.
            return new DateTime((long)tsTime, DateTimeKind.Utc);
        }

        /// <summary>
        /// Helper function to convert a string to csv comma separated value
        /// </summary>
        /// <param name="field"></param>
        /// <param name="always"></param>
        /// <returns></returns>
        private static string CsvEscape(string field, bool always)
        {
            if (field == null)
                field = "";

            // When always is true the field is quoted even without special characters. Null is
            // treated as empty and becomes "".
            if (!always && (field.IndexOfAny(NeedCsvEscape) == -1))
            {
                return field;
            }

            var strb = new StringBuilder(field.Length + 16);
            // Embedded quotes are doubled and the whole field is wrapped in quotes. Example: a"b
            // becomes "a""b".
            strb.Append('\"');
            strb.Append(field);
            strb.Replace("\"", "\"\"", 1, field.Length);
            strb.Append('\"');
            field = strb.ToString();

            return field;
        }

        /// <summary>
        /// Helper function to fix invalid file name characters in the file name
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private static string ReplaceInvalidFileNameChars(string fileName)
        {
            // Each invalid file-name character is replaced in turn, so several bad characters each
            // become '_'.
            return Path.GetInvalidFileNameChars().
                Aggregate(fileName, (current, invalidChar) => current.Replace(invalidChar, '_'));
        }

        /// <summary>
        /// Helper function to fix invalid path characters in the file path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static string ReplaceInvalidPathChars(string path)
        {
            // The path keeps its separators, because only invalid path characters are replaced.
            return Path.GetInvalidPathChars().
                Aggregate(path, (current, invalidChar) => current.Replace(invalidChar, '_'));
        }

        /// <summary>
        /// Helper function to generate a unique report path
        /// </summary>
        /// <param name="reportDirectory"></param>
        /// <param name="reportBaseName"></param>
        /// <param name="dotExtension"></param>
        /// <param name="maxTries"></param>
        /// <returns></returns>
        public static string GenerateUniqueReportPath(string reportDirectory, string reportBaseName, string dotExtension, int maxTries)
        {
            // Invalid characters are replaced with '_' before combining. Example: "SN:12/3"
            // becomes "SN_12_3".
            reportBaseName = ReplaceInvalidFileNameChars(reportBaseName);
            reportDirectory = ReplaceInvalidPathChars(reportDirectory);

            // CreateDirectory does nothing when the folder exists and creates any missing parents.
            Directory.CreateDirectory(reportDirectory);
            
            var baseDirWithName = Path.Combine(reportDirectory, reportBaseName);
            var useThisName = baseDirWithName + dotExtension;
            
            const int MAX_MAX_TRIES = 1024;
            // The caller's attempt count is capped at 1024. Zero or a negative value skips the
            // loop and throws at once.
            maxTries = Math.Min(maxTries, MAX_MAX_TRIES);

            int retryCount;
            for (retryCount = 0; retryCount < maxTries; retryCount++)
            {
                try
                {
                    // CreateNew throws IOException when the file already exists. The empty file is
                    // left on disk to reserve the name for the caller.
                    var fileHandle = File.Open(useThisName, FileMode.CreateNew);
                    fileHandle.Close();
                    break;
                }
                catch (IOException )
                {
                    //name contains a trailing number. We start appending at 2.
                    useThisName = baseDirWithName + "_" + (retryCount + 2) + dotExtension;
                }
            }
            // The count reaches maxTries only when no attempt succeeded, because break leaves it
            // below maxTries.
            if (retryCount >= maxTries)
            {
                // Unable to generate a unique file name. Let the caller know via an IOException.
                throw new IOException("Unable to create unique filename for\"" + baseDirWithName + dotExtension + "\" after " + maxTries + " attempts.");
            }

            return useThisName;
        }

        /// <summary>
        /// The checks run in a fixed order and the first match wins. The order is logical, binary,
        /// hex, octal, time, integer, then real. For binary, hex and octal types the limits and the
        /// value are rewritten without their prefix.
        /// </summary>
        public static string InferDataType(ref string resultValue, ref string lowLimit, ref string highLimit, Notation notation, string limitType)
        {
            // check for logical types
            if (String.Equals(resultValue, "TRUE", StringComparison.OrdinalIgnoreCase) || String.Equals(resultValue, "FALSE", StringComparison.OrdinalIgnoreCase) || String.Equals(resultValue, "UNKNOWN", StringComparison.OrdinalIgnoreCase))
                return "L";

            // check for binary types
            if (IsBinary(lowLimit) || IsBinary(highLimit))
            {
                resultValue = FormatBinaryValue(resultValue);
                lowLimit = FormatBinaryValue(lowLimit);
                highLimit = FormatBinaryValue(highLimit);
                // The length is taken after the prefix is removed. Example: a value of "b0110"
                // becomes "0110" and reports "B4".
                return string.Format("B{0}",resultValue.Length);
            }

            //  check for hex types
            if (IsHex(lowLimit) || IsHex(highLimit))
            {
                resultValue = FormatHexValue(resultValue);
                lowLimit = FormatHexValue(lowLimit);
                highLimit = FormatHexValue(highLimit);
                // Example: "0x1f" becomes "1F" and reports "H2".
                return string.Format("H{0}", resultValue.Length);
            }

            //  check for octal types
            if (IsOctal(lowLimit) || IsOctal(highLimit))
            {
                resultValue = FormatOctalValue(resultValue);
                lowLimit = FormatOctalValue(lowLimit);
                highLimit = FormatOctalValue(highLimit);
                return string.Format("O{0}", resultValue.Length);
            }

            // check for time value
            if (IsTime(resultValue))
                return "T";

            // check for integer value
            if (IsDigitsOnly(resultValue))
                return string.Format("I{0}",resultValue.Length);

            // swap the limits if the limit type for strings comparison is less than
            if (limitType == "LESS_THAN" || limitType == "LESS_THAN_EQ")
                SwapStrings(ref lowLimit, ref highLimit);

            // is a real number so we need to reformat the value to provide the number of decimal digits and 
            // round it to the correct number of significant digits while also indicating the exponent size.
            if (resultValue.Contains("."))
            {
                double num;
                // A limit that does not parse as a double keeps its original text.
                if (Double.TryParse(lowLimit, out num))
                    lowLimit = notation == Notation.Engineering ? num.ToEngineering() : num.ToScientific();
                if (Double.TryParse(highLimit, out num))
                    highLimit = notation == Notation.Engineering ? num.ToEngineering() : num.ToScientific();
                if (Double.TryParse(resultValue, out num))
                {
                    resultValue = notation == Notation.Engineering ? num.ToEngineering() : num.ToScientific();
                    var exppos = resultValue.IndexOf("E", 0, StringComparison.Ordinal);
                    // The type holds the count of mantissa digits and the count of exponent
                    // characters. Example: "1.234E+05" has its E at position 5, giving four
                    // mantissa digits and "+05" of length 3, so "R4E3". This relies on the
                    // reformatted value containing an "E".
                    return string.Format("R{0}E{1}", NumberOfDigits(resultValue.Substring(0,exppos)), resultValue.Length - (exppos+1));
                }
            }

            // This is reached for non-numeric text and for decimal values that do not parse.
            return "R";
        }

        public static void SwapStrings(ref string str1, ref string str2)
        {
            var tmp = str1;
            str1 = str2;
            str2 = tmp;
        }

        /// <summary>
        /// Checks if a given string consists of only digits.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private static bool IsDigitsOnly(string val)
        {
            if (string.IsNullOrEmpty(val))
                return false;

            // A new Regex is built on every call. The pattern is anchored at both ends, so the
            // whole string must be digits.
            var regexDigitsPattern = new Regex(@"^\d+$");

            return regexDigitsPattern.IsMatch(val);
        }

        /// <summary>
        /// Checks if a given string is in binary format: b###, ex b01100111
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private static bool IsBinary(string val)
        {
            if (string.IsNullOrEmpty(val))
                return false;

            // The pattern is anchored only at the start, so "b01xyz" also counts as binary.
            var regexBinaryPattern = new Regex(@"^[Bb][01]+");

            return regexBinaryPattern.IsMatch(val);
        }

        /// <summary>
        /// Checks if a given string is in hexadecimal format: 0x####, ex 0xA276EF
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private static bool IsHex(string val)
        {
            if (string.IsNullOrEmpty(val))
                return false;

            // The pattern is anchored only at the start, so trailing non-hex text still matches.
            var regexHexPattern = new Regex(@"^(?:0[xX])[0-9a-fA-F]+");

            return regexHexPattern.IsMatch(val);
        }

        /// <summary>
        /// Checks if a given string is in octal format: 0o####, ex 0o6257
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private static bool IsOctal(string val)
        {
            if (string.IsNullOrEmpty(val))
                return false;

            var regexOctalPattern = new Regex(@"^(?:0[oO])[0-7]+");

            return regexOctalPattern.IsMatch(val);
        }

        /// <summary>
        /// Removes the 0x format hex indicator if present.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private static string FormatHexValue(string val)
        {
            // The first 0x group anywhere in the string is taken. Without a prefix the text is
            // only uppercased, so an empty limit stays empty.
            var match = Regex.Match(val, @"(?:0[xX])([0-9a-fA-F]+)");

            if (!match.Success)
                return val.ToUpper();

            return match.Groups[1].Value.ToUpper();
        }

        /// <summary>
        /// Removes the b format binary indicator if present.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private static string FormatBinaryValue(string val)
        {
            // A value with no b prefix is returned unchanged apart from uppercasing, even though a
            // limit made the step binary.
            var match = Regex.Match(val, @"(?:[Bb])([01]+)");

            if (!match.Success)
                return val.ToUpper();

            return match.Groups[1].Value.ToUpper();
        }

        /// <summary>
        /// Removes the 0o format octal indicator if present.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private static string FormatOctalValue(string val)
        {
            var match = Regex.Match(val, @"(?:0[oO])([0-7]+)");

            if (!match.Success)
                return val.ToUpper();

            return match.Groups[1].Value.ToUpper();
        }

        /// <summary>
        /// Checks if a given string is time format: yyyymmdd:hhmmss, ex 20120227:131842
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private static bool IsTime(string val)
        {
            if (string.IsNullOrEmpty(val))
                return false;

            // Time should always be in this format: yyyymmdd:hhmmss
            var regex = new Regex(@"\d{8}:\d{6}");

            return regex.IsMatch(val);
        }

        /// <summary>
        /// Counts the number of digits in a string of numbers.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private static int NumberOfDigits(string val)
        {
            if (string.IsNullOrEmpty(val))
                return 0;
            // Only digit characters are counted, so sign, point and exponent letters are ignored.
            // Example: "-1.234" gives 4.
            return Regex.Matches(val, @"\d").Count;
        }

        /// <summary>
        /// A single list is shared by all callers of this static class. It is filled by the
        /// pre-pass, read by the header and row writers, and cleared in ProcessHeaderListFinish, so
        /// these calls must run in that order for one report at a time.
        /// </summary>
        private static readonly List<ResultListItem> ResultListItems = new List<ResultListItem>();

        // number of ticks from 00:00:00.000, January 1, 0001 to 00:00:00.000, January 1, 1970
        private static readonly long EPOCH_1970_TICKS = new DateTime(1970, 1, 1, 0, 0, 0).Ticks;

        // used in CSV escape
        private static readonly char[] NeedCsvEscape = { ',', '\"', '\n', '\r' };

    }
}
