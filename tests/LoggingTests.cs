/*
 * Exercises the logging stack end to end: a log4net appender that forwards to an NLog dashboard
 * target, the NLog wrapper manager and its config parser, the daily user log, LoggingConfig edits
 * that log4net reloads, a log4net appender for LogLib, the trace and null logger factories, and
 * the static Log wrappers. The tests share process-wide state (log4net and NLog configuration,
 * FusionLogManager.Current, Trace.Listeners, environment variables) and the two config files at
 * fixed Windows paths. Each test that changes such state puts it back in a finally block or
 * rewrites the file, so the next test starts from the copies in the output directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using log4net;
using log4net.Config;
using log4net.Repository.Hierarchy;
using NLog.Config;
using NLog.Targets;
using Torvitec.Common.Logger;
using Torvitec.Fusion.Logging;
using Torvitec.Logging;
using Xunit;

namespace Tests
{
    /// <summary>
    /// log4net and NLog keep their configuration process-wide, so every logging test sits in this
    /// one class, whose tests xunit runs one after another.
    /// </summary>
    public class LoggingTests
    {
        /// <summary>
        /// log4net configuration that LoggingConfig edits and that the constructor seeds from the
        /// copy in the output directory.
        /// </summary>
        const string LoggingConfigFile = @"C:\ProgramData\Torvitec\Common\Logging.config";
        /// <summary>
        /// NLog configuration the dashboard tests rewrite, always from the NLog.config copy in the
        /// output directory.
        /// </summary>
        const string NLogConfigFile = @"C:\ProgramData\Torvitec\Common\NLog.config";
        /// <summary>
        /// Output directory, which holds the reference Logging.config and NLog.config and where the
        /// file-based loggers write.
        /// </summary>
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// The variable has to be set before log4net starts its file watcher, which is why it sits
        /// in the static constructor that runs before any test.
        /// </summary>
        static LoggingTests()
        {
            // Mono's default file watcher misses a file whose name holds backslashes; its managed
            // watcher sees it, so log4net reloads the Windows-named Logging.config.
            Environment.SetEnvironmentVariable("MONO_MANAGED_WATCHER", "1");
        }

        /// <summary>
        /// xunit builds a new instance for each test, so every test finds Logging.config in place;
        /// an existing file is left as it is, including any edits an earlier test made.
        /// </summary>
        public LoggingTests()
        {
            // Mono takes the Windows path as one file name in the working directory.
            if (!File.Exists(LoggingConfigFile))
                File.Copy(Path.Combine(Bin, "Logging.config"), LoggingConfigFile);
        }

        /// <summary>
        /// Gathers everything written through System.Diagnostics.Trace so a test can search the
        /// text afterwards; the lock guards the builder because trace output may arrive on other
        /// threads.
        /// </summary>
        class LinesListener : TraceListener
        {
            public readonly StringBuilder Text = new StringBuilder();
            public override void Write(string message) { lock (Text) Text.Append(message); }
            public override void WriteLine(string message) { lock (Text) Text.AppendLine(message); }
        }

        /// <summary>
        /// Polls every 50 ms and gives up after 5 seconds without throwing, so a timeout only shows
        /// up as a failure in the assertion that follows.
        /// </summary>
        static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 5000)
                Thread.Sleep(50);
        }

        /// <summary>
        /// Configures one appender of the given type and a logger of the same name at level ALL;
        /// additivity='false' keeps the events away from the root appenders. For example,
        /// ("Tests.LogLib", "...LogLibAppender, ...", "%level %message") yields a logger whose
        /// events go only to that LogLib appender.
        /// </summary>
        static ILog ConfigureAppender(string loggerName, string appenderType, string pattern)
        {
            var config = new XmlDocument();
            config.LoadXml("<log4net><appender name='" + loggerName + "' type='" + appenderType + "'>" +
                "<layout type='log4net.Layout.PatternLayout'><conversionPattern value='" + pattern + "'/></layout></appender>" +
                "<logger name='" + loggerName + "' additivity='false'><level value='ALL'/><appender-ref ref='" + loggerName + "'/></logger></log4net>");
            XmlConfigurator.Configure(config.DocumentElement);
            return LogManager.GetLogger(loggerName);
        }

        [Fact]
        public void DashboardAppenderForwardsEachEventOnceAtItsLevelOnlyToTheDashboardTarget()
        {
            string dashboard = Path.Combine(Environment.CurrentDirectory, "dashboard.log");
            string other = Path.Combine(Environment.CurrentDirectory, "other.log");
            File.Delete(dashboard);
            File.Delete(other);
            // Renames the dashboard target and its file, so the appender starts out with no target
            // of the name it forwards to; the final assertions require that it writes nothing to
            // the renamed one either.
            File.WriteAllText(NLogConfigFile, File.ReadAllText(Path.Combine(Bin, "NLog.config")).Replace("LogDashboard", "Other").Replace("dashboard.log", "other.log"));
            ILog log = ConfigureAppender("Tests.Dashboard", "Log4NetAppenders.LogDashboardAppender, Log4NetAppenders", "%message");
            // The appender renders queued events on its start-up thread with the layout it also uses
            // for live events, so the test logs once that start-up is over.
            var ready = typeof(Log4NetAppenders.LogDashboardAppender).GetField("_loggerReady", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            WaitFor(() => (bool)ready.GetValue(null));

            // Logged while the dashboard target is absent; the expected file below has no
            // "dropped" line.
            log.Info("dropped");
            // The unchanged config is written back, and the next events must reach dashboard.log
            // through it.
            File.Copy(Path.Combine(Bin, "NLog.config"), NLogConfigFile, true);
            log.Info("one");
            log.Warn("two");
            log.Debug("three");
            // Waiting for the last event, not just for the file, means all three have been written
            // before the file is read.
            WaitFor(() => File.Exists(dashboard) && File.ReadAllText(dashboard).Contains("three"));

            // The target's layout renders level|logger|message; each event appears exactly once
            // and Debug is kept, because the appender does not filter by level.
            Assert.Equal(new[] { "Info|Tests.Dashboard|one", "Warn|Tests.Dashboard|two", "Debug|Tests.Dashboard|three" }, File.ReadAllLines(dashboard));
            Assert.False(File.Exists(other));
        }

        /// <summary>
        /// Layout that stalls for one second while it renders, raising Rendering before the pause
        /// and Rendered after it, so the test can act while an appender's start-up flush is still
        /// running.
        /// </summary>
        class SlowLayout : log4net.Layout.LayoutSkeleton
        {
            public readonly ManualResetEventSlim Rendering = new ManualResetEventSlim();
            public readonly ManualResetEventSlim Rendered = new ManualResetEventSlim();
            public override void ActivateOptions() { }
            public override void Format(TextWriter writer, log4net.Core.LoggingEvent loggingEvent)
            {
                Rendering.Set();
                Thread.Sleep(1000);
                writer.Write(loggingEvent.RenderedMessage);
                Rendered.Set();
            }
        }

        [Fact]
        public void DashboardAppenderForwardsEachEventOnceWhenAnotherAppenderStartsDuringItsFlush()
        {
            string dashboard = Path.Combine(Environment.CurrentDirectory, "dashboard.log");
            File.Delete(dashboard);
            File.Copy(Path.Combine(Bin, "NLog.config"), NLogConfigFile, true);
            ILog log = ConfigureAppender("Tests.DashboardQueue", "Log4NetAppenders.LogDashboardAppender, Log4NetAppenders", "%message");
            var ready = typeof(Log4NetAppenders.LogDashboardAppender).GetField("_loggerReady", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            // Waits until the appender set up through ConfigureAppender has finished starting, so
            // the flag is set to false only after that start-up.
            WaitFor(() => (bool)ready.GetValue(null));

            // Each new appender makes all of them queue until its start-up flushes the queue.
            ready.SetValue(null, false);
            // With the ready flag cleared, this event is queued instead of being forwarded.
            log.Info("queued");
            var slow = new SlowLayout();
            // The new appender's start-up flushes the queue and renders "queued" through the slow
            // layout.
            new Log4NetAppenders.LogDashboardAppender { Layout = slow };
            // Blocks until the flush is inside the slow render, so the next appender starts in the
            // middle of it.
            slow.Rendering.Wait(5000);
            new Log4NetAppenders.LogDashboardAppender { Layout = new log4net.Layout.PatternLayout("%message") };
            // Logged while the flush may still be running; it must be forwarded once and must not
            // duplicate "queued".
            log.Info("live");
            slow.Rendered.Wait(5000);
            WaitFor(() => File.Exists(dashboard) && File.ReadAllText(dashboard).Contains("live"));
            // Extra time for a duplicate that might be written late, so the exact-lines assertion
            // can catch it.
            Thread.Sleep(200);

            Assert.Equal(new[] { "Info|Tests.DashboardQueue|queued", "Info|Tests.DashboardQueue|live" }, File.ReadAllLines(dashboard));
        }

        [Fact]
        public void NLogWrapperManagerAddsTargetsAndRulesThatReachItsLoggersAtOnce()
        {
            // An empty configuration with no rules, so nothing is enabled until the manager adds
            // rules.
            NLog.LogManager.Configuration = new LoggingConfiguration();
            var manager = new NLogWrapperManager();
            FusionLogManager.Current = manager;
            try
            {
                Torvitec.Logging.ILogger logger = FusionLogManager.Current.GetLogger("Tests.Fusion");
                Assert.False(logger.IsInfoEnabled);

                // AddTarget takes a single target element; AddTargets takes a <targets> wrapper
                // holding any number of them.
                Assert.True(manager.AddTarget("lines", XElement.Parse("<target name='lines' type='Memory' layout='${level}|${logger}|${message}'/>")));
                Assert.True(manager.AddTargets(XElement.Parse("<targets><target name='errors' type='Memory' layout='${message}|${exception:format=message}'/></targets>")));
                // A single level acts as a minimum: the "lines" target gets Info and Error from
                // loggers under Tests., but not Debug.
                Assert.True(manager.AddRule("Tests.*", LogEntryType.Info, "lines"));
                // An array of levels selects just those levels, so "errors" gets only the Error
                // event, from any logger.
                Assert.True(manager.AddRule("*", new[] { LogEntryType.Error }, "errors"));

                // The format arguments are applied, giving "hello 42".
                logger.Info("hello {0}", 42);
                logger.Debug("below the rule");
                logger.ErrorException(new InvalidOperationException("broken"), "failed");

                var lines = (MemoryTarget)NLog.LogManager.Configuration.FindTargetByName("lines");
                var errors = (MemoryTarget)NLog.LogManager.Configuration.FindTargetByName("errors");
                Assert.Equal(new[] { "Info|Tests.Fusion|hello 42", "Error|Tests.Fusion|failed" }, lines.Logs);
                // The errors layout appends the exception's message after the log message:
                // "failed|broken".
                Assert.Equal(new[] { "failed|broken" }, errors.Logs);
            }
            finally
            {
                // Resetting the manager and clearing the NLog configuration keeps this test's
                // memory targets out of later tests.
                FusionLogManager.Reset();
                NLog.LogManager.Configuration = null;
            }
        }

        [Fact]
        public void NLogWrapperManagerTakesTheTargetsOfAWholeNlogConfiguration()
        {
            NLog.LogManager.Configuration = new LoggingConfiguration();
            try
            {
                // AddTargets also accepts a whole <nlog> element and takes the targets nested
                // inside it.
                Assert.True(new NLogWrapperManager().AddTargets(XElement.Parse("<nlog><targets><target name='nested' type='Memory'/></targets></nlog>")));
                Assert.NotNull(NLog.LogManager.Configuration.FindTargetByName("nested"));
            }
            finally
            {
                NLog.LogManager.Configuration = null;
            }
        }

        [Fact]
        public void NLogConfigParserGivesTheRulesOfAWholeNlogConfigurationTheirTargets()
        {
            // NLogConfigParser is not reached through a public type, so the test looks it up by
            // name and calls its static ParseRules by reflection.
            var parseRules = typeof(NLogWrapperManager).Assembly.GetType("Torvitec.Fusion.Logging.NLogConfigParser").GetMethod("ParseRules");
            var rules = (System.Collections.Generic.IList<LoggingRule>)parseRules.Invoke(null, new object[] {
                XElement.Parse("<nlog><targets><target name='m' type='Memory'/></targets><rules><logger name='*' minlevel='Info' writeTo='m'/></rules></nlog>") });
            // The rule's writeTo='m' is resolved against the targets declared in the same
            // document, giving one rule with one target named m.
            Assert.Equal("m", Assert.Single(Assert.Single(rules).Targets).Name);
        }

        [Fact]
        public void UserLogWritesTheDailyFileWithItsBanner()
        {
            // CreateLog("user.log") writes to a file in the output directory whose name carries
            // today's date, for example user-2024-03-01.log style naming from the yyyy-MM-dd
            // pattern.
            string file = Path.Combine(Bin, "user-" + DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            File.Delete(file);
            var log = new UserLog();
            log.CreateLog("user.log");
            log.Info("first line");
            log.Trace("second line");

            string[] lines = File.ReadAllLines(file);
            // The file opens with a banner: a line of dashes, then a line carrying the banner
            // text, before any entries.
            Assert.StartsWith("-----", lines[0]);
            Assert.Contains("Torvitec Technologies", lines[1]);
            Assert.Contains(lines, l => l.Contains(" INFO ") && l.EndsWith("- first line"));
            // Trace entries are written too, so the log is not limited to Info and above.
            Assert.Contains(lines, l => l.Contains(" TRACE ") && l.EndsWith("- second line"));
        }

        [Fact]
        public void LoggingConfigSavesTheLevelAndLog4netReloadsIt()
        {
            // Root logger of the default log4net repository, whose level SetLogLevel is expected
            // to change once the file is reloaded.
            Logger root = ((Hierarchy)LogManager.GetRepository()).Root;
            // A non-null Collection shows that LoggingConfig has loaded Logging.config.
            Assert.NotNull(LoggingConfig.Collection);
            try
            {
                // SetLogLevel writes the level into Logging.config; the in-memory level changes
                // only when log4net reloads the file.
                LoggingConfig.SetLogLevel("WARN");
                var saved = new XmlDocument();
                saved.Load(LoggingConfigFile);
                Assert.Equal("WARN", saved.SelectSingleNode("log4net/root/level/@value").Value);
                // Waits for the reload triggered by the file change.
                WaitFor(() => root.Level == log4net.Core.Level.Warn);
                Assert.Equal(log4net.Core.Level.Warn, root.Level);
            }
            finally
            {
                // Restores ALL so later tests are not filtered at WARN.
                LoggingConfig.SetLogLevel("ALL");
            }
        }

        [Fact]
        public void LoggingConfigRemovesOnlyTheRefWithTheGivenName()
        {
            try
            {
                // Adds a "logfile" reference in front of "file"; since "logfile" contains "file",
                // this checks that removal matches the whole name, not a part of it.
                File.WriteAllText(LoggingConfigFile, File.ReadAllText(Path.Combine(Bin, "Logging.config")).Replace("<appender-ref ref=\"file\" />", "<appender-ref ref=\"logfile\" /><appender-ref ref=\"file\" />"));
                LoggingConfig.RemoveAppender("file");
                var saved = new XmlDocument();
                saved.Load(LoggingConfigFile);
                Assert.Equal(new[] { "logfile" }, saved.SelectNodes("log4net/root/appender-ref/@ref").Cast<XmlNode>().Select(n => n.Value));
            }
            finally
            {
                // Puts back the reference configuration for the tests that follow.
                File.Copy(Path.Combine(Bin, "Logging.config"), LoggingConfigFile, true);
            }
        }

        [Fact]
        public void LogLibAppenderSendsEachEventWithItsMappedSeverity()
        {
            string output = Path.Combine(Bin, "loglib.log");
            File.Delete(output);
            // The appender is expected to write to the file named by LOGLIB_OUT.
            Environment.SetEnvironmentVariable("LOGLIB_OUT", output);
            ILog log = ConfigureAppender("Tests.LogLib", "TSWrapper.LogLib.LogLibAppender, TSWrapper.LogLib", "%level %message");

            // The percent sign must reach the output unchanged.
            log.Info("hello loglib 100%");
            log.Debug("details");
            log.Warn("careful");
            log.Error("failed");
            // ILog has no Trace method, so the event is logged through the underlying logger; the
            // expected output shows Trace mapped to the DEBUG severity while the layout still
            // prints TRACE.
            log.Logger.Log(typeof(LoggingTests), log4net.Core.Level.Trace, "steps", null);

            Assert.Equal(new[] { "[LogLib INFO] INFO hello loglib 100%", "[LogLib DEBUG] DEBUG details", "[LogLib WARN] WARN careful", "[LogLib ERROR] ERROR failed", "[LogLib DEBUG] TRACE steps" },
                File.ReadAllLines(output));
        }

        [Fact]
        public void TraceLoggersWriteNameLevelAndMessageAndNullLoggersNothing()
        {
            var listener = new LinesListener();
            Trace.Listeners.Add(listener);
            ILogFactory seen = null;
            // Records the factory each Changed notification carries.
            Action<ILogFactory> changed = factory => seen = factory;
            try
            {
                FusionLogManager.Changed += changed;
                // Subscribing reports the current factory at once, which here is the trace
                // factory.
                Assert.IsType<TraceLoggerFactory>(seen);
                FusionLogManager.Current.GetLogger("TraceJob").Info("hello {0}", 42);
                FusionLogManager.Current.GetLogger("TraceJob").ErrorException(new InvalidOperationException("boom"), "failed");

                var nullFactory = new NullLoggerFactory();
                // Assigning Current raises Changed with the new factory.
                FusionLogManager.Current = nullFactory;
                Assert.Same(nullFactory, seen);
                FusionLogManager.Current.GetLogger("NullJob").Fatal("dropped");
                // Null is refused with InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => FusionLogManager.Current = null);
            }
            finally
            {
                FusionLogManager.Changed -= changed;
                // Unsubscribing before Reset keeps the handler from seeing the reset.
                FusionLogManager.Reset();
                Trace.Listeners.Remove(listener);
            }

            string text = listener.Text.ToString();
            // Trace loggers write "name | level | message", and an exception follows after one
            // more " | ".
            Assert.Contains("TraceJob | Info | hello 42", text);
            Assert.Contains("TraceJob | Error | failed | System.InvalidOperationException: boom", text);
            Assert.DoesNotContain("NullJob", text);
        }

        [Fact]
        public void LogRemoveAppenderLeavesTheAppenderToOtherLoggers()
        {
            // A fresh GUID, so text from earlier runs in the same log file cannot satisfy the
            // assertion.
            string marker = Guid.NewGuid().ToString();
            // Makes sure the Log<T> logger exists and is configured before the appender is added
            // and removed.
            Log<LoggingTests>.Debug("configured");
            Log.AddAppender("file");
            // Removing the appender from Log must leave the file appender attached to the other
            // loggers, so the marker below still reaches the file.
            Log.RemoveAppender("file");
            Log<LoggingTests>.Info(marker);

            // FileShare.ReadWrite lets the file be read while the log4net appender still holds it
            // open for writing.
            using (var reader = new StreamReader(new FileStream(Path.Combine(Bin, "Torvitec.Common.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                Assert.Contains(marker, reader.ReadToEnd());
        }

        [Fact]
        public void Log4NetWrapperWritesThroughTheConfiguredFileAppender()
        {
            string marker = Guid.NewGuid().ToString();
            Log<LoggingTests>.Info(marker);
            Log.Warn(marker);

            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Torvitec.Common.log");
            string text;
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                text = reader.ReadToEnd();
            }
            // Log<T> logs under T's full name and the static Log under its own class name; the
            // level column is padded, as in "INFO  ".
            Assert.Contains("INFO  Tests.LoggingTests - " + marker, text);
            Assert.Contains("WARN  Torvitec.Common.Logger.Log - " + marker, text);
        }
    }
}
