/*
 * Calls the TRS server once through each of three clients and prints each reply. All three share
 * one address. The Prism client falls back to its default constructor when no prefix is given. One
 * TestSession feeds both the barcode request and TrsTestSession. The exit code reflects only the
 * barcode result.
 */
using System;
using TALSADEX.Core.Models;
using TALSADEX.Core.Models.Actions;
using TALSADEX.TRS.Client;

namespace Libraries
{
    public static partial class Program
    {
        /// <summary>
        /// Calls the TRS server through TrsServiceClient, TrsPrismClient and FastClient, at the given
        /// address prefix or at the stand-in server's ports (9021, Prism 9020). Unit PN1/SN1001 and
        /// test position TP1 are in the stand-in's TrsServer.data; SN9999 is in no unit.
        /// </summary>
        static int Trs(string[] args)
        {
            string address = args.Length > 1 ? args[1] : "net.tcp://localhost:9021/TrsServer/";
            var trs = new TrsServiceClient(address);
            // The address is passed to TrsPrismClient only when a prefix was given on the command
            // line, so the default uses the client's own endpoint.
            var prism = args.Length > 1 ? new TrsPrismClient(address) : new TrsPrismClient();
            var fast = new FastClient(address);
            var session = new TestSession(0, "OP1", "PN1", "SN1001", "ORD5001", 10, "TP1", "EQ1") { TestResult = TestResult.Pass, ProcessingMode = ProcessingMode.Manual };

            var barcode = trs.GenerateBarcode(new BarcodeRequestedAction(session) { Text = "SN1001" });
            // DataStream?.Length prints nothing when no data stream comes back.
            Console.WriteLine("barcode: {0}, {1}, {2} bytes", barcode.Result, barcode.ResultMessage, barcode.DataStream?.Length);

            foreach (var serialNumber in new[] { "SN1001", "SN9999" })
            {
                // The second serial number is in no unit, so this loop shows both the verified
                // path and the ErrorMessage path with its work list.
                var verified = prism.VerifySNPN("PN1", serialNumber, "OP1", "pw");
                var workList = prism.GetWorkList("PN1", serialNumber, "OP1", "pw");
                Console.WriteLine("PN1/{0}: {1}, {2} operations in the work list",
                    serialNumber, verified.ResultBoolean ? "verified" : verified.ErrorMessage, workList.Count);
                foreach (var operation in workList)
                {
                    Console.WriteLine("  work list: operation {0} '{1}' of order {2}, startable '{3}'",
                        operation.OperationNumber, operation.OperationDescription, operation.OrderNumber, operation.Startable);
                }
            }

            var policy = fast.GetRetestPolicy("srv", "DB", "P1");
            Console.WriteLine("retest policy DB.P1: {0}", policy == null ? "none" : $"{policy.RetestMode}, {policy.Retests} retests");
            Console.WriteLine("TSL of TP1: {0}", fast.GetTslStatus("F1", "A1", "TP1"));
            bool valid = new TrsTestSession(session).ValidateTSL(address, "F1", "A1", "TP1", 8, 0, out var message);
            Console.WriteLine("ValidateTSL TP1 (8 h): {0}, {1}", valid, message);
            Console.WriteLine("status of TP1: {0}", fast.GetTestPositionStatus("TP1"));
            // Returns 0 only when the barcode request passed. The other replies are printed and
            // never checked.
            return barcode.Result == TestResult.Pass ? 0 : 1;
        }
    }
}
