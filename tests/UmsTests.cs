/*
 * Tests the UMS communication stack over local TCP: the raw TCP media, the Fusion serializer's
 * framing, the UMS channel's routing of commands, Abort and EPO, and the RPC host together with
 * typed, type-based and dynamic clients. A single MEF container built from four assemblies
 * supplies the factories, and every test uses its own port so that hosts and media don't collide.
 * Replies, events and handler calls arrive on other threads, so each test collects them in a
 * BlockingCollection and takes them with a five-second timeout; closing hosts, clients and media
 * in finally blocks frees the port even when an assertion fails.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;
using Torvitec.Common;
using Torvitec.Communication;
using Torvitec.Communication.Media;
using Torvitec.Communication.Rpc;
using Torvitec.Communication.Serialization;
using Torvitec.Communication.Ums;
using Torvitec.Communication.Ums.Media;
using Torvitec.Communication.Ums.Serialization;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Data-contract type used to check that composite values survive a round trip as parameters
    /// and as arguments and results.
    /// </summary>
    [DataContract]
    public class UmsPoint
    {
        [DataMember] public int X { get; set; }
        [DataMember] public int Y { get; set; }
    }

    /// <summary>
    /// Contract served by the RPC host; raw messages address its commands as "IUmsCalc.Name", and
    /// Echo2 is registered under the explicit name "Echo2", which is what GetKnownCommands lists
    /// and what the dynamic client calls.
    /// </summary>
    [UmsContract]
    public interface IUmsCalc
    {
        [UmsCommand] int Add(int a, int b);
        [UmsCommand] string Echo(string text);
        [UmsCommand] UmsPoint Move(UmsPoint p, int dx);
        [UmsCommand] void Double(int x, out int d);
        [UmsCommand] void Fail(string text);
        [UmsCommand] void Busy();
        [UmsCommand] int Slow(int ms);
        [UmsCommand] void Raise(int n);
        [UmsCommand] string WhoAmI();
        [UmsCommand("Echo2")] string Echo2(string s);
        [UmsEvent] event Action<int> Tick;
    }

    /// <summary>
    /// Test handler for IUmsCalc; Calls records the Abort and EmergencyStop callbacks so tests can
    /// check they reached this instance.
    /// </summary>
    public class UmsCalcHandler : UmsContractImplementation, IUmsCalc
    {
        public readonly BlockingCollection<string> Calls = new BlockingCollection<string>();
        public event Action<int> Tick;

        public int Add(int a, int b) { return a + b; }
        /// <summary>
        /// A null argument is concatenated as empty, so Echo(null) returns "echo:".
        /// </summary>
        public string Echo(string text) { return "echo:" + text; }
        public UmsPoint Move(UmsPoint p, int dx) { return new UmsPoint { X = p.X + dx, Y = p.Y }; }
        public void Double(int x, out int d) { d = 2 * x; }
        public void Fail(string text) { throw new InvalidOperationException(text); }
        public void Busy() { throw new UmsBusyException("busy"); }
        public string Echo2(string s) { return "e2:" + s; }
        /// <summary>
        /// Reports an ETOC of 30 before sleeping, so the client sees it among the OK replies that
        /// precede the result.
        /// </summary>
        public int Slow(int ms) { OnEtocUpdated(new EtocUpdatedEventArgs(30)); Thread.Sleep(ms); return ms; }
        /// <summary>
        /// Reads the caller's sender name and its "Station" property from the context of the
        /// current call.
        /// </summary>
        public string WhoAmI() { return Context.Current.SenderName + "/" + Context.Current.GetProperty("Station"); }

        /// <summary>
        /// Raises the contract event with n, a status named "Tick" with n + 1, and an EPO at level
        /// 3; a typed client receives the status as a second Tick, so Raise(7) yields ticks 7 and
        /// 8.
        /// </summary>
        public void Raise(int n)
        {
            Tick?.Invoke(n);
            OnNotifyStatus(new NotifyStatusEventArgs("Tick", n + 1));
            OnEpoDetected(new UmsEmergencyPowerOffEventArgs(3, "h"));
        }

        public override void Abort() { Calls.Add("Abort"); }
        public override void EmergencyStop(int level, bool state, string senderName) { Calls.Add("EPO " + level + " " + state + " " + senderName); }
        public override void Initialize() { }
        public override void Dispose() { }
        public override void Start() { }
        public override void Stop() { }
    }

    /// <summary>
    /// Raw handler that answers any message with a Complete reply whose Result is the sum of all
    /// parameter values, each cast to int regardless of its name.
    /// </summary>
    public class UmsSumHandler : IUmsRawHandler
    {
        public void Invoke(IUmsMessage message, ref IUmsMessage response)
        {
            response.Name = "Complete";
            response.AddParameter("Result", "", "", message.Parameters.Sum(p => (int)p.Value));
        }

        public bool IsBusy { get { return false; } }
        public void Abort() { }
        public void EmergencyStop(int level, bool state, string senderName) { }
        /// <summary>
        /// These events have empty accessors, so subscriptions are not kept and nothing is raised.
        /// </summary>
        public event EventHandler<ServicerBusyChangedEventArgs> BusyChanged { add { } remove { } }
        public event EventHandler<EtocUpdatedEventArgs> EtocUpdated { add { } remove { } }
        public event EventHandler<NotifyStatusEventArgs> NotifyStatus { add { } remove { } }
        public event EventHandler<UmsEmergencyPowerOffEventArgs> EpoDetected { add { } remove { } }
    }

    public class UmsTests
    {
        /// <summary>
        /// Built once in the static constructor and shared by every test in the class.
        /// </summary>
        static readonly CompositionContainer Container;
        /// <summary>
        /// Used both as the clients' send timeout and as the wait for each expected reply or event.
        /// </summary>
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

        static UmsTests()
        {
            // Many tests block pool threads on sockets, waits and sleeps; a higher minimum lets
            // the pool hand out threads at once instead of growing step by step.
            ThreadPool.SetMinThreads(32, 32);
            Container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(UmsFactory).Assembly),
                new AssemblyCatalog(typeof(UmsTcpFactory).Assembly),
                new AssemblyCatalog(typeof(FusionSerializerFactory).Assembly),
                new AssemblyCatalog(typeof(UmsRpcHostFactory).Assembly)));
        }

        static IUmsFactory Ums { get { return Container.GetExportedValue<IUmsFactory>(); } }
        static IUmsClientFactory Clients { get { return Container.GetExportedValue<IUmsClientFactory>(); } }

        static IUmsRpcHost OpenHost(int port, object handler)
        {
            var host = Container.GetExportedValue<IUmsRpcHostFactory>().GetHost("Host" + port, "127.0.0.1", port.ToString());
            if (handler != null)
                host.RegisterForContract(handler, typeof(IUmsCalc));
            host.Open();
            return host;
        }

        /// <summary>
        /// The client name "CalcClient" is the sender name that WhoAmI reports; the send timeout is
        /// set before Open.
        /// </summary>
        static IUmsClient<IUmsCalc> OpenClient(int port)
        {
            var client = Clients.GetClient<IUmsCalc>("CalcClient", "127.0.0.1", port.ToString());
            client.SendTimeout = Timeout;
            client.Open();
            return client;
        }

        /// <summary>
        /// Configuration stub that ignores the section and looks values up by key only.
        /// </summary>
        class Config : IConfiguration
        {
            public Dictionary<string, string> Values = new Dictionary<string, string>();

            public bool TryGetEnumValue<T>(string section, string key, out T value) where T : struct
            {
                string text;
                // The out value is set to its default before lookup, so it is the default whenever
                // the key is missing or the text does not parse.
                value = default(T);
                return Values.TryGetValue(key, out text) && Enum.TryParse(text, out value);
            }

            public string GetConfigurationValue(string section, string key, string defaultValue)
            {
                string text;
                return Values.TryGetValue(key, out text) ? text : defaultValue;
            }
        }

        [Fact]
        public void MediaFromConfigurationNeedsGender()
        {
            var config = new Config();
            config.Values["HostName"] = "127.0.0.1";
            config.Values["HostPort"] = "27300";
            // Host and port alone are not enough: without Gender the factory throws
            // ConfigurationException.
            Assert.Throws<ConfigurationException>(() => UmsTcpFactory.CreateTcpMedia(config, "Ums"));
            config.Values["Gender"] = "ActAsServer";
            using (var media = new UmsTcpFactory().Create(config, "Ums"))
            {
                // "ActAsServer" in the configuration produces a medium whose Gender reads as
                // Server.
                Assert.Equal(UmsGenderType.Server, media.Gender);
                Assert.Equal("27300", media.HostPort);
            }
        }

        [Fact]
        public void TcpServerBroadcastsAndClientCloses()
        {
            var server = UmsTcpFactory.CreateTcpMedia("127.0.0.1", "27301", UmsGenderType.ActAsServer);
            var client = UmsTcpFactory.CreateTcpMedia("127.0.0.1", "27301", UmsGenderType.ActAsClient);
            var atServer = new BlockingCollection<byte[]>();
            var atClient = new BlockingCollection<byte[]>();
            // Each handler copies the received data, so the bytes can be compared after the event
            // has returned.
            server.BytesReceived += (s, e) => atServer.Add(e.Data.ToArray());
            client.BytesReceived += (s, e) => atClient.Add(e.Data.ToArray());
            try
            {
                server.Connect();
                client.Connect();
                byte[] data;
                client.SendMessage(new byte[] { 1, 2, 3 });
                // A false TryTake means nothing arrived within five seconds.
                Assert.True(atServer.TryTake(out data, Timeout));
                Assert.Equal(new byte[] { 1, 2, 3 }, data);
                server.SendMessage(new byte[] { 4, 5 });
                Assert.True(atClient.TryTake(out data, Timeout));
                Assert.Equal(new byte[] { 4, 5 }, data);
                // The client closes and disposes first; the server is closed in finally either
                // way.
                client.Close();
                client.Dispose();
            }
            finally
            {
                server.Close();
            }
        }

        [Fact]
        public void TcpServerAcceptsAgainAfterCloseAndConnect()
        {
            var server = UmsTcpFactory.CreateTcpMedia("127.0.0.1", "27343", UmsGenderType.ActAsServer);
            var client = UmsTcpFactory.CreateTcpMedia("127.0.0.1", "27343", UmsGenderType.ActAsClient);
            var atServer = new BlockingCollection<byte[]>();
            server.BytesReceived += (s, e) => atServer.Add(e.Data.ToArray());
            try
            {
                server.Connect();
                // Closing and reconnecting the server before any client arrives checks that it
                // listens again.
                server.Close();
                server.Connect();
                client.Connect();
                client.SendMessage(new byte[] { 1 });
                byte[] data;
                Assert.True(atServer.TryTake(out data, Timeout));
            }
            finally
            {
                client.Dispose();
                server.Close();
            }
        }

        [Fact]
        public void TcpClientSendsAndReceivesAfterCloseAndConnect()
        {
            var server = UmsTcpFactory.CreateTcpMedia("127.0.0.1", "27341", UmsGenderType.ActAsServer);
            var client = UmsTcpFactory.CreateTcpMedia("127.0.0.1", "27341", UmsGenderType.ActAsClient);
            var atServer = new BlockingCollection<byte[]>();
            var atClient = new BlockingCollection<byte[]>();
            server.BytesReceived += (s, e) => atServer.Add(e.Data.ToArray());
            client.BytesReceived += (s, e) => atClient.Add(e.Data.ToArray());
            try
            {
                server.Connect();
                client.Connect();
                byte[] data;
                client.SendMessage(new byte[] { 1 });
                Assert.True(atServer.TryTake(out data, Timeout));
                // The same client medium reconnects after Close, and both directions must work
                // over the new connection.
                client.Close();
                client.Connect();
                client.SendMessage(new byte[] { 2 });
                Assert.True(atServer.TryTake(out data, Timeout));
                Assert.Equal(new byte[] { 2 }, data);
                server.SendMessage(new byte[] { 3 });
                Assert.True(atClient.TryTake(out data, Timeout));
                Assert.Equal(new byte[] { 3 }, data);
            }
            finally
            {
                client.Dispose();
                server.Close();
            }
        }

        [Fact]
        public void TcpClientStopsWritingWhenThePeerCloses()
        {
            var server = UmsTcpFactory.CreateTcpMedia("127.0.0.1", "27342", UmsGenderType.ActAsServer);
            var client = UmsTcpFactory.CreateTcpMedia("127.0.0.1", "27342", UmsGenderType.ActAsClient);
            var atServer = new BlockingCollection<byte[]>();
            var closed = new BlockingCollection<object>();
            server.BytesReceived += (s, e) => atServer.Add(e.Data.ToArray());
            // Records each Closed notification the client medium raises.
            client.Closed += (s, e) => closed.Add(s);
            try
            {
                server.Connect();
                client.Connect();
                byte[] data;
                client.SendMessage(new byte[] { 1 });
                Assert.True(atServer.TryTake(out data, Timeout));
                // Closing the server ends the client's connection from the far side.
                server.Close();
                // The read task and the write task each report Closed when they end.
                object sender;
                Assert.True(closed.TryTake(out sender, Timeout));
                Assert.True(closed.TryTake(out sender, Timeout));
            }
            finally
            {
                client.Dispose();
                server.Close();
            }
        }

        [Fact]
        public void FusionFrameRoundTripsInChunks()
        {
            // Each Create gives a separate serializer with its own receive buffer.
            var serializer = Container.GetExportedValue<IUmsSerializerFactory>().Create();
            var message = serializer.CreateMessage("Sender", UmsMessageType.Command, "1");
            message.Name = "Hello";
            message.AddParameter("Text", "", "", "hi");
            message.AddParameter("Count", "", "", 42);
            message.AddParameter("Point", "", "", new UmsPoint { X = 1, Y = 2 });
            // A null parameter value must round-trip as null.
            message.AddParameter("Nothing", "", "", null);
            var bytes = serializer.Serialize(message);

            // The frame starts with a fixed four-byte header, holds a four-byte big-endian length
            // at offsets 4 to 7 equal to the frame size minus 12, and ends with a fixed four-byte
            // footer; 12 covers the header, the length field and the footer.
            Assert.Equal(new byte[] { 0xA1, 0x10, 0xCA, 0x7E }, bytes.Take(4));
            Assert.Equal(bytes.Length - 12, (bytes[4] << 24) | (bytes[5] << 16) | (bytes[6] << 8) | bytes[7]);
            Assert.Equal(new byte[] { 0xF0, 0x07, 0xBA, 0x11 }, bytes.Skip(bytes.Length - 4));

            var done = new BlockingCollection<IUmsMessage>();
            serializer.UmsMessageCompleted += (s, e) => done.Add(e.Message);
            // The chunks are 6 bytes, 50 bytes and the rest; the first split falls inside the
            // length field, so the parser must hold a partial length until more bytes arrive.
            serializer.AddChunk(bytes.Take(6).ToArray());
            serializer.AddChunk(bytes.Skip(6).Take(50).ToArray());
            serializer.AddChunk(bytes.Skip(56).ToArray());

            IUmsMessage parsed, more;
            Assert.True(done.TryTake(out parsed, Timeout));
            // Exactly one message is produced from the three chunks.
            Assert.False(done.TryTake(out more, 200));
            Assert.Equal("Hello", parsed.Name);
            Assert.Equal("Sender", parsed.SenderName);
            Assert.Equal("hi", parsed.ParameterValue("Text"));
            Assert.Equal(42, parsed.ParameterValue("Count"));
            Assert.Equal(2, ((UmsPoint)parsed.ParameterValue("Point")).Y);
            Assert.Null(parsed.ParameterValue("Nothing"));
        }

        [Fact]
        public void FusionFrameWithHeaderAndFooterStartInItsLengthRoundTrips()
        {
            var serializer = Container.GetExportedValue<IUmsSerializerFactory>().Create();
            var message = serializer.CreateMessage("Sender", UmsMessageType.Command, "1");
            var text = message.AddParameter("Text", "", "", "");
            // Sizes the text so that the frame's length field becomes 0xA1F0: the frame must be
            // 0xA1F0 + 12 bytes long, and each 'x' adds one byte to the length measured with an
            // empty text.
            text.Value = new string('x', 0xA1F0 + 12 - serializer.Serialize(message).Length);
            var bytes = serializer.Serialize(message);
            // The length bytes read 0, 0, 0xA1, 0xF0, which equal the header's first byte and the
            // footer's first byte, and the parser must still take them as a length.
            Assert.Equal(new byte[] { 0, 0, 0xA1, 0xF0 }, bytes.Skip(4).Take(4));

            var done = new BlockingCollection<IUmsMessage>();
            serializer.UmsMessageCompleted += (s, e) => done.Add(e.Message);
            serializer.AddChunk(bytes);
            IUmsMessage parsed;
            Assert.True(done.TryTake(out parsed, Timeout));
            Assert.Equal(text.Value, parsed.ParameterValue("Text"));
        }

        [Fact]
        public void FusionCharAndDoubleParseAsWritten()
        {
            var serializer = Container.GetExportedValue<IUmsSerializerFactory>().Create();
            var message = serializer.CreateMessage("Sender", UmsMessageType.Command, "1");
            message.AddParameter("Letter", "", "", 'A');
            message.AddParameter("Ratio", "", "", 1.5);
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes 1.5 as "1,5"; switching culture only around the round trip checks that
            // the serializer's text does not depend on the current culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var parsed = serializer.Deserialize(serializer.Serialize(message));
                Assert.Equal('A', parsed.ParameterValue("Letter"));
                Assert.Equal(1.5, parsed.ParameterValue("Ratio"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void FusionFrameCarriesTheRpcExceptions()
        {
            var serializer = Container.GetExportedValue<IUmsSerializerFactory>().Create();
            var message = serializer.CreateMessage("Sender", UmsMessageType.Response, "1");
            // Exceptions travel as parameter values, keeping the busy message and the unknown
            // command's name and message.
            message.AddParameter("Busy", "", "", new UmsBusyException("busy"));
            message.AddParameter("Unknown", "", "", new UnknownCommandException("Reset"));
            var parsed = serializer.Deserialize(serializer.Serialize(message));
            Assert.Equal("busy", ((UmsBusyException)parsed.ParameterValue("Busy")).Message);
            Assert.Equal("Reset", ((UnknownCommandException)parsed.ParameterValue("Unknown")).Command);
            Assert.Equal("Unknown command 'Reset'", ((UnknownCommandException)parsed.ParameterValue("Unknown")).Message);
        }

        [Fact]
        public void UmsChannelRoutesMessagesAbortAndEpo()
        {
            // Arguments are the instance name, address, port, instance type, media name and
            // serializer name; the client's instance name becomes the sender name seen at the
            // server.
            var server = Ums.GetInstance("Server", "127.0.0.1", "27302", UmsInstanceType.Server, "Tcp", "Fusion");
            var client = Ums.GetInstance("Client", "127.0.0.1", "27302", UmsInstanceType.Client, "Tcp", "Fusion");
            var seen = new BlockingCollection<string>();
            server.MessageReceived += (s, e) => seen.Add(e.Message.Name + " from " + e.Message.SenderName);
            server.Abort += (s, e) => seen.Add("abort");
            server.EmergencyPowerOff += (s, e) => seen.Add("epo " + e.Level + " " + e.Name);
            try
            {
                server.Open();
                client.Open();
                string text;
                client.SendMessage(client.CreateMessage("Hello", UmsMessageType.Command));
                Assert.True(seen.TryTake(out text, Timeout));
                Assert.Equal("Hello from Client", text);
                // A command named "Abort" raises the server's Abort event, and the next entry
                // taken must be that callback.
                client.SendMessage(client.CreateMessage("Abort", UmsMessageType.Command));
                Assert.True(seen.TryTake(out text, Timeout));
                Assert.Equal("abort", text);
                var epo = client.CreateMessage("EmergencyPowerOff", UmsMessageType.Command);
                // The Level parameter becomes e.Level, and e.Name carries the sending instance's
                // name.
                epo.AddParameter("Level", "int", "", 4);
                client.SendMessage(epo);
                Assert.True(seen.TryTake(out text, Timeout));
                Assert.Equal("epo 4 Client", text);
            }
            finally
            {
                client.Close();
                server.Close();
            }
        }

        [Fact]
        public void HostRepliesOkEtocCompleteErrorBusyAndKnownCommands()
        {
            var host = OpenHost(27303, new UmsCalcHandler());
            // A raw channel instead of a typed client, so the test sees every reply the host
            // sends, including the interim OK messages.
            var client = Ums.GetInstance("Raw", "127.0.0.1", "27303", UmsInstanceType.Client, "Tcp", "Fusion");
            var replies = new BlockingCollection<IUmsMessage>();
            client.MessageReceived += (s, e) => replies.Add(e.Message);
            var etocs = new List<int>();
            // Takes replies until one is not "OK" and returns it, adding the ETOC of each OK reply
            // to etocs; the list is cleared at the start of every call, so it holds only the
            // current command's values.
            Func<string, IUmsMessage> final = name =>
            {
                IUmsMessage next;
                for (etocs.Clear(); ; etocs.Add(next.ETOC))
                {
                    Assert.True(replies.TryTake(out next, Timeout), name);
                    if (next.Name != "OK")
                        return next;
                }
            };
            try
            {
                client.Open();
                var slow = client.CreateMessage("IUmsCalc.Slow", UmsMessageType.Command);
                // Parameters are matched by the handler method's parameter names, here "ms".
                slow.AddParameter("ms", "", "", 1200);
                client.SendMessage(slow);
                var reply = final("Slow");
                Assert.Equal("Complete", reply.Name);
                Assert.Equal(1200, reply.ParameterValue("Result"));
                // The host's first OK carries an ETOC of 10, and the handler's own 30 follows
                // among the later ones.
                Assert.Equal(10, etocs[0]);
                Assert.Contains(30, etocs);

                var fail = client.CreateMessage("IUmsCalc.Fail", UmsMessageType.Command);
                fail.AddParameter("text", "", "", "boom");
                client.SendMessage(fail);
                reply = final("Fail");
                Assert.Equal("Error", reply.Name);
                // An exception in the handler gives an Error reply whose Error parameter holds the
                // exception's message.
                Assert.Equal("boom", reply.ParameterValue("Error"));

                client.SendMessage(client.CreateMessage("IUmsCalc.Busy", UmsMessageType.Command));
                // UmsBusyException from the handler gives a Busy reply instead of Error.
                Assert.Equal("Busy", final("Busy").Name);

                client.SendMessage(client.CreateMessage("IUmsCalc.Nope", UmsMessageType.Command));
                // An unknown command is answered with Error.
                Assert.Equal("Error", final("Nope").Name);

                client.SendMessage(client.CreateMessage("GetKnownCommands", UmsMessageType.Command));
                reply = final("GetKnownCommands");
                // The host answers GetKnownCommands itself, and the list includes the explicitly
                // named Echo2.
                Assert.Contains("Echo2", (IEnumerable<string>)reply.ParameterValue("Commands"));
            }
            finally
            {
                client.Close();
                host.Close();
            }
        }

        [Fact]
        public void TypedClientGetsResultsOutValuesAndFaults()
        {
            var host = OpenHost(27304, new UmsCalcHandler());
            try
            {
                using (var client = OpenClient(27304))
                {
                    var calc = client.Contract;
                    Assert.Equal(5, calc.Add(2, 3));
                    Assert.Equal("echo:", calc.Echo(null));
                    Assert.Equal(6, calc.Move(new UmsPoint { X = 1, Y = 2 }, 5).X);
                    int d;
                    calc.Double(21, out d);
                    Assert.Equal(42, d);
                    // A handler exception reaches the typed client as a FaultException with the
                    // same message.
                    Assert.Equal("boom", Assert.Throws<FaultException>(() => calc.Fail("boom")).Message);
                    // A Busy reply reaches the typed client as InvalidOperationException.
                    Assert.Throws<InvalidOperationException>(() => calc.Busy());
                    // The property set on the client travels with later calls, where the handler
                    // reads it from the call context.
                    client.AddProperty("Station", "S1");
                    Assert.Equal("CalcClient/S1", calc.WhoAmI());
                }
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void ContextCurrentWorksAfterADisposedContext()
        {
            // After disposing, Context.Current must still hand out a usable context.
            Context.Current.Dispose();
            Context.Current.SetProperty("Station", "S2");
            Assert.Equal("S2", Context.Current.GetProperty("Station"));
        }

        [Fact]
        public void TypedClientReceivesEventsStatusEpoAndSendsAbortEpo()
        {
            var handler = new UmsCalcHandler();
            var host = OpenHost(27305, handler);
            try
            {
                using (var client = OpenClient(27305))
                {
                    var seen = new BlockingCollection<string>();
                    client.Contract.Tick += n => seen.Add("tick " + n);
                    client.EmergencyPowerOffReceived += (s, e) => seen.Add("epo " + e.Level);
                    client.Contract.Raise(7);
                    var got = new List<string>();
                    string text;
                    // Collects up to three entries and stops early on a timeout; they are sorted
                    // before comparing, because their arrival order is not fixed.
                    while (got.Count < 3 && seen.TryTake(out text, Timeout))
                        got.Add(text);
                    Assert.Equal(new[] { "epo 3", "tick 7", "tick 8" }, got.OrderBy(t => t));

                    // The client's EPO arrives at the handler as EmergencyStop with state true and
                    // the given sender name.
                    client.EmergencyPowerOff(2, "op");
                    client.Abort();
                    Assert.True(handler.Calls.TryTake(out text, Timeout));
                    Assert.Equal("EPO 2 True op", text);
                    Assert.True(handler.Calls.TryTake(out text, Timeout));
                    Assert.Equal("Abort", text);
                }
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void EventsReachOnlyTheClientsOfTheRaisingHost()
        {
            var first = new UmsCalcHandler();
            var second = new UmsCalcHandler();
            var host1 = OpenHost(27306, first);
            var host2 = OpenHost(27307, second);
            try
            {
                using (var client = OpenClient(27307))
                {
                    var ticks = new BlockingCollection<int>();
                    client.Contract.Tick += n => ticks.Add(n);
                    // The call ensures the connection to host2 is working before either handler
                    // raises its events.
                    Assert.Equal(3, client.Contract.Add(1, 2));
                    first.Raise(1);
                    // Gives any stray events from the first host time to arrive, so they would be
                    // taken before or among the second host's ticks.
                    Thread.Sleep(300);
                    second.Raise(20);
                    int n1, n2;
                    Assert.True(ticks.TryTake(out n1, Timeout));
                    Assert.True(ticks.TryTake(out n2, Timeout));
                    // Only the second host's tick (20) and its status tick (21) may arrive.
                    Assert.Equal(new[] { 20, 21 }, new[] { n1, n2 }.OrderBy(n => n));
                }
            }
            finally
            {
                host1.Close();
                host2.Close();
            }
        }

        [Fact]
        public void TypeBasedClientCallsSendsRawMessagesAndAbortEpo()
        {
            var handler = new UmsCalcHandler();
            var host = OpenHost(27308, handler);
            // Client built from the contract's Type; the same object can be cast to IUmsCalc or
            // used to send raw messages.
            var client = Clients.GetClient(typeof(IUmsCalc), "Typed", "127.0.0.1", "27308");
            try
            {
                client.SendTimeout = Timeout;
                client.Open();
                Assert.Equal(9, ((IUmsCalc)client).Add(4, 5));
                // The raw call names the contract and the command and returns the reply message
                // itself.
                var reply = client.SendMessage("IUmsCalc", "Add", client.CreateParameter("a", "", "", 1), client.CreateParameter("b", "", "", 2));
                Assert.Equal("Complete", reply.Name);
                Assert.Equal(3, reply.ParameterValue("Result"));
                reply = client.SendMessage("IUmsCalc", "Double", client.CreateParameter("x", "", "", 4));
                Assert.Equal("Complete", reply.Name);
                // An out parameter comes back in the reply as a parameter with its own name, here
                // "d" = 2 × 4 = 8.
                Assert.Equal(8, reply.ParameterValue("d"));

                client.EmergencyPowerOff(1, "typed");
                client.Abort();
                string text;
                Assert.True(handler.Calls.TryTake(out text, Timeout));
                Assert.Equal("EPO 1 True typed", text);
                Assert.True(handler.Calls.TryTake(out text, Timeout));
                Assert.Equal("Abort", text);
            }
            finally
            {
                client.Close();
                host.Close();
            }
        }

        [Fact]
        public void DynamicClientCallsByNameAndFaults()
        {
            var host = OpenHost(27309, new UmsCalcHandler());
            // A dynamic client turns each member call into a command of that name, with named
            // arguments becoming parameters of those names.
            dynamic client = Clients.GetClient("Dynamic", "127.0.0.1", "27309");
            try
            {
                client.SendTimeout = Timeout;
                client.Open();
                Assert.Equal("e2:dyn", (string)client.Echo2(s: "dyn"));
                // An unknown command becomes a FaultException whose message names the full
                // "IUmsCalc.Nope".
                FaultException fault = Assert.Throws<FaultException>(() => client.SendMessage("IUmsCalc", "Nope"));
                Assert.Contains("IUmsCalc.Nope", fault.Message);
            }
            finally
            {
                client.Close();
                host.Close();
            }
        }

        [Fact]
        public void DynamicClientSendsPositionalArguments()
        {
            // No contract is registered; the raw "Sum" handler is added after the host is open.
            var host = OpenHost(27332, null);
            host.RegisterForRawMessage("Sum", new UmsSumHandler());
            dynamic client = Clients.GetClient("Dynamic", "127.0.0.1", "27332");
            try
            {
                client.SendTimeout = Timeout;
                client.Open();
                // Positional 2 and named b: 3 both arrive as parameters, and the handler adds
                // every value it gets, giving 5.
                Assert.Equal(5, (int)client.Sum(2, b: 3));
            }
            finally
            {
                client.Close();
                host.Close();
            }
        }

        [Fact]
        public void RegisterForContractsServesTheAssemblysHandlers()
        {
            var host = OpenHost(27310, null);
            // Registers handlers found in the test assembly, which includes UmsCalcHandler.
            host.RegisterForContracts(typeof(UmsCalcHandler).Assembly);
            try
            {
                // The client is never opened here; its first call has to get through by itself.
                using (var client = Clients.GetClient<IUmsCalc>("Unopened", "127.0.0.1", "27310"))
                {
                    client.SendTimeout = Timeout;
                    Assert.Equal(42, client.Contract.Add(40, 2));
                    host.UnregisterForContracts(typeof(UmsCalcHandler).Assembly);
                    // After the assembly's handlers are unregistered, the same call fails with
                    // FaultException.
                    Assert.Throws<FaultException>(() => client.Contract.Add(1, 1));
                }
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void UnregisteredHandlerGetsNoAbort()
        {
            var first = new UmsCalcHandler();
            var second = new UmsCalcHandler { Name = "Second" };
            var host = OpenHost(27331, first);
            try
            {
                // After this swap only the second handler is registered for the contract.
                host.UnregisterForContract(first, typeof(IUmsCalc));
                host.RegisterForContract(second, typeof(IUmsCalc));
                using (var client = OpenClient(27331))
                {
                    client.Abort();
                    string text;
                    Assert.True(second.Calls.TryTake(out text, Timeout));
                    // Checked without waiting, after the second handler has already received its
                    // Abort.
                    Assert.False(first.Calls.TryTake(out text));
                }
            }
            finally
            {
                host.Close();
            }
        }
    }
}
