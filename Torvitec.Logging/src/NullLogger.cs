using System;

namespace Torvitec.Logging
{
    /// <summary>
    /// A logger that drops every entry, for switching logging off. Every Is*Enabled flag is false.
    /// </summary>
    public class NullLogger : ILogger
    {
        public String Name { get; private set; }

        public bool IsDebugEnabled { get { return false; } }
        public bool IsErrorEnabled { get { return false; } }
        public bool IsFatalEnabled { get { return false; } }
        public bool IsInfoEnabled { get { return false; } }
        public bool IsTraceEnabled { get { return false; } }
        public bool IsWarnEnabled { get { return false; } }

        public NullLogger()
        {
        }

        public NullLogger(string name)
        {
            Name = name;
        }

        public void Log(LogEntryType type, string format, params object[] args) { }
        public void Log(LogEntryType type, string message) { }
        public void LogException(LogEntryType type, Exception exception, string message) { }

        public void Debug(string format, params object[] args) { }
        public void Debug(string message) { }
        public void DebugException(Exception exception, string format, params object[] args) { }
        public void DebugException(Exception exception, string message) { }

        public void Error(string format, params object[] args) { }
        public void Error(string message) { }
        public void ErrorException(Exception exception, string format, params object[] args) { }
        public void ErrorException(Exception exception, string message) { }

        public void Fatal(string format, params object[] args) { }
        public void Fatal(string message) { }
        public void FatalException(Exception exception, string format, params object[] args) { }
        public void FatalException(Exception exception, string message) { }

        public void Info(string format, params object[] args) { }
        public void Info(string message) { }
        public void InfoException(Exception exception, string format, params object[] args) { }
        public void InfoException(Exception exception, string message) { }

        public void Trace(string format, params object[] args) { }
        public void Trace(string message) { }
        public void TraceException(Exception exception, string format, params object[] args) { }
        public void TraceException(Exception exception, string message) { }

        public void Warn(string format, params object[] args) { }
        public void Warn(string message) { }
        public void WarnException(Exception exception, string format, params object[] args) { }
        public void WarnException(Exception exception, string message) { }
    }
}
