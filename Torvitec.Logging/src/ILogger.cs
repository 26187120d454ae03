using System;

namespace Torvitec.Logging
{
    /// <summary>
    /// A named logger as handed out by an ILogFactory. Each level has a format form, a plain
    /// message form and the two matching exception forms.
    /// </summary>
    public interface ILogger
    {
        String Name { get; }

        bool IsDebugEnabled { get; }
        bool IsErrorEnabled { get; }
        bool IsFatalEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsTraceEnabled { get; }
        bool IsWarnEnabled { get; }

        void Log(LogEntryType type, string format, params object[] args);
        void Log(LogEntryType type, string message);
        void LogException(LogEntryType type, Exception exception, string message);

        void Debug(string format, params object[] args);
        void Debug(string message);
        void DebugException(Exception exception, string format, params object[] args);
        void DebugException(Exception exception, string message);

        void Error(string format, params object[] args);
        void Error(string message);
        void ErrorException(Exception exception, string format, params object[] args);
        void ErrorException(Exception exception, string message);

        void Fatal(string format, params object[] args);
        void Fatal(string message);
        void FatalException(Exception exception, string format, params object[] args);
        void FatalException(Exception exception, string message);

        void Info(string format, params object[] args);
        void Info(string message);
        void InfoException(Exception exception, string format, params object[] args);
        void InfoException(Exception exception, string message);

        void Trace(string format, params object[] args);
        void Trace(string message);
        void TraceException(Exception exception, string format, params object[] args);
        void TraceException(Exception exception, string message);

        void Warn(string format, params object[] args);
        void Warn(string message);
        void WarnException(Exception exception, string format, params object[] args);
        void WarnException(Exception exception, string message);
    }
}
