using System;
using System.Threading;
using System.Xml;
using log4net;
using log4net.Config;

namespace Libraries
{
    public static partial class Program
    {
        /// <summary>
        /// The appenders a log4net configuration names: LogDashboardAppender forwards to the NLog
        /// target "LogDashboard" (dashboard.log here, from the shipped NLog.config) and LogLibAppender
        /// to the native LogLib (its stand-in writes to the file in LOGLIB_OUT, else to stderr).
        /// </summary>
        static int Appenders(string[] args)
        {
            string message = args.Length > 1 ? args[1] : "hello";
            ProvideWindowsFile(@"C:\ProgramData\Torvitec\Common\NLog.config", "NLog.config");
            var config = new XmlDocument();
            config.LoadXml(
                "<log4net>" +
                "<appender name='dashboard' type='Log4NetAppenders.LogDashboardAppender, Log4NetAppenders'>" +
                "<layout type='log4net.Layout.PatternLayout'><conversionPattern value='%message'/></layout></appender>" +
                "<appender name='loglib' type='TSWrapper.LogLib.LogLibAppender, TSWrapper.LogLib'>" +
                "<layout type='log4net.Layout.PatternLayout'><conversionPattern value='%-5level %logger - %message'/></layout></appender>" +
                "<logger name='Libraries'><level value='ALL'/><appender-ref ref='dashboard'/><appender-ref ref='loglib'/></logger>" +
                "</log4net>");
            XmlConfigurator.Configure(config.DocumentElement);

            ILog log = LogManager.GetLogger("Libraries");
            log.Info(message);
            log.Warn(message);
            log.Debug(message);
            // The dashboard appender queues events until its viewer start is done, then flushes.
            Thread.Sleep(1000);
            Console.WriteLine("LogDashboardAppender wrote '{0}' to dashboard.log", message);
            return 0;
        }
    }
}
