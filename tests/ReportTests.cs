/*
 * Tests drive the text and PDEL report generators in the order a report sequence calls them. The
 * order is PreProcessResultList over a result list, header start, one result group by index, its
 * status, then footer and header finish. The static Reporter classes keep what pre-processing
 * gathered for the later index-based calls, and PDEL state is reset with InitializeResultListItems
 * before each run. Uut, Add, Numeric and Results build the property trees these calls read. The
 * assertions check the exact text both formats write.
 */
using System;
using System.IO;
using System.Linq;
using NationalInstruments.TestStand.Interop.API;
using PdelTextReport;
using TextReport;
using Xunit;
using Pdel = PdelTextReport.Reporter;
using Text = TextReport.Reporter;

namespace Tests
{
    /// <summary>
    /// The report generators 008 (PDEL files) and 028 (text report), called as a report sequence
    /// calls them, on result lists built with the TestStand stand-in.
    /// </summary>
    public class ReportTests
    {
        const int Insert = 1;

        static PropertyObject Uut()
        {
            // Socket index -1 is written to check that the report shows it as socket 0.
            var uut = new PropertyNode("UUT");
            uut.SetValString("BatchSerialNumber", Insert, "B7");
            uut.SetValNumber("TestSocketIndex", Insert, -1);
            uut.SetValString("AdditionalData.LOT_CODE", Insert, "L42");
            // LOT_CODE gets this flag and the custom-header attribute, so it shows up in both
            // reports. HIDDEN gets neither and must stay out.
            uut.SetFlags("AdditionalData.LOT_CODE", 0, 0x2000);
            uut.GetPropertyObject("AdditionalData.LOT_CODE").Attributes.SetValBoolean("Torvitec.PdelHeader.IsCustom", Insert, true);
            uut.SetValString("AdditionalData.HIDDEN", Insert, "not in report");
            return uut.GetPropertyObject("AdditionalData");
        }

        static PropertyObject Add(PropertyObject list, string name, string type, string status, string code = null)
        {
            // The new result goes at the current length, and writing its StepName at that index
            // grows the list by one.
            int index = list.GetNumElements();
            list.SetValString($"[{index}].TS.StepName", Insert, name);
            var result = list.GetPropertyObjectByOffset(index);
            result.SetValString("TS.StepType", Insert, type);
            // Start times rise with the index, so the results keep their order.
            result.SetValNumber("TS.StartTime", Insert, index + 0.5);
            result.SetValString("Status", Insert, status);
            if (code != null)
                result.SetValString("AdditionalResults[\"PDEL\"].Code", Insert, code);
            return result;
        }

        static PropertyObject Numeric(PropertyObject list, string name, string code, double value, double low, double high, string comp, string status = "Passed")
        {
            var result = Add(list, name, "NumericLimitTest", status, code);
            result.SetValNumber("Numeric", Insert, value);
            result.SetValNumber("Limits.Low", Insert, low);
            result.SetValNumber("Limits.High", Insert, high);
            result.SetValString("Comp", Insert, comp);
            result.SetValString("Units", Insert, "V");
            return result;
        }

        /// <summary>Vcc (numeric, comment), Self test (pass/fail, no code), Currents (two measurements), Temp (LT).</summary>
        static PropertyObject Results()
        {
            var list = new PropertyNode("ResultList", true);
            // The HTML tag in ReportText is stripped from the PDEL comment.
            Numeric(list, "Vcc, main", "P1001", 3.3012, 3, 3.6, "GELE").SetValString("ReportText", Insert, "first rail <img src=\"a.png\"/>");
            Add(list, "Self test", "PassFailTest", "Failed").SetValBoolean("PassFail", Insert, false);
            // The step id gives the Self test step, which has no code, its PDEL name suffix.
            list.SetValString("[1].TS.StepId", Insert, "ID#:ABCD1");
            // One step with two measurements, each with its own code, so the text report counts 5
            // results from 4 steps.
            var multi = Add(list, "Currents", "NI_MultipleNumericLimitTest", "Passed");
            for (int i = 0; i < 2; i++)
            {
                multi.SetValNumber($"Measurement[{i}].Data", Insert, 0.5 + i);
                multi.SetValNumber($"Measurement[{i}].Limits.Low", Insert, 0);
                multi.SetValNumber($"Measurement[{i}].Limits.High", Insert, 2);
                multi.SetValString($"Measurement[{i}].Comp", Insert, "GELE");
                multi.SetValString($"Measurement[{i}].Status", Insert, "Passed");
                multi.SetValString($"AdditionalResults[{i}].Code", Insert, "P200" + i);
            }
            // Low is 85 and high is 0 with comparison LT, so only the low value is used as the
            // bound.
            Numeric(list, "Temp", "P4001", 41, 85, 0, "LT");
            return list;
        }

        [Fact]
        public void TextReportWritesHeaderRowsFooterAndPartialWarning()
        {
            var options = new TextReportOptions { Notation = "Engineering", LimitDescription = "SPEC" };
            var runtime = new TextReportRuntimeVariables();
            var section = new HostReportSection();

            // Vcc, Self test, two Currents measurements and Temp give 5 results.
            Assert.Equal(5, Text.PreProcessResultList(section, Results(), ref options, ref runtime, "MainSequence", "Main.seq", 1));
            Text.ProcessHeaderListStart(section, Uut(), "SN-1", "PN-1", "ST-1", "op", "20240102:030405", "");
            Text.ProcessResultListIndex(section, 0);
            string status = Text.ProcessTestStatusIndex(0);
            // True asks the footer to mark the run as partial, which adds the warning line checked
            // last.
            Text.ProcessFooter(section, status, true);
            Text.ProcessHeaderListFinish(section, status, "");
            var lines = section.GetAllText().Split('\n');

            Assert.Contains("Serial Number".PadRight(40) + "SN-1;", lines);
            Assert.Contains("Batch Serial Number".PadRight(40) + "B7;", lines);
            // Socket index -1 is written as 0.
            Assert.Contains("Test Socket Index".PadRight(40) + "0;", lines);
            Assert.Contains("Lot Code".PadRight(40) + "L42;", lines);
            Assert.DoesNotContain(lines, l => l.Contains("not in report"));
            var vcc = lines.Single(l => l.Contains("P1001")).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // The row ends with the limit label, low, high, units, value and status, in
            // engineering notation.
            Assert.Equal(new[] { "RANGE", "3E0", "3.6E0", "V", "3.3012E0", "Passed" }, vcc.Skip(vcc.Length - 6));
            // A result without a code starts its row with dashes in the code column.
            Assert.Contains(lines, l => l.StartsWith("------  ") && l.Contains("Self test") && l.Contains("FLAG  FALSE"));
            Assert.Contains(lines, l => l.Contains("P2001") && l.Contains("1.5E0"));
            Assert.Contains("Number of Results:  5", lines);
            Assert.Contains("UUT Status:         Failed", lines);
            Assert.Equal("################### WARNING: PARTIAL TEST ###################", lines.Last(l => l.Length > 0));
        }

        [Fact]
        public void TextReportOnTheFlyRowsAddToTheCount()
        {
            var options = new TextReportOptions();
            var runtime = new TextReportRuntimeVariables();
            var section = new HostReportSection();
            var list = new PropertyNode("ResultList", true);
            Numeric(list, "Vcc", "P1", 1.5, 1, 2, "GELE");
            Numeric(list, "Skipped callback", "P2", 1.5, 1, 2, "GELE");

            Text.ProcessHeaderListStart(section, Uut(), "SN-1", "PN-1", "ST-1", "op", "", "");
            // Only the first result reaches the report and the count; the second does not.
            Text.ProcessResultListOtf(section, list, new int[2], new[] { "SequenceCall", "Other" }, ref options, ref runtime, "MainSequence", "Main.seq", 1);
            Text.ProcessFooter(section, "Passed", false);
            string text = section.GetAllText();

            Assert.Contains(" P1  ", text);
            Assert.DoesNotContain(" P2  ", text);
            Assert.Contains("Number of Results:  1\n", text);
            // The footer was given false, so no partial warning is written.
            Assert.DoesNotContain("PARTIAL", text);
        }

        [Fact]
        public void TextReportKeepsResultsBeforeANestedMainSequenceAndAFailureBeforeASkip()
        {
            var options = new TextReportOptions();
            var runtime = new TextReportRuntimeVariables();
            var list = new PropertyNode("ResultList", true);
            Numeric(list, "Vcc", "P1", 2.5, 1, 2, "GELE", "Failed");
            var call = Add(list, "Call", "SequenceCall", "Passed");
            call.SetValString("TS.SequenceCall.Sequence", Insert, "MainSequence");
            call.SetValString("TS.SequenceCall.SequenceFile", Insert, "Other.seq");
            call.NewSubProperty("TS.SequenceCall.ResultList", PropertyValueTypes.PropValType_Container, true, "", 0);
            Numeric(call.GetPropertyObject("TS.SequenceCall.ResultList"), "Inner", "P2", 1.5, 1, 2, "GELE");
            Numeric(list, "Later", "P3", 1.5, 1, 2, "GELE", "Skipped");

            // The results of the nested MainSequence call don't cut off the ones before it, and
            // the count is 3.
            Assert.Equal(3, Text.PreProcessResultList(new HostReportSection(), list, ref options, ref runtime, "MainSequence", "Main.seq", 1));
            // The failed Vcc, which comes before a skipped step, makes the overall status Failed.
            Assert.Equal("Failed", Text.ProcessTestStatusIndex(0));
            Text.ProcessHeaderListFinish(new HostReportSection(), "Failed", "");
        }

        [Fact]
        public void PdelWritesDefinesValuesCommentsAndCustomHeaders()
        {
            var options = new PdelReportOptions { Notation = "Scientific", AutogenerateCodes = true, LimitDescription = "SPEC", InsertComments = true };
            var runtime = new PdelReportRuntimeVariables();
            Pdel.InitializeResultListItems();
            // Without full tests, the whole list goes into one file.
            var files = Pdel.PreProcessResultList(new HostReportSection(), Results(), ref options, ref runtime, "MainSequence", "Main.seq", 1);
            Assert.Equal(1, files.Count);

            var section = new HostReportSection();
            Pdel.ProcessHeaderListStart(section, Uut(), "SN-1", "PN-1", "ST-1", "op", "20240102:030405");
            Pdel.ProcessResultListIndex(section, 0);
            Pdel.ProcessHeaderListFinish(section, Pdel.ProcessTestStatusIndex(0));
            var lines = section.GetAllText().Split('\n');

            // The custom header is defined as a 128-character string before its value line.
            Assert.Contains("DEFINE_HEADER LOT_CODE".PadRight(35) + " = LOT_CODE, S128;", lines);
            Assert.Contains("LOT_CODE".PadRight(35) + " = L42;", lines);
            Assert.DoesNotContain(lines, l => l.Contains("HIDDEN"));
            Assert.Contains("BATCH_SERIAL_NUMBER".PadRight(35) + " = B7;", lines);
            Assert.Contains("COMMENT = first rail ;", lines);
            // The comma in the step name is written as [COM], and the value type is R5E1.
            Assert.Contains(lines, l => l.StartsWith("DEFINE_DATA P1001 = [") && l.EndsWith("] Vcc[COM] main, R5E1, V;"));
            Assert.Contains("DEFINE_LIMIT P1001 = SPEC, 3E0, 3.6E0;", lines);
            Assert.Contains("P1001 = 3.3012E0;", lines);
            // The code-less pass/fail step is named from its step name, with the space replaced,
            // plus the step id suffix.
            Assert.Contains("Self_test_ABCD1 = FALSE;", lines);
            Assert.Contains("P2001 = 1.5E0;", lines);
            // With LT, there is no low limit and the bound is written as <85.
            Assert.Contains("DEFINE_LIMIT P4001 = SPEC, NONE, <85;", lines);
            Assert.Contains("P4001 = 41;", lines);
            Assert.Contains("UUT_TEST_STATUS".PadRight(35) + " = Failed;", lines);
        }

        [Fact]
        public void PdelStartsOneFilePerFullTestAndRepeatedPcode()
        {
            // Main: P1, a call of a subsequence holding two full tests (P2, P3), then P3 again.
            var list = new PropertyNode("ResultList", true);
            Numeric(list, "First", "P1", 1.5, 1, 2, "GELE");
            var call = Add(list, "Call", "SequenceCall", "Passed");
            call.SetValString("TS.SequenceCall.Sequence", Insert, "Sub");
            call.SetValString("TS.SequenceCall.SequenceFile", Insert, "Main.seq");
            call.NewSubProperty("TS.SequenceCall.ResultList", PropertyValueTypes.PropValType_Container, true, "", 0);
            var sub = call.GetPropertyObject("TS.SequenceCall.ResultList");
            Numeric(sub, "Full A", "P2", 1.5, 1, 2, "GELE").SetValBoolean("IsAFullTest", Insert, true);
            Numeric(sub, "Full B", "P3", 1.5, 1, 2, "GELE").SetValBoolean("IsAFullTest", Insert, true);
            Numeric(list, "Repeat", "P3", 1.7, 1, 2, "GELE");

            var options = new PdelReportOptions();
            var runtime = new PdelReportRuntimeVariables();
            Pdel.InitializeResultListItems();
            var files = Pdel.PreProcessResultList(new HostReportSection(), list, ref options, ref runtime, "MainSequence", "Main.seq", 1);

            // The opening group, the two full tests and the repeated P3 each start a file, which
            // makes 4.
            Assert.Equal(4, files.Count);
            Assert.Equal(new[] { 0, 1, 2 }, files.NewReportIndices);
            var values = new[] { "P1 = 1.5E0;", "P2 = 1.5E0;", "P3 = 1.5E0;", "P3 = 1.7E0;" };
            for (int k = 0; k < files.Count; k++)
            {
                var section = new HostReportSection();
                Pdel.ProcessResultListIndex(section, k);
                // Each file holds only its own value. The repeated P3 carries 1.7 and not the
                // first 1.5.
                Assert.Contains(values[k] + "\n", section.GetAllText());
                Assert.Equal("Passed", Pdel.ProcessTestStatusIndex(k));
            }
            // An index past the last file reports Unknown.
            Assert.Equal("Unknown", Pdel.ProcessTestStatusIndex(4));

            // A main sequence whose first step is a full test opens no empty group before it.
            list = new PropertyNode("ResultList", true);
            Numeric(list, "Full A", "P1", 1.5, 1, 2, "GELE").SetValBoolean("IsAFullTest", Insert, true);
            Numeric(list, "Full B", "P2", 1.5, 1, 2, "GELE").SetValBoolean("IsAFullTest", Insert, true);
            Pdel.InitializeResultListItems();
            files = Pdel.PreProcessResultList(new HostReportSection(), list, ref options, ref runtime, "MainSequence", "Main.seq", 1);
            // Two full tests at the start of the list give exactly two files, with no empty one
            // before them.
            Assert.Equal(2, files.Count);
            Assert.Equal(new[] { 0, 1 }, files.NewReportIndices);
            Assert.Equal("Passed", Pdel.ProcessTestStatusIndex(0));
        }

        [Fact]
        public void BothGenerateUniqueReportPaths()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ReportTests-" + Guid.NewGuid().ToString("N"));
            try
            {
                // The slash in the serial number becomes an underscore, and the first call takes
                // the plain name.
                Assert.Equal(Path.Combine(folder, "SN_1.txt"), Text.GenerateUniqueReportPath(folder, "SN/1", ".txt", 2));
                // That name is now taken, so the PDEL reporter appends _2.
                Assert.Equal(Path.Combine(folder, "SN_1_2.txt"), Pdel.GenerateUniqueReportPath(folder, "SN/1", ".txt", 2));
                // Both names are taken with 2 as the last argument, so both reporters throw
                // IOException.
                Assert.Throws<IOException>(() => Text.GenerateUniqueReportPath(folder, "SN/1", ".txt", 2));
                Assert.Throws<IOException>(() => Pdel.GenerateUniqueReportPath(folder, "SN/1", ".txt", 2));
            }
            finally
            {
                // The folder only exists because the calls above created it, so recursive delete
                // removes it along with anything they wrote.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void BothFormatValuesAsTheirTypeSays()
        {
            // value, low, high -> type, value, low, high as written
            var cases = new[]
            {
                new[] { "true", "", "", "L", "true", "", "" },
                new[] { "b0110", "b0000", "b1111", "B4", "0110", "0000", "1111" },
                new[] { "0x1f", "0x00", "0xff", "H2", "1F", "00", "FF" },
                new[] { "0o17", "0o0", "0o77", "O2", "17", "0", "77" },
                new[] { "20240102:030405", "", "", "T", "20240102:030405", "", "" },
                new[] { "41", "0", "85", "I2", "41", "0", "85" },
                new[] { "0.0123", "0.01", "0.02", "R3E2", "1.23E-2", "1E-2", "2E-2" },
            };
            // Both reporters must infer the same type code and rewrite value, low and high the
            // same way. For example, 0.0123 becomes R3E2 and is written 1.23E-2.
            foreach (var c in cases)
            {
                string value = c[0], low = c[1], high = c[2];
                Assert.Equal(c[3], Pdel.InferDataType(ref value, ref low, ref high, Notation.Scientific));
                Assert.Equal(c.Skip(4), new[] { value, low, high });
                // InferDataType rewrote the values through ref, so they are restored before the
                // text reporter's turn.
                value = c[0]; low = c[1]; high = c[2];
                Assert.Equal(c[3], Text.InferDataType(ref value, ref low, ref high, Notation.Scientific, "RANGE"));
                Assert.Equal(c.Skip(4), new[] { value, low, high });
            }
        }
    }
}
