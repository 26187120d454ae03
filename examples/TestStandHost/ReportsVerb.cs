/*
 * Builds a UUT and a result list in memory and passes them to the PDEL and text report generators
 * in the call order of a report sequence. Each report is written under the folder given as the
 * first argument. On the PDEL path, PreProcessResultList runs once over the whole list, and then
 * each group index k gets its own section with a header start, the results of group k and a header
 * finish carrying that group's status. The text path follows the same steps for the single index 0
 * and adds a footer. BuildResultList relies on AddResult and SetNumericLimit, which set values by
 * property path.
 */
using System;
using System.IO;
using NationalInstruments.TestStand.Interop.API;
using PdelTextReport;
using TextReport;

namespace TestStandHost
{
    public static partial class Program
    {
        /// <summary>
        /// This is TestStand's InsertIfMissing option: every set call in this file creates any
        /// property in its path that does not exist yet.
        /// </summary>
        const int InsertIfMissing = (int)PropertyOptions.PropOption_InsertIfMissing;

        /// <summary>
        /// reports FOLDER: builds a UUT and a result list as a test run leaves them, then calls the
        /// two report generators in the order a report sequence does and writes their reports
        /// (PDEL files and a text report) to FOLDER.
        /// </summary>
        static int Reports(string[] args)
        {
            string folder = args.Length > 1 ? args[1] : "reports";
            var uut = BuildUut();
            var additionalData = uut.GetPropertyObject("AdditionalData");
            var resultList = BuildResultList();
            // Whole seconds since the Unix epoch, minus 60, so the engine appears to have started
            // a minute ago. For example, 1000.7 s becomes 1000 and then 940.
            double engineStartTimeUtc = Math.Floor((DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds) - 60;
            // The same moment, one minute ago, in local time, formatted as year, month and day,
            // then a colon, then hours, minutes and seconds.
            string startTime = DateTime.Now.AddSeconds(-60).ToString("yyyyMMdd:HHmmss");
            string serialNumber = uut.GetValString("SerialNumber"), partNumber = uut.GetValString("PartNumber");

            // PDEL: the pre-pass groups the results; one file per group.
            var pdelOptions = new PdelReportOptions { Notation = "Scientific", AutogenerateCodes = true, LimitDescription = "SPEC", InsertComments = true };
            // The options and runtime variables are passed by ref, so PreProcessResultList can
            // change or replace them before the per-group calls use them.
            var pdelRuntime = new PdelReportRuntimeVariables { EngineStartTimeUtc = engineStartTimeUtc };
            PdelTextReport.Reporter.InitializeResultListItems();
            // The pre-pass writes into a section that is discarded right away. The list it returns
            // has one entry per PDEL file to write.
            var pdelFiles = PdelTextReport.Reporter.PreProcessResultList(new HostReportSection(), resultList, ref pdelOptions, ref pdelRuntime, "MainSequence", "Main.seq", 1);
            // The same index k is passed both to ProcessResultListIndex and to
            // ProcessTestStatusIndex, so each file's results and its status come from the same
            // group.
            for (int k = 0; k < pdelFiles.Count; k++)
            {
                // A new section for each group keeps one file's text out of the next file.
                var section = new HostReportSection();
                PdelTextReport.Reporter.ProcessHeaderListStart(section, additionalData, serialNumber, partNumber, "Station-1", "operator", startTime);
                PdelTextReport.Reporter.ProcessResultListIndex(section, k);
                PdelTextReport.Reporter.ProcessHeaderListFinish(section, PdelTextReport.Reporter.ProcessTestStatusIndex(k));
                WriteReport(PdelTextReport.Reporter.GenerateUniqueReportPath(folder, serialNumber, ".pdel", 100), section);
            }

            // Text report: one table for the UUT.
            var textOptions = new TextReportOptions { Notation = "Engineering", AutogenerateCodes = false, LimitDescription = "SPEC" };
            var textRuntime = new TextReportRuntimeVariables { EngineStartTimeUtc = engineStartTimeUtc };
            var text = new HostReportSection();
            // Unlike the PDEL pre-pass, this one writes into the section that later becomes the
            // report, so any text it adds ends up in the file.
            TextReport.Reporter.PreProcessResultList(text, resultList, ref textOptions, ref textRuntime, "MainSequence", "Main.seq", 1);
            TextReport.Reporter.ProcessHeaderListStart(text, additionalData, serialNumber, partNumber, "Station-1", "operator", startTime, "Torvitec test report");
            TextReport.Reporter.ProcessResultListIndex(text, 0);
            // The status is read once and passed to both the footer and the header finish, so the
            // two always show the same value.
            string status = TextReport.Reporter.ProcessTestStatusIndex(0);
            TextReport.Reporter.ProcessFooter(text, status, false);
            TextReport.Reporter.ProcessHeaderListFinish(text, status, "End of report");
            WriteReport(TextReport.Reporter.GenerateUniqueReportPath(folder, serialNumber, ".txt", 100), text);
            return 0;
        }

        static void WriteReport(string path, HostReportSection section)
        {
            // WriteAllText replaces any existing file at the path and writes the section's whole
            // text in one call.
            File.WriteAllText(path, section.GetAllText());
            Console.WriteLine("wrote {0}", path);
        }

        /// <summary>
        /// Builds a UUT container with serial and part numbers, socket index 0 and one
        /// AdditionalData item, LOT_CODE. This item gets a flag and a Torvitec.PdelHeader.IsCustom
        /// attribute.
        /// </summary>
        static PropertyObject BuildUut()
        {
            var uut = new PropertyNode("UUT");
            uut.SetValString("SerialNumber", InsertIfMissing, "SN-0042");
            uut.SetValString("PartNumber", InsertIfMissing, "PN-100");
            uut.SetValString("BatchSerialNumber", InsertIfMissing, "");
            uut.SetValNumber("TestSocketIndex", InsertIfMissing, 0);
            uut.SetValString("AdditionalData.LOT_CODE", InsertIfMissing, "L42");
            uut.SetFlags("AdditionalData.LOT_CODE", 0, 0x2000);
            // The attribute goes on the LOT_CODE property itself, which exists by now because of
            // the SetValString call above.
            uut.GetPropertyObject("AdditionalData.LOT_CODE").Attributes.SetValBoolean("Torvitec.PdelHeader.IsCustom", InsertIfMissing, true);
            return uut;
        }

        /// <summary>
        /// Main sequence: a numeric limit test, a pass/fail test, a multiple numeric limit test, a
        /// call of a subsequence that holds a string value test and a full test, a numeric limit
        /// test with a single limit and its repeat under the same pcode.
        /// </summary>
        static PropertyObject BuildResultList()
        {
            var main = new PropertyNode("ResultList", true);
            // AddResult appends each step in turn, and start times rise from 1.25 s to 7 s along
            // the list.
            var vcc = AddResult(main, "Vcc, main", "NumericLimitTest", 1.25, "Passed");
            SetNumericLimit(vcc, "", 3.3012, 3, 3.6, "GELE", "V");
            vcc.SetValString("AdditionalResults[\"PDEL\"].Code", InsertIfMissing, "P1001");
            vcc.SetValString("ReportText", InsertIfMissing, "first rail <img src=\"rail.png\"/>");

            var selfTest = AddResult(main, "Self test", "PassFailTest", 2.5, "Failed");
            selfTest.SetValBoolean("PassFail", InsertIfMissing, false);
            selfTest.SetValString("TS.StepId", InsertIfMissing, "ID#:ABCD1");

            // Its two measurements use the prefixes Measurement[0]. and Measurement[1]. with value
            // name Data, which gives paths such as Measurement[1].Limits.Low.
            var currents = AddResult(main, "Currents", "NI_MultipleNumericLimitTest", 3.75, "Passed");
            SetNumericLimit(currents, "Measurement[0].", 0.0123, 0.01, 0.02, "GELE", "A", "Data");
            currents.SetValString("Measurement[0].Status", InsertIfMissing, "Passed");
            SetNumericLimit(currents, "Measurement[1].", 0.5, 0.25, 0.75, "GTLT", "A", "Data");
            currents.SetValString("Measurement[1].Status", InsertIfMissing, "Passed");
            // These two codes are set by array index, not under the "PDEL" key that the other
            // steps use.
            currents.SetValString("AdditionalResults[0].Code", InsertIfMissing, "P2000");
            currents.SetValString("AdditionalResults[1].Code", InsertIfMissing, "P2001");

            var call = AddResult(main, "Firmware", "SequenceCall", 4, "Passed");
            call.SetValString("TS.SequenceCall.Sequence", InsertIfMissing, "Firmware");
            call.SetValString("TS.SequenceCall.SequenceFile", InsertIfMissing, "Main.seq");
            // The subsequence's own result list is created as a container array and then read
            // back, so that AddResult can append to it just as it does to the main list.
            call.NewSubProperty("TS.SequenceCall.ResultList", PropertyValueTypes.PropValType_Container, true, "", 0);
            var sub = call.GetPropertyObject("TS.SequenceCall.ResultList");
            var version = AddResult(sub, "Fw version", "StringValueTest", 4.5, "Passed");
            version.SetValString("String", InsertIfMissing, "1.2.3");
            version.SetValString("AdditionalResults[\"PDEL\"].Code", InsertIfMissing, "P3001");
            var fullTest = AddResult(sub, "Flash check", "NumericLimitTest", 5, "Passed");
            SetNumericLimit(fullTest, "", 2.5, 2, 3, "GELE", "V");
            fullTest.SetValString("AdditionalResults[\"PDEL\"].Code", InsertIfMissing, "P3002");
            fullTest.SetValBoolean("IsAFullTest", InsertIfMissing, true);

            // Two Temp results share the code P4001. The first, at 6 s, holds 91 against LT with a
            // low limit of 85 and is marked Failed. The repeat, at 7 s, holds 41 and is marked
            // Passed. High is 0 because only one limit is used.
            for (int attempt = 0; attempt < 2; attempt++)
            {
                var temp = AddResult(main, "Temp", "NumericLimitTest", 6 + attempt, attempt == 0 ? "Failed" : "Passed");
                SetNumericLimit(temp, "", attempt == 0 ? 91 : 41, 85, 0, "LT", "degC");
                temp.SetValString("AdditionalResults[\"PDEL\"].Code", InsertIfMissing, "P4001");
            }
            return main;
        }

        static PropertyObject AddResult(PropertyObject resultList, string stepName, string stepType, double startTime, string status)
        {
            // The new element's index is the current count. Setting "[n].TS.StepName" with
            // InsertIfMissing creates that element, and GetPropertyObjectByOffset(n) fetches it so
            // the other fields go on the same result. On an empty list, n is 0 and the path is
            // [0].TS.StepName.
            int index = resultList.GetNumElements();
            resultList.SetValString($"[{index}].TS.StepName", InsertIfMissing, stepName);
            var result = resultList.GetPropertyObjectByOffset(index);
            result.SetValString("TS.StepType", InsertIfMissing, stepType);
            result.SetValNumber("TS.StartTime", InsertIfMissing, startTime);
            result.SetValString("Status", InsertIfMissing, status);
            return result;
        }

        /// <summary>
        /// Writes the value under prefix plus valueName, then the two limits, the comparison and
        /// the units under the same prefix. With prefix "Measurement[1]." and valueName "Data",
        /// Measurement[1].Data becomes 0.5, Limits.Low 0.25 and Limits.High 0.75.
        /// </summary>
        static void SetNumericLimit(PropertyObject result, string prefix, double value, double low, double high, string comparison, string units, string valueName = "Numeric")
        {
            result.SetValNumber(prefix + valueName, InsertIfMissing, value);
            result.SetValNumber(prefix + "Limits.Low", InsertIfMissing, low);
            result.SetValNumber(prefix + "Limits.High", InsertIfMissing, high);
            result.SetValString(prefix + "Comp", InsertIfMissing, comparison);
            result.SetValString(prefix + "Units", InsertIfMissing, units);
        }
    }
}
