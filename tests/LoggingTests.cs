using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Torvitec.Common.Logger;
using Torvitec.Logging;
using Xunit;

namespace Tests
{
    [Collection("Logging")]
    public class LoggingTests
    {
        class LinesListener : TraceListener
        {
            public readonly StringBuilder Text = new StringBuilder();
            public override void Write(string message) { lock (Text) Text.Append(message); }
            public override void WriteLine(string message) { lock (Text) Text.AppendLine(message); }
        }

        /// <summary>
        /// Mono reads the Windows path of the log4net configuration as one file name in the working
        /// directory, so the shipped file is put there under that name.
        /// </summary>
        internal static void ProvideLoggingConfig()
        {
            const string windowsPath = @"C:\ProgramData\Torvitec\Common\Logging.config";
            if (!File.Exists(windowsPath))
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logging.config"), windowsPath);
            }
        }

        [Fact]
        public void TraceLoggersWriteNameLevelAndMessageAndNullLoggersNothing()
        {
            var listener = new LinesListener();
            Trace.Listeners.Add(listener);
            ILogFactory seen = null;
            Action<ILogFactory> changed = factory => seen = factory;
            try
            {
                FusionLogManager.Changed += changed;
                Assert.IsType<TraceLoggerFactory>(seen);
                FusionLogManager.Current.GetLogger("TraceJob").Info("hello {0}", 42);
                FusionLogManager.Current.GetLogger("TraceJob").ErrorException(new InvalidOperationException("boom"), "failed");

                var nullFactory = new NullLoggerFactory();
                FusionLogManager.Current = nullFactory;
                Assert.Same(nullFactory, seen);
                FusionLogManager.Current.GetLogger("NullJob").Fatal("dropped");
                Assert.Throws<InvalidOperationException>(() => FusionLogManager.Current = null);
            }
            finally
            {
                FusionLogManager.Changed -= changed;
                FusionLogManager.Reset();
                Trace.Listeners.Remove(listener);
            }

            string text = listener.Text.ToString();
            Assert.Contains("TraceJob | Info | hello 42", text);
            Assert.Contains("TraceJob | Error | failed | System.InvalidOperationException: boom", text);
            Assert.DoesNotContain("NullJob", text);
        }

        [Fact]
        public void Log4NetWrapperWritesThroughTheConfiguredFileAppender()
        {
            ProvideLoggingConfig();
            string marker = Guid.NewGuid().ToString();
            Log<LoggingTests>.Info(marker);
            Log.Warn(marker);

            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Torvitec.Common.log");
            string text;
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                text = reader.ReadToEnd();
            }
            Assert.Contains("INFO  Tests.LoggingTests - " + marker, text);
            Assert.Contains("WARN  Torvitec.Common.Logger.Log - " + marker, text);
        }
    }
}
