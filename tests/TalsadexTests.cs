/*
 * Exercises the TALSADEX translation helpers and service clients. The translation tests convert
 * each model to its contract form and back and check that the fields survive. The client tests
 * start one StandInServer service on its own port inside a using block, seed its Store, call the
 * client, and then assert on both the returned values and the Store. Shared helpers build a
 * TestSession, wrap strings as UTF-8 streams, and seed one PrismUnit keyed by PN1 and SN1, the
 * part and serial values the session carries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TALSADEX.Core.Models;
using TALSADEX.Core.Models.Actions;
using TALSADEX.Core.Models.Prism;
using TALSADEX.Data.Client;
using TALSADEX.DataContracts.Translate;
using TALSADEX.DataContracts.Translate.Prism;
using TALSADEX.TRS.Client;
using TrsServer;
using Xunit;
using Wire = TALSADEX.DataContracts;

namespace Tests
{
    /// <summary>
    /// TALSADEX models, contracts and clients (002-005) against the stand-in server stubs/TrsServer,
    /// each server on its own port and stopped after. The GUI port 29634 is the one tests/App.config
    /// names for the endpoint "TrsGui".
    /// </summary>
    public class TalsadexTests
    {
        /// <summary>
        /// xUnit runs the tests of one class one after another, so tests that reuse a port do not
        /// overlap, and each server is disposed at the end of its using block.
        /// </summary>
        private const int EPPort = 29631, TrsPort = 29632, PrismPort = 29633, GuiPort = 29634;

        /// <summary>
        /// The session's Pass result and Manual mode are set so the round-trip tests can check that
        /// the session travels inside each action unchanged.
        /// </summary>
        private static TestSession Session() =>
            new TestSession(0, "OP1", "PN1", "SN1", "WO1", 10, "TS1", "EQ1") { TestResult = TestResult.Pass, ProcessingMode = ProcessingMode.Manual };

        private static Stream Bytes(string text) => new MemoryStream(Encoding.UTF8.GetBytes(text));

        /// <summary>
        /// The cast means each assertion that uses this helper also requires the translated stream
        /// to be a MemoryStream.
        /// </summary>
        private static string Text(Stream stream) => Encoding.UTF8.GetString(((MemoryStream)stream).ToArray());

        /// <summary>
        /// The unit is stored under the same key the session's PN1 and SN1 produce. Its two
        /// operations, 10 and 20, and its single Voltage IC are what later tests count, look up,
        /// confirm and leave startable.
        /// </summary>
        private static PrismUnit SeedUnit(StandInServer server)
        {
            var unit = new PrismUnit { OrderNumber = "ORD1", MaterialNumber = "MAT1" };
            unit.Operations.Add(new Wire.Prism.OperationItem { OperationNumber = "10", OrderNumber = "ORD1", RoutingNumber = "R1" });
            unit.Operations.Add(new Wire.Prism.OperationItem { OperationNumber = "20", OrderNumber = "ORD1", RoutingNumber = "R1" });
            unit.ICs.Add(new Wire.Prism.ICsItem { ShortText = "Voltage", CodeGroup = "CG" });
            server.Store.Units[Store.Key("PN1", "SN1")] = unit;
            return unit;
        }

        [Fact]
        public void TranslatesEveryActionTypeAndItsResultBothWays()
        {
            // One instance of every action type, each carrying a field that only that type has, so
            // the type switch below can tell them apart after translation.
            var actions = new RequestedAction[]
            {
                new BarcodeRequestedAction(Session()) { Text = "B1" },
                new BarcodeToFileAction(Session()) { Text = "B2", OutputFilePath = "out.png" },
                new BarcodeToScreenAction(Session()) { Text = "B3", WindowTitle = "W" },
                new RssBarcode(Session()) { Text = "B4", Instructions = "I" },
                new ConverterRequestedAction(Session()) { OriginalFileContent = Bytes("orig"), StyleFileContent = Bytes("style"), FileType = FileType.Xml },
                new DragonRequestedAction(Session()) { PdelFileContent = Bytes("pdel"), DragonFileSharePath = "share" },
                new SaveTextReportAction(Session()) { TextReportFilePath = "report.txt" },
                new PrismRequestedAction(Session())
                {
                    Behavior = PrismBehavior.OpenFail, PrismAction = PrismAction.CompleteOperation,
                    Characteristics = new List<Characteristic> { new Characteristic { Result = "PASS", ShortText = "Voltage" } },
                    AsBuildsItems = new List<AsBuildsItem> { new AsBuildsItem { MaterialNumber = "M1", SerialNumber = "S1" } }
                },
                new PrismVerifySNPNAction(Session()) { SerialNumber = "SN1", PartNumber = "PN1" },
                new EmailRequestedAction(Session()) { Subject = "Subj", ToAddress = "a@b" },
                new DigitalInstructionsAction(Session()) { PageNumber = 3, DocumentLocation = "doc" }
            };
            foreach (var action in actions)
            {
                // Fail is used on purpose: it differs from the session's Pass, so the asserts show
                // that the result and the session's result are carried separately.
                var result = new TALSADEX.Core.Models.ActionResult(action) { Result = TestResult.Fail, DataStream = Bytes("data") };
                // Converts the core result to its contract form with the static helper, then back
                // again with the extension method on the contract.
                var back = FromActionResult.ToActionResult(result).ToActionResult();
                // The concrete subclass must come back, not just the base RequestedAction.
                Assert.Equal(action.GetType(), back.RequestedAction.GetType());
                Assert.Equal(TestResult.Fail, back.Result);
                Assert.Equal("data", Text(back.DataStream));
                Assert.Equal("SN1", back.RequestedAction.TestSession.SerialNumber);
                Assert.Equal(TestResult.Pass, back.RequestedAction.TestSession.TestResult);
                Assert.Equal(ProcessingMode.Manual, back.RequestedAction.TestSession.ProcessingMode);
                // Only some types get field checks; any other type falls through after the shared
                // assertions above.
                switch (back.RequestedAction)
                {
                    case ConverterRequestedAction c:
                        Assert.Equal(FileType.Xml, c.FileType);
                        Assert.Equal("orig", Text(c.OriginalFileContent));
                        Assert.Equal("style", Text(c.StyleFileContent));
                        break;
                    case DragonRequestedAction d: Assert.Equal("pdel", Text(d.PdelFileContent)); break;
                    case PrismRequestedAction p:
                        Assert.Equal(PrismBehavior.OpenFail, p.Behavior);
                        Assert.Equal(PrismAction.CompleteOperation, p.PrismAction);
                        Assert.Equal("Voltage", p.Characteristics.Single().ShortText);
                        Assert.Equal("S1", p.AsBuildsItems.Single().SerialNumber);
                        break;
                    // The texts B1 to B4 all start with B, so every barcode action matched here
                    // passes.
                    case BarcodeRequestedAction b: Assert.StartsWith("B", b.Text); break;
                }
            }
        }

        [Fact]
        public void TranslatesPoliciesPositionsAndProfilesBothWays()
        {
            // Retests, RetestMode and PCodes all hold non-empty values so that each is checked
            // after the round trip.
            var policy = new FastRetestPolicy { DatabaseName = "DB", Partition = "P1", Retests = 3, RetestMode = RetestMode.Dynamic, PCodes = new List<string> { "A" } };
            var policyBack = FromFastRetestPolicy.ToFastRetestPolicy(policy).ToFastRetestPolicy();
            Assert.Equal(RetestMode.Dynamic, policyBack.RetestMode);
            Assert.Equal(new[] { "A" }, policyBack.PCodes);

            var position = new FastTestPositionData { StationId = "TP1", HostName = "host" };
            // The inner call converts to the contract form and the outer call converts back;
            // HostName is the field checked.
            Assert.Equal("host", FromFastTestPositionData.ToFastRetestPolicy(FromFastTestPositionData.ToFastTestPositionData(position)).HostName);

            var profile = new Profile { Name = "P", ProcessingMode = ProcessingMode.Automatic };
            // The same ToProfileList name is used in both directions, and Single fails unless
            // exactly one profile comes back.
            var profileBack = FromProfile.ToProfileList(FromProfile.ToProfileList(new List<Profile> { profile })).Single();
            Assert.Equal(ProcessingMode.Automatic, profileBack.ProcessingMode);
            Assert.Equal("P", profileBack.Name);
        }

        [Fact]
        public void TranslatesPrismModelsBothWays()
        {
            var asBuilds = new AsBuilds { OrderNumber = "O", AsBuildsItems = new List<AsBuildsItem> { new AsBuildsItem { SFC = "X" } } };
            Assert.Equal("X", FromAsBuilds.ToAsBuilds(FromAsBuilds.ToAsBuilds(asBuilds)).AsBuildsItems.Single().SFC);
            var response = new GenericResponse { Result = "S", ResultBoolean = true, ErrorMessage = "none" };
            Assert.True(FromGenericResponse.ToGenericResponse(response).ToGenericResponse().ResultBoolean);
            var ics = new List<ICsItem> { new ICsItem { ShortText = "Voltage" } };
            // These lists are shared by the detail and startable responses below, so one seeded IC
            // and one operation are checked through each container type.
            var operations = new List<OperationItem> { new OperationItem { OperationNumber = "10" } };

            var details = new OperationDetailResponse { MaterialNumber = "M", ICs = ics, GenericResponse = response };
            var detailsBack = FromGetOperationDetailResponse.ToOperationDetailsResponse(details).ToOperationDetailsResponse();
            Assert.Equal("Voltage", detailsBack.ICs.Single().ShortText);
            Assert.Equal("S", detailsBack.GenericResponse.Result);

            var startable = new StartableOperationResponse { OrderNumber = "O", ICs = ics, Operations = operations, GenericResponse = response };
            var startableBack = FromGetStartableOperationsResponse.ToStartableOperationResponse(startable).ToStartableOperationResponse();
            Assert.Equal("10", startableBack.Operations.Single().OperationNumber);
            Assert.Equal("Voltage", startableBack.ICs.Single().ShortText);

            var start = new StartOperationResponse { PrimaryStartFlag = "X", WarningCode = "W" };
            Assert.Equal("W", FromStartOperationResponse.ToStartOperationResponse(start).ToStartOperationResponse().WarningCode);
            Assert.Equal("10", FromOperationItem.ToOperationItemList(operations).ToOperationItemList().Single().OperationNumber);
            Assert.Equal("Voltage", FromICsItem.ToICsItemList(FromICsItem.ToICsItemList(ics)).Single().ShortText);
            var characteristics = new List<Characteristic> { new Characteristic { DefectCode = "D" } };
            // The extension ToCharacteristicList converts to the contract list, and
            // FromCharacteristic converts it back.
            Assert.Equal("D", FromCharacteristic.ToCharacteristicList(characteristics.ToCharacteristicList()).Single().DefectCode);
        }

        [Fact]
        public void EPDataClientKeepsPluginDataPoliciesAndStatusOnTheService()
        {
            // Disposal stops the service even when an assertion throws.
            using (var server = new StandInServer())
            {
                server.StartEPData(EPPort);
                var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                var client = new EPDataClient($"net.tcp://localhost:{EPPort}/", folder);
                Assert.True(client.SavePluginData("SN1", "PN1", "{\"a\":1}"));
                Assert.Equal("{\"a\":1}", client.GetPluginData("SN1", "PN1"));
                // An unknown part number gives an empty string rather than null.
                Assert.Equal(string.Empty, client.GetPluginData("SN1", "PN2"));

                // The JSON uses lower-case retestMode "dynamic", which comes back below as
                // RetestMode.Dynamic. With database DB and partition P9, the policy is also
                // written to DB.P9.json in the client's folder.
                Assert.Equal(1, client.AddOrUpdateFastRetestPolicy("{\"DatabaseName\":\"DB\",\"Partition\":\"P9\",\"retests\":4,\"retestMode\":\"dynamic\"}"));
                Assert.Contains("\"retests\":4", File.ReadAllText(Path.Combine(folder, "DB.P9.json")));
                // A client with an empty folder still gets retests 4, so these values come through
                // the service rather than from the file written above.
                var policy = new EPDataClient($"net.tcp://localhost:{EPPort}/", string.Empty).GetFastRetestPolicy("DB", "P9");
                Assert.Equal(4, policy.Retests);
                Assert.Equal(RetestMode.Dynamic, policy.RetestMode);
                // An unknown partition yields null, not an empty policy.
                Assert.Null(new EPDataClient($"net.tcp://localhost:{EPPort}/", string.Empty).GetFastRetestPolicy("DB", "P0"));

                var status = client.InquireServiceStatus();
                // The status dictionary counts stored plugin data as a string, one entry after the
                // single save above.
                Assert.Equal("1", status["PluginData"]);
                Assert.NotNull(status["Message"]);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void EPDataClientReadsTheShippedPolicyFileWithoutAService()
        {
            // An empty address with the test's base directory makes the client read a policy file
            // placed beside the test assembly, with no service running.
            var policy = new EPDataClient(string.Empty, AppDomain.CurrentDomain.BaseDirectory).GetFastRetestPolicy("DB", "P1");
            Assert.Equal(RetestMode.Static, policy.RetestMode);
            Assert.Equal(2, policy.Retests);
            Assert.Equal(new[] { "A", "B" }, policy.PCodes);
        }

        [Fact]
        public void EPDataClientListsOnlyFailedTestResults()
        {
            using (var server = new StandInServer())
            {
                server.StartEPData(EPPort);
                var client = new EPDataClient($"net.tcp://localhost:{EPPort}/");
                var failed = new TALSADEX.Core.Models.ActionResult(new BarcodeToFileAction(Session()) { Text = "B", OutputFilePath = "o.png" })
                    { Result = TestResult.Fail, DataStream = Bytes("abc"), StartTime = DateTime.Now };
                // SaveTestResults returns 1 for the failed result and 2 for the passing one saved
                // under the same key.
                Assert.Equal(1, client.SaveTestResults(failed, "key"));
                Assert.Equal(2, client.SaveTestResults(new TALSADEX.Core.Models.ActionResult(new EmailRequestedAction(Session())) { Result = TestResult.Pass }, "key"));

                // Null bounds list everything, and Single shows that only the failed result of the
                // two saved is returned, with its action type and data intact.
                var listed = client.GetFailedTestResults(null, null).Single();
                Assert.IsType<BarcodeToFileAction>(listed.RequestedAction);
                Assert.Equal("abc", Text(listed.DataStream));
                // A first bound one day ahead excludes the result whose StartTime is now.
                Assert.Empty(client.GetFailedTestResults(DateTime.Now.AddDays(1), null));
            }
        }

        [Fact]
        public void TrsServiceClientRunsEveryActionOnTheTrsServer()
        {
            using (var server = new StandInServer())
            {
                server.StartTrs(TrsPort);
                SeedUnit(server);
                var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
                // Local helper that writes an input file into the temp folder and returns its path
                // for the action's path fields.
                string In(string name, string text) { var path = Path.Combine(folder, name); File.WriteAllText(path, text); return path; }
                var client = new TrsServiceClient($"net.tcp://localhost:{TrsPort}/TrsServer/");

                var barcode = client.GenerateBarcodeToFile(new BarcodeToFileAction(Session()) { Text = "SN1", OutputFilePath = Path.Combine(folder, "b.png") });
                Assert.Equal(TestResult.Pass, barcode.Result);
                // The file written for the barcode holds the barcode text itself, which is what
                // the assertion reads back.
                Assert.Equal("SN1", File.ReadAllText(Path.Combine(folder, "b.png")));
                Assert.Equal(TestResult.Pass, client.GenerateBarcode(new BarcodeToScreenAction(Session()) { Text = "T" }).Result);
                Assert.Equal(TestResult.Pass, client.GenerateRssBarcode(new RssBarcode(Session()) { Text = "R" }).Result);

                // With text output, the template prints "v=" and then the value at r/v; for the
                // input <r><v>7</v></r> this gives v=7 in the converted file.
                var style = "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:output method=\"text\"/>"
                    + "<xsl:template match=\"/\">v=<xsl:value-of select=\"r/v\"/></xsl:template></xsl:stylesheet>";
                var convert = client.ConvertFile(new ConverterRequestedAction(Session())
                    { OriginalFilePath = In("o.xml", "<r><v>7</v></r>"), StyleFilePath = In("s.xsl", style), ConvertedFilePath = Path.Combine(folder, "c.txt"), FileType = FileType.Txt });
                Assert.Equal(TestResult.Pass, convert.Result);
                Assert.Equal("v=7", File.ReadAllText(Path.Combine(folder, "c.txt")));

                // The Dragon result carries the contents of the PDEL file as its Data.
                var dragon = client.SendToDragon(new DragonRequestedAction(Session()) { PdelFilePath = In("r.pdel", "PDEL") });
                Assert.Equal("PDEL", dragon.Data);
                Assert.Contains("Subj", client.SendEmail(new EmailRequestedAction(Session()) { Subject = "Subj", ToAddress = "a@b" }).ResultMessage);

                Assert.Equal(TestResult.Pass, client.PrismVerifySNPN(new PrismVerifySNPNAction(Session()) { SerialNumber = "SN1", PartNumber = "PN1" }).Result);
                // SN9 was never seeded, so verification fails.
                Assert.Equal(TestResult.Fail, client.PrismVerifySNPN(new PrismVerifySNPNAction(Session()) { SerialNumber = "SN9", PartNumber = "PN1" }).Result);
                // CompleteOperation on the seeded unit is expected to store Confirmed under key 10
                // in the unit's States.
                Assert.Equal(TestResult.Pass, client.SendToPrism(new PrismRequestedAction(Session()) { PrismAction = PrismAction.CompleteOperation }).Result);
                Assert.Equal("Confirmed", server.Store.Units[Store.Key("PN1", "SN1")].States[10]);

                // Status reports the number of stored units as a string, and only one was seeded.
                Assert.Equal("1", client.InquireServiceStatus()["Units"]);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TrsPrismClientWorksAnOperationThroughPrism()
        {
            using (var server = new StandInServer())
            {
                server.StartPrism(PrismPort);
                var unit = SeedUnit(server);
                var client = new TrsPrismClient($"net.tcp://localhost:{PrismPort}/TrsServer/");

                Assert.True(client.VerifySNPN("PN1", "SN1", "OP1", "pw").ResultBoolean);
                Assert.False(client.VerifySNPN("PN1", "SN9", "OP1", "pw").ResultBoolean);
                // The work list holds the two seeded operations.
                Assert.Equal(2, client.GetWorkList("PN1", "SN1", "OP1", "pw").Count);
                Assert.Equal("Voltage", client.GetOperationDetails("PN1", "SN1", "ORD1", "OP1", "pw").ICs.Single().ShortText);
                Assert.Equal("OP1", client.StartOperation("PN1", "SN1", "ORD1", 10, "OP1", "pw").PrimaryUsername);
                Assert.True(client.RecordInspectionCharacteristics(new List<Characteristic> { new Characteristic { Result = "PASS" } }, "PN1", "SN1", "ORD1", 10, "OP1", "pw").ResultBoolean);
                Assert.True(client.SaveAsBuilts(new List<AsBuildsItem> { new AsBuildsItem { SerialNumber = "C1" } }, "PN1", "SN1", "ORD1", 10, "OP1", "pw").ResultBoolean);
                Assert.True(client.ConfirmOperation("PN1", "SN1", "ORD1", 10, "OP1", "pw").ResultBoolean);
                // Operation 10 has been confirmed and operation 20 marked incomplete. The
                // startable list below is expected to contain only 20.
                Assert.True(client.IncompleteOperation("PN1", "SN1", "ORD1", 20, "OP1", "pw").ResultBoolean);

                var startable = client.GetStartableOperations("PN1", "SN1", "OP1", "pw");
                Assert.Equal("20", startable.Operations.Single().OperationNumber);
                // SeedUnit returned the very instance placed in the Store, so the server's writes
                // show up on it here.
                Assert.Equal("PASS", unit.Characteristics.Single().Result);
                Assert.Equal("C1", unit.AsBuilts.Single().SerialNumber);
            }
        }

        [Fact]
        public void FastClientReadsPolicyTslAndStationStatus()
        {
            using (var server = new StandInServer())
            {
                server.StartTrs(TrsPort);
                // Policies are keyed as database, a dot, and partition; the contract's RetestMode
                // string "STATIC" comes back as RetestMode.Static.
                server.Store.Policies["DB.P1"] = new Wire.FastRetestPolicy { DatabaseName = "DB", Partition = "P1", Retests = 2, RetestMode = "STATIC" };
                server.Store.TestPositions["TP1"] = new Wire.FastTestPositionData { StationId = "TP1", StationStatus = "UP" };
                // The TP1 audit is one hour old and the TP2 audit nine hours old. ValidateTSL,
                // called below with 8 and 0, is expected to accept TP1 and reject TP2.
                server.Store.TslAudits["TP1"] = DateTime.Now.AddHours(-1);
                server.Store.TslAudits["TP2"] = DateTime.Now.AddHours(-9);
                var address = $"net.tcp://localhost:{TrsPort}/TrsServer/";
                var client = new FastClient(address);

                Assert.Equal(RetestMode.Static, client.GetRetestPolicy("srv", "DB", "P1").RetestMode);
                Assert.Equal(2, client.GetRetestPolicyByPartition("P1").Retests);
                Assert.Null(client.GetRetestPolicyByDatabaseAndPartition("DB", "P0"));
                Assert.Equal("UP", client.GetTestPositionStatus("TP1"));
                // Only the hour is compared, so small timing differences between the two
                // DateTime.Now calls do not matter.
                Assert.Equal(DateTime.Now.AddHours(-1).Hour, client.GetTslStatus("F", "A", "TP1").Hour);

                var session = new TrsTestSession(Session(), "TrsGui");
                Assert.True(session.ValidateTSL(address, "F", "A", "TP1", 8, 0, out var message));
                Assert.StartsWith("Test Surveillance Log Date and Time:", message);
                Assert.False(session.ValidateTSL(address, "F", "A", "TP2", 8, 0, out message));
                Assert.Contains("Please Resubmit TSL", message);
                // TP9 has no audit entry, which gives the read-failure message.
                Assert.False(session.ValidateTSL(address, "F", "A", "TP9", 8, 0, out message));
                Assert.Equal("Unable to Read TSL Date.", message);
            }
        }

        [Fact]
        public void TestClientTalksToTheTrsGui()
        {
            using (var server = new StandInServer())
            {
                server.StartGui(GuiPort);
                var client = new TestClient("TrsGui");
                Assert.True(client.IsAlive());
                Assert.Equal("TRS GUI stand-in running", client.GetServiceStatus());

                var result = client.RequestActionAndWaitToActionResult(new EmailRequestedAction(Session()) { Subject = "Subj", ToAddress = "a@b" }, "S1");
                Assert.Equal(TestResult.Pass, result.Result);
                Assert.Contains("Subj", result.ResultMessage);
                // The second argument of the request is stored on the server as the key of its
                // test info entry.
                Assert.Equal("S1", server.Store.TestInfos.Single().Key);

                // Handshake callbacks are collected in a BlockingCollection and taken with a 5000
                // ms timeout, so the test waits for each one and checks that first arrives before
                // second.
                var calls = new System.Collections.Concurrent.BlockingCollection<string>();
                client.CallMethodAction = (method, parameter) => calls.Add(method + " " + parameter);
                client.Handshake("first");
                client.Handshake("second");
                Assert.True(calls.TryTake(out var call, 5000));
                Assert.Equal("Handshake first", call);
                Assert.True(calls.TryTake(out call, 5000));
                Assert.Equal("Handshake second", call);
            }
        }

        [Fact]
        public void TrsTestSessionWrappersReportTheGuiResult()
        {
            using (var server = new StandInServer())
            {
                server.StartGui(GuiPort);
                SeedUnit(server);
                var session = new TrsTestSession(Session(), "TrsGui");
                Assert.True(session.VerifySerialNumberPartNumberTS("SN1", "PN1", "OP1", "pw", out var message));
                // A successful verification is expected to return a message containing the word
                // verified.
                Assert.Contains("verified", message);
                Assert.False(session.VerifySerialNumberPartNumberTS("SN9", "PN1", "OP1", "pw", out message));
                // Starting with OnlyOpen through the GUI service is expected to store Started
                // under key 10 on the seeded unit.
                Assert.True(session.StartPrismOperationSyncTS("OP1", "pw", PrismBehavior.OnlyOpen, out message));
                Assert.Equal("Started", server.Store.Units[Store.Key("PN1", "SN1")].States[10]);
            }
        }

        [Fact]
        public void TestClientCallbacksReachTheCaller()
        {
            // No server is started; every call below is handled by delegates set on the client.
            var client = new TestClient("TrsGui");
            var events = 0;
            string called = null;
            client.CallbackEvent = (sender, e) => events++;
            client.CallMethodAction = (method, parameter) => called = method + " " + parameter;
            // With no delegate set the client reports false; once IsSequenceRunningAction is set,
            // the client returns the delegate's result.
            Assert.False(client.IsSequenceRunning());
            client.IsSequenceRunningAction = () => true;
            Assert.True(client.IsSequenceRunning());
            client.Notify();
            client.NotifyScan(new Dictionary<string, string> { { "SN", "1" } });
            client.CallMethod("Run", "x");
            // Notify and NotifyScan each raise CallbackEvent once, and CallMethod forwards its
            // method and parameter to CallMethodAction.
            Assert.Equal(2, events);
            Assert.Equal("Run x", called);
        }
    }
}

