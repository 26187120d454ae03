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
    /// <typeparam name="T">type that will be added to log</typeparam>       
    public class Log<T> where T : class
    {
        /// <summary>
        /// Every closed generic type gets its own statics, so each distinct T re-applies this
        /// configuration the first time it is used.
        /// </summary>
        const string COIProgramData = @"C:\ProgramData\Torvitec\Common\Logging.config";

        /// <summary>
        /// The collection
        /// </summary>
        private static ICollection collection = XmlConfigurator.Configure(new FileInfo(COIProgramData));

        /// <summary>
        /// The _log
        /// </summary>
        private static log4net.ILog _log = LogManager.GetLogger(typeof(T));

        /// <summary>
        /// Adds the appender.
        /// </summary>
        /// <param name="appenderName">Name of the appender.</param>
        public static void AddAppender(string appenderName)
        {
            // Only appenders already attached to the root logger can be added. An unknown name
            // does nothing.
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
            // typeof(T) is passed as the caller boundary. No frame of type T sits inside this
            // wrapper, so location information may not point at the real caller.
            _log.Logger.Log(typeof(T), log4net.Core.Level.Debug, msg, null);
        }

        /// <summary>
        /// Logs a error message
        /// </summary>
        /// <param name="msg">The message</param>
        public static void Error(string msg)
        {
            _log.Logger.Log(typeof(T), log4net.Core.Level.Error, msg, null);
        }

        /// <summary>
        /// Logs a fatal message
        /// </summary>
        /// <param name="msg">The message</param>
        public static void Fatal(string msg)
        {
            _log.Logger.Log(typeof(T), log4net.Core.Level.Fatal, msg, null);
        }

        /// <summary>
        /// Logs a info message
        /// </summary>
        /// <param name="msg">The message</param>
        public static void Info(string msg)
        {
            _log.Logger.Log(typeof(T), log4net.Core.Level.Info, msg, null);
        }

        /// <summary>
        /// Logs a trace message
        /// </summary>
        /// <param name="msg">The message</param>
        public static void Trace(string msg)
        {
            _log.Logger.Log(typeof(T), log4net.Core.Level.Trace, msg, null);
        }

        /// <summary>
        /// Logs a warn message
        /// </summary>
        /// <param name="msg">The message</param>
        public static void Warn(string msg)
        {
            _log.Logger.Log(typeof(T), log4net.Core.Level.Warn, msg, null);
        }
    }
}
