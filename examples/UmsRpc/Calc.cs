/*
 * Declares an RPC contract and the handler that serves it. Point is a data contract that travels
 * through Move and comes back as a new object. ICalc marks its commands and events with UmsCommand
 * and UmsEvent, and gives Echo2 an explicit command name. CalcHandler returns plain results,
 * throws from Fail and Busy, reports an ETOC before blocking in Slow, raises an event and two
 * notifications in Raise, and reads the caller's context in WhoAmI.
 */
using System;
using System.Runtime.Serialization;
using System.Threading;
using Torvitec.Communication;
using Torvitec.Communication.Rpc;

namespace UmsRpc
{
    [DataContract]
    public class Point
    {
        [DataMember] public int X { get; set; }
        [DataMember] public int Y { get; set; }
    }

    /// <summary>
    /// The contract the client calls and the host serves.
    /// </summary>
    [UmsContract]
    public interface ICalc
    {
        [UmsCommand] int Add(int a, int b);
        [UmsCommand] string Echo(string text);
        [UmsCommand] Point Move(Point p, int dx);
        [UmsCommand] void Double(int x, out int d);
        [UmsCommand] void Fail(string text);
        [UmsCommand] void Busy();
        [UmsCommand] int Slow(int ms);
        [UmsCommand] void Raise(int n);
        [UmsCommand] string WhoAmI();
        [UmsCommand("Echo2")] string Echo2(string s);
        [UmsEvent] event Action<int> Tick;
        [UmsEvent] event Action<string> Progress;
    }

    /// <summary>
    /// Serves ICalc; UmsContractImplementation makes it a MEF export for RegisterForContracts.
    /// </summary>
    public class CalcHandler : UmsContractImplementation, ICalc
    {
        public event Action<int> Tick;
        public event Action<string> Progress;

        public int Add(int a, int b) { return a + b; }
        public string Echo(string text) { return "echo:" + text; }
        public Point Move(Point p, int dx) { return new Point { X = p.X + dx, Y = p.Y }; }
        public void Double(int x, out int d) { d = 2 * x; }
        public void Fail(string text) { throw new InvalidOperationException(text); }
        public void Busy() { throw new UmsBusyException("busy"); }
        public string Echo2(string s) { return "e2:" + s; }

        /// <summary>
        /// The ETOC update of 30 is sent before the blocking sleep, so the caller gets it while it
        /// is still waiting. Slow(2500) returns 2500 after about 2.5 s.
        /// </summary>
        public int Slow(int ms)
        {
            OnEtocUpdated(new EtocUpdatedEventArgs(30));
            Thread.Sleep(ms);
            return ms;
        }

        /// <summary>
        /// Raises three notifications in order: Tick with n, a status named "Progress" with the
        /// text "half", and an emergency power off at level 3. If Tick has no subscriber, nothing
        /// is raised for it.
        /// </summary>
        public void Raise(int n)
        {
            Tick?.Invoke(n);
            OnNotifyStatus(new NotifyStatusEventArgs("Progress", "half"));
            OnEpoDetected(new UmsEmergencyPowerOffEventArgs(3, "handler"));
        }

        public string WhoAmI()
        {
            // Joins the sender's name, its id and its "Station" property with '/' between them.
            var c = Context.Current;
            return c.SenderName + "/" + c.SenderId + "/" + c.GetProperty("Station");
        }

        /// <summary>
        /// Abort and EmergencyStop only print what they receive, and the lifecycle overrides below
        /// do nothing.
        /// </summary>
        public override void Abort() { Console.WriteLine("handler: Abort()"); }
        public override void EmergencyStop(int level, bool state, string senderName)
        {
            Console.WriteLine("handler: EmergencyStop({0}, {1}, {2})", level, state, senderName);
        }
        public override void Initialize() { }
        public override void Dispose() { }
        public override void Start() { }
        public override void Stop() { }
    }
}
