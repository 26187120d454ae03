using System;
using NLog;
using Torvitec.Logging;
using ILogger = Torvitec.Logging.ILogger;

namespace Torvitec.Fusion.Logging
{
    /// <summary>
    /// The ILogger that NLogWrapperManager hands out: each call goes to the NLog logger of the same
    /// name, at the NLog level with the same ordinal as the LogEntryType.
    /// </summary>
    public class NLogWrapper : ILogger
    {
        private readonly Logger logger;

        public NLogWrapper(string name)
        {
            logger = LogManager.GetLogger(name);
        }

        public String Name { get { return logger.Name; } }

        public bool IsDebugEnabled { get { return logger.IsDebugEnabled; } }
        public bool IsErrorEnabled { get { return logger.IsErrorEnabled; } }
        public bool IsFatalEnabled { get { return logger.IsFatalEnabled; } }
        public bool IsInfoEnabled { get { return logger.IsInfoEnabled; } }
        public bool IsTraceEnabled { get { return logger.IsTraceEnabled; } }
        public bool IsWarnEnabled { get { return logger.IsWarnEnabled; } }

        private static LogLevel ToLevel(LogEntryType type)
        {
            return LogLevel.FromOrdinal((int)type);
        }

        public void Log(LogEntryType type, string format, params object[] args)
        {
            logger.Log(ToLevel(type), format, args);
        }

        public void Log(LogEntryType type, string message)
        {
            logger.Log(ToLevel(type), message);
        }

        public void LogException(LogEntryType type, Exception exception, string message)
        {
            logger.Log(ToLevel(type), exception, message);
        }

        private void LogException(LogEntryType type, Exception exception, string format, object[] args)
        {
            logger.Log(ToLevel(type), exception, format, args);
        }

        public void Debug(string format, params object[] args) { Log(LogEntryType.Debug, format, args); }
        public void Debug(string message) { Log(LogEntryType.Debug, message); }
        public void DebugException(Exception exception, string format, params object[] args) { LogException(LogEntryType.Debug, exception, format, args); }
        public void DebugException(Exception exception, string message) { LogException(LogEntryType.Debug, exception, message); }

        public void Error(string format, params object[] args) { Log(LogEntryType.Error, format, args); }
        public void Error(string message) { Log(LogEntryType.Error, message); }
        public void ErrorException(Exception exception, string format, params object[] args) { LogException(LogEntryType.Error, exception, format, args); }
        public void ErrorException(Exception exception, string message) { LogException(LogEntryType.Error, exception, message); }

        public void Fatal(string format, params object[] args) { Log(LogEntryType.Fatal, format, args); }
        public void Fatal(string message) { Log(LogEntryType.Fatal, message); }
        public void FatalException(Exception exception, string format, params object[] args) { LogException(LogEntryType.Fatal, exception, format, args); }
        public void FatalException(Exception exception, string message) { LogException(LogEntryType.Fatal, exception, message); }

        public void Info(string format, params object[] args) { Log(LogEntryType.Info, format, args); }
        public void Info(string message) { Log(LogEntryType.Info, message); }
        public void InfoException(Exception exception, string format, params object[] args) { LogException(LogEntryType.Info, exception, format, args); }
        public void InfoException(Exception exception, string message) { LogException(LogEntryType.Info, exception, message); }

        public void Trace(string format, params object[] args) { Log(LogEntryType.Trace, format, args); }
        public void Trace(string message) { Log(LogEntryType.Trace, message); }
        public void TraceException(Exception exception, string format, params object[] args) { LogException(LogEntryType.Trace, exception, format, args); }
        public void TraceException(Exception exception, string message) { LogException(LogEntryType.Trace, exception, message); }

        public void Warn(string format, params object[] args) { Log(LogEntryType.Warn, format, args); }
        public void Warn(string message) { Log(LogEntryType.Warn, message); }
        public void WarnException(Exception exception, string format, params object[] args) { LogException(LogEntryType.Warn, exception, format, args); }
        public void WarnException(Exception exception, string message) { LogException(LogEntryType.Warn, exception, message); }
    }
}
