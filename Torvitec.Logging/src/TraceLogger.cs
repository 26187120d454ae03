/*
 * Logger that writes each entry as one line to System.Diagnostics.Trace, in the form name | level
 * | message, with the exception text as a fourth field for the Exception variants. The per-level
 * convenience methods all funnel into Log(type, message) or LogException, after formatting any
 * format string themselves. The Is*Enabled flags are plain settable properties, filled in only by
 * the constructors that take a minimum level, and writing does not consult them.
 */
using System;
using System.Diagnostics;

namespace Torvitec.Logging
{
    public class TraceLogger : ILogger
    {
        public String Name { get; set; }

        /// <summary>
        /// All six flags start false unless a constructor taking a LogEntryType calls SetMinLevel.
        /// </summary>
        public bool IsDebugEnabled { get; set; }
        public bool IsErrorEnabled { get; set; }
        public bool IsFatalEnabled { get; set; }
        public bool IsInfoEnabled { get; set; }
        public bool IsTraceEnabled { get; set; }
        public bool IsWarnEnabled { get; set; }

        /// <summary>
        /// Names the logger after the type of the method that called this constructor, found one
        /// stack frame up. When this is reached through this() from TraceLogger(LogEntryType), that
        /// caller is the chaining constructor itself, so Name becomes Torvitec.Logging.TraceLogger
        /// rather than the user's class.
        /// </summary>
        public TraceLogger()
        {
            var frame = new StackFrame(1);
            var type = frame.GetMethod().DeclaringType;
            Name = type.FullName;
        }

        public TraceLogger(string name)
        {
            Name = name;
        }

        public TraceLogger(LogEntryType minLevel) : this()
        {
            SetMinLevel(minLevel);
        }

        public TraceLogger(string name, LogEntryType minLevel) : this(name)
        {
            SetMinLevel(minLevel);
        }

        /// <summary>
        /// Enables every level at or above minLevel, relying on the enum's ascending values. For
        /// Info (2), Trace and Debug end up false and Info through Fatal end up true.
        /// </summary>
        private void SetMinLevel(LogEntryType minLevel)
        {
            IsTraceEnabled = minLevel <= LogEntryType.Trace;
            IsDebugEnabled = minLevel <= LogEntryType.Debug;
            IsInfoEnabled = minLevel <= LogEntryType.Info;
            IsWarnEnabled = minLevel <= LogEntryType.Warn;
            IsErrorEnabled = minLevel <= LogEntryType.Error;
            IsFatalEnabled = minLevel <= LogEntryType.Fatal;
        }

        private void SetMaxLevel(LogEntryType maxLevel)
        {
            IsTraceEnabled = maxLevel >= LogEntryType.Trace;
            IsDebugEnabled = maxLevel >= LogEntryType.Debug;
            IsInfoEnabled = maxLevel >= LogEntryType.Info;
            IsWarnEnabled = maxLevel >= LogEntryType.Warn;
            IsErrorEnabled = maxLevel >= LogEntryType.Error;
            IsFatalEnabled = maxLevel >= LogEntryType.Fatal;
        }

        /// <summary>
        /// Formats the message with args before building the line, so braces in format must follow
        /// string.Format rules or a FormatException is thrown.
        /// </summary>
        public void Log(LogEntryType type, string format, params object[] args)
        {
            var message = string.Format("{0} | {1} | {2}", Name, type.ToString(), string.Format(format, args));
            System.Diagnostics.Trace.WriteLine(message);
        }

        /// <summary>
        /// Writes message as given; for Name App.Svc, level Info and message started, the line is
        /// App.Svc | Info | started.
        /// </summary>
        public void Log(LogEntryType type, string message)
        {
            var line = string.Format("{0} | {1} | {2}", Name, type.ToString(), message);
            System.Diagnostics.Trace.WriteLine(line);
        }

        /// <summary>
        /// Appends exception.ToString(), which includes the type, message and stack trace; a null
        /// exception throws NullReferenceException here.
        /// </summary>
        public void LogException(LogEntryType type, Exception exception, string message)
        {
            var line = string.Format("{0} | {1} | {2} | {3}", Name, type.ToString(), message, exception.ToString());
            System.Diagnostics.Trace.WriteLine(line);
        }

        /// <summary>
        /// Formats here and passes the result to the non-format Log overload, so braces inside the
        /// substituted values are not formatted a second time: Debug("x {0}", "{y}") writes x {y}.
        /// </summary>
        public void Debug(string format, params object[] args)
        {
            Log(LogEntryType.Debug, string.Format(format, args));
        }

        public void Debug(string message)
        {
            Log(LogEntryType.Debug, message);
        }

        /// <summary>
        /// Uses the same pre-formatting as Debug(format, args), then hands off to LogException with
        /// the Debug level.
        /// </summary>
        public void DebugException(Exception exception, string format, params object[] args)
        {
            LogException(LogEntryType.Debug, exception, string.Format(format, args));
        }

        public void DebugException(Exception exception, string message)
        {
            LogException(LogEntryType.Debug, exception, message);
        }

        /// <summary>
        /// Like the Debug methods above, each remaining level's methods differ only in the
        /// LogEntryType they pass.
        /// </summary>
        public void Error(string format, params object[] args)
        {
            Log(LogEntryType.Error, string.Format(format, args));
        }

        public void Error(string message)
        {
            Log(LogEntryType.Error, message);
        }

        public void ErrorException(Exception exception, string format, params object[] args)
        {
            LogException(LogEntryType.Error, exception, string.Format(format, args));
        }

        public void ErrorException(Exception exception, string message)
        {
            LogException(LogEntryType.Error, exception, message);
        }

        public void Fatal(string format, params object[] args)
        {
            Log(LogEntryType.Fatal, string.Format(format, args));
        }

        public void Fatal(string message)
        {
            Log(LogEntryType.Fatal, message);
        }

        public void FatalException(Exception exception, string format, params object[] args)
        {
            LogException(LogEntryType.Fatal, exception, string.Format(format, args));
        }

        public void FatalException(Exception exception, string message)
        {
            LogException(LogEntryType.Fatal, exception, message);
        }

        public void Info(string format, params object[] args)
        {
            Log(LogEntryType.Info, string.Format(format, args));
        }

        public void Info(string message)
        {
            Log(LogEntryType.Info, message);
        }

        public void InfoException(Exception exception, string format, params object[] args)
        {
            LogException(LogEntryType.Info, exception, string.Format(format, args));
        }

        public void InfoException(Exception exception, string message)
        {
            LogException(LogEntryType.Info, exception, message);
        }

        public void Trace(string format, params object[] args)
        {
            Log(LogEntryType.Trace, string.Format(format, args));
        }

        public void Trace(string message)
        {
            Log(LogEntryType.Trace, message);
        }

        public void TraceException(Exception exception, string format, params object[] args)
        {
            LogException(LogEntryType.Trace, exception, string.Format(format, args));
        }

        public void TraceException(Exception exception, string message)
        {
            LogException(LogEntryType.Trace, exception, message);
        }

        public void Warn(string format, params object[] args)
        {
            Log(LogEntryType.Warn, string.Format(format, args));
        }

        public void Warn(string message)
        {
            Log(LogEntryType.Warn, message);
        }

        public void WarnException(Exception exception, string format, params object[] args)
        {
            LogException(LogEntryType.Warn, exception, string.Format(format, args));
        }

        public void WarnException(Exception exception, string message)
        {
            LogException(LogEntryType.Warn, exception, message);
        }
    }
}
