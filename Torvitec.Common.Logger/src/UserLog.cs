using System;
using System.Collections;
using System.IO;
using log4net;
using log4net.Config;
using log4net.Appender;

namespace Torvitec.Common.Logger
{
    /// <summary>
    /// Class for Logging
    /// </summary>   
    public class UserLog
    {
        const string COIProgramData = @"C:\ProgramData\Torvitec\Common\Logging.config";

        /// <summary>
        /// The collection
        /// </summary>
        private static ICollection collection = XmlConfigurator.Configure(new FileInfo(COIProgramData));

        /// <summary>
        /// The _log
        /// </summary>
        private static log4net.ILog _log = LogManager.GetLogger(typeof(UserLog));

        /// <summary>
        /// The user log
        /// </summary>
        private ILog _userLog;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserLog"/> class.
        /// </summary>
        public UserLog()
        {
        }

        /// <summary>
        /// Creates the log.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <exception cref="System.ArgumentNullException">fileName</exception>
        public void CreateLog(string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            // Loggers are process-wide and keyed by name, so a second UserLog using the same
            // fileName reuses the existing logger and its appender instead of adding a duplicate.
            ILog log = LogManager.Exists(fileName);
            if (log == null)
            {
                // Additivity is turned off so per-user messages go only to this file and not also
                // to the root appenders. Level.All means this logger keeps every message
                // regardless of the root threshold.
                log = LogManager.GetLogger(fileName);
                ((log4net.Repository.Hierarchy.Logger)log.Logger).Additivity = false;
                ((log4net.Repository.Hierarchy.Logger)log.Logger).Level = log4net.Core.Level.All;

                // MinimalLock opens the file only while writing, so other processes can write to
                // the same file between messages.
                var lockingModel = new FileAppender.MinimalLock();
                var patternLayout = new log4net.Layout.PatternLayout()
                {
                    Header = "-------------------------------UNCLASSIFIED---------------------------------\r\n                      Torvitec Technologies               \r\n\r\n",
                    ConversionPattern = "%date %level [%thread] (%file:%line) - %message%newline"
                };
                // The layout must be activated before it is assigned, so that the conversion
                // pattern is parsed.
                patternLayout.ActivateOptions();
                // Composite mode rolls both by date and by size. For example, a fileName of
                // "app.log" gives names like "app-2024-01-31.log". PreserveLogFileNameExtension
                // keeps ".log" at the end of the name. Up to 100 backups of 5 MB each are kept.
                var roller = new RollingFileAppender
                {
                    Name = fileName,
                    File = fileName,
                    RollingStyle = RollingFileAppender.RollingMode.Composite,
                    DatePattern = "-yyyy-MM-dd",
                    Layout = patternLayout,
                    AppendToFile = true,
                    PreserveLogFileNameExtension = true,
                    StaticLogFileName = false,
                    MaxSizeRollBackups = 100,
                    MaximumFileSize = "5MB",
                    LockingModel = lockingModel
                };
                // ActivateOptions opens the file; until it runs, the property values above have no
                // effect.
                roller.ActivateOptions();
                ((log4net.Repository.Hierarchy.Logger)log.Logger).AddAppender(roller);
            }
            // When a logger with this name already existed, it is used as it stands. If it was
            // never given an appender, nothing is written to a file.
            _userLog = log;
        }

        /// <summary>
        /// Logs a debug message
        /// </summary>
        /// <param name="msg">The message</param>
        public void Debug(string msg)
        {
            // Every message goes to the shared logger, and also to the per-user file once
            // CreateLog has run. Before that, _userLog is null and only the shared log receives
            // the message.
            _log.Logger.Log(typeof(UserLog), log4net.Core.Level.Debug, msg, null);

            _userLog?.Debug(msg);
        }

        /// <summary>
        /// Logs a error message
        /// </summary>
        /// <param name="msg">The message</param>
        public void Error(string msg)
        {
            _log.Logger.Log(typeof(UserLog), log4net.Core.Level.Error, msg, null);
            _userLog?.Error(msg);
        }

        /// <summary>
        /// Logs a fatal message
        /// </summary>
        /// <param name="msg">The message</param>
        public void Fatal(string msg)
        {
            _log.Logger.Log(typeof(UserLog), log4net.Core.Level.Fatal, msg, null);
            _userLog?.Fatal(msg);
        }

        /// <summary>
        /// Logs a info message
        /// </summary>
        /// <param name="msg">The message</param>
        public void Info(string msg)
        {
            _log.Logger.Log(typeof(UserLog), log4net.Core.Level.Info, msg, null);
            _userLog?.Info(msg);
        }

        /// <summary>
        /// Logs a trace message
        /// </summary>
        /// <param name="msg">The message</param>
        public void Trace(string msg)
        {
            _log.Logger.Log(typeof(UserLog), log4net.Core.Level.Trace, msg, null);
            // The ILog wrapper has no Trace method, so the logger is called directly. A null
            // message is replaced with an empty string.
            _userLog?.Logger.Log(null, log4net.Core.Level.Trace, msg ?? "", null);
        }

        /// <summary>
        /// Logs a warn message
        /// </summary>
        /// <param name="msg">The message</param>
        public void Warn(string msg)
        {
            _log.Logger.Log(typeof(UserLog), log4net.Core.Level.Warn, msg, null);
            _userLog?.Warn(msg);
        }
    }
}
