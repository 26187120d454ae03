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
    public class Log
    {
        /// <summary>
        /// This is the same file that LoggingConfig edits.
        /// </summary>
        const string COIProgramData = @"C:\ProgramData\Torvitec\Common\Logging.config";

        /// <summary>
        /// The collection
        /// </summary>
        private static ICollection collection = XmlConfigurator.Configure(new FileInfo(COIProgramData));

        /// <summary>
        /// The _log
        /// </summary>
        private static log4net.ILog _log = LogManager.GetLogger(typeof(Log));

        /// <summary>
        /// Adds the appender.
        /// </summary>
        /// <param name="appenderName">Name of the appender.</param>
        public static void AddAppender(string appenderName)
        {
            // The lookup is only among appenders already attached to the root logger. A name that
            // is not configured there is silently ignored.
            var appender = ((log4net.Repository.Hierarchy.Logger)_log.Logger).Hierarchy.Root.GetAppender(appenderName);
            if (appender != null)
            {
                ((log4net.Repository.Hierarchy.Logger)_log.Logger).AddAppender(appender);
            }
        }

        /// <summary>
        /// Removes the appender.
        /// </summary>
        /// <param name="appenderName">Name of the appender.</param>
        public static void RemoveAppender(string appenderName)
        {
            var appender = ((log4net.Repository.Hierarchy.Logger)_log.Logger).Hierarchy.Root.GetAppender(appenderName);
            if (appender != null)
            {
                ((log4net.Repository.Hierarchy.Logger)_log.Logger).RemoveAppender(appender.Name);
            }
        }

        /// <summary>
        /// Logs a debug message
        /// </summary>
        /// <param name="msg">The message</param>
        public static void Debug(string msg)
        {
            // typeof(Log) is passed as the caller boundary, so location information such as %file
            // and %line reports the caller of this wrapper rather than this method.
            _log.Logger.Log(typeof(Log), log4net.Core.Level.Debug, msg, null);
        }

        /// <summary>
        /// Logs a error message
        /// </summary>
        /// <param name="msg">The message</param>
        public static void Error(string msg)
        {
            _log.Logger.Log(typeof(Log), log4net.Core.Level.Error, msg, null);
        }

        /// <summary>
        /// Logs a fatal message
        /// </summary>
        /// <param name="msg">The message</param>
        public static void Fatal(string msg)
        {
            _log.Logger.Log(typeof(Log), log4net.Core.Level.Fatal, msg, null);
        }

        /// <summary>
        /// Logs a info message
        /// </summary>
        /// <param name="msg">The message</param>
        public static void Info(string msg)
        {
            _log.Logger.Log(typeof(Log), log4net.Core.Level.Info, msg, null);
        }

        /// <summary>
        /// Logs a trace message
        /// </summary>
        /// <param name="msg">The message</param>
        public static void Trace(string msg)
        {
            _log.Logger.Log(typeof(Log), log4net.Core.Level.Trace, msg, null);
        }

        /// <summary>
        /// Logs a warn message
        /// </summary>
        /// <param name="msg">The message</param>
        public static void Warn(string msg)
        {
            _log.Logger.Log(typeof(Log), log4net.Core.Level.Warn, msg, null);
        }
    }
}
