/*
 * Forwards log4net events to NLog loggers, but only while the NLog.config in a fixed shared folder
 * defines a target named "LogDashboard". Creating the appender starts a background task that finds
 * or launches the dashboard executable. Until that task completes, events are held in a static
 * buffer capped near 2000 entries. When it completes, the ready flag is set and the buffer is
 * replayed through the same level mapping used for live events. The buffer and flag are static, so
 * all instances share them, and the buffer is also the lock object.
 */
using log4net.Appender;
using log4net.Core;
using NLog;
using NLog.Config;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Log4NetAppenders
{
    public class LogDashboardAppender : AppenderSkeleton
    {
        #region Private Fields

        private static readonly string _exeName = "LogDashboardUI";
        private static readonly string _pathToExe = $@"{@"C:\Program Files (x86)\Raytheon"}\LogDashboardUI\{_exeName}.exe";
        /// <summary>
        /// Once Count exceeds this, the next buffered event first drops the 100 oldest entries.
        /// </summary>
        private const uint _maxSavedEvents = 2000;
        private static Process _logProcess = null;
        private const string _nlogConfigFolder = @"C:\ProgramData\Torvitec\Common";
        /// <summary>
        /// Written by the background continuation and read by Append on caller threads; false sends
        /// events to the buffer.
        /// </summary>
        private static volatile bool _loggerReady = false;

        private static volatile List<LoggingEvent> _savedLoggedEvents = new List<LoggingEvent>();
        #endregion Private Fields

        #region Public Constructors

        public LogDashboardAppender()
        {
            // Resetting the shared flag sends events from every instance back into the buffer
            // until this instance's startup task finishes.
            _loggerReady = false;
            StartLogger();
        }

        #endregion Public Constructors

        #region Private Methods

        private void StartLogger()
        {
            // Fire-and-forget, so the constructor returns at once; exceptions are swallowed inside
            // LoggerReadyAsync.
            Task.Run(() => LoggerReadyAsync());
        }

        private async Task LoggerReadyAsync()
        {
            try
            {
                // start task
                await Task.Factory.StartNew(LoggerReady).ContinueWith(result =>
                {
                    // A faulted LoggerReady leaves the flag false, so events keep being buffered.
                    if (result.IsFaulted)
                        return;
                    // Owning process started
                    _loggerReady = true;
                    LogSavedEvents();
                }).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }
        }

        private static void LoggerReady()
        {
            // An already running process with this name is used instead of starting another.
            Process[] processes = Process.GetProcessesByName(_exeName);
            if (processes.Length == 0)
            {
                // If the executable is missing, nothing is started, yet LoggerReady still returns
                // normally and the buffer is replayed.
                if (File.Exists(_pathToExe))
                {
                    try
                    {
                        _logProcess = Process.Start(_pathToExe);
                        // Polls every 100 ms until the started process reports a main window
                        // title, giving up after more than 10000 polls. Readiness is set either
                        // way.
                        uint maxLoop = 10000;
                        uint loopcount = 0;
                        while (string.IsNullOrEmpty(_logProcess.MainWindowTitle))
                        {
                            Thread.Sleep(100);
                            _logProcess.Refresh();
                            loopcount++;
                            if (loopcount > maxLoop)
                                break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else
            {
                _logProcess = processes[0];
            }
        }

        private void LogSavedEvents()
        {
            lock (_savedLoggedEvents)
            {
                // do nothing
                if (!LoggingTargetExists())
                {
                    // Without the target, buffered events are discarded rather than kept for a
                    // later attempt.
                    _savedLoggedEvents.Clear();
                    return;
                }

                if (_savedLoggedEvents.Count > 0)
                {
                    // Replays in insertion order; each overflow warning sits just before the event
                    // that triggered it.
                    foreach (LoggingEvent savedEvent in _savedLoggedEvents)
                    {
                        Logger nlog = LogManager.GetLogger(savedEvent.LoggerName);
                        string msg = RenderLoggingEvent(savedEvent);
                        Level loggingLevel = savedEvent.Level;
                        AppendToLog(nlog, msg, loggingLevel);
                    }

                    _savedLoggedEvents.Clear();
                }
            }
        }

        protected override void Append(LoggingEvent loggingEvent)
        {
            // do nothing
            if (!LoggingTargetExists())
            {
                // Events are dropped, not buffered, when the target is missing at the time of the
                // call.
                return;
            }

            // The lock is taken before the flag check, so a live event arriving during a replay
            // waits until the buffered events have been sent.
            lock (_savedLoggedEvents)
            {
                if (!_loggerReady)
                {
                    // Example: with 2001 entries buffered, the next event removes entries 0–99
                    // (leaving 1901), adds a Warn notice, then adds itself for 1903.
                    if (_savedLoggedEvents.Count > _maxSavedEvents)
                    {
                        int removeRatioSize = 100;
                        _savedLoggedEvents.RemoveRange(0, removeRatioSize);
                        // The notice copies the incoming event's logger name, thread, timestamp
                        // and properties, so it goes to the same NLog logger.
                        var data = new log4net.Core.LoggingEventData
                        {
                            Domain = loggingEvent.Domain,
                            ExceptionString = loggingEvent.GetExceptionString(),
                            Identity = loggingEvent.Identity,
                            Level = Level.Warn,
                            LocationInfo = loggingEvent.LocationInformation,
                            LoggerName = loggingEvent.LoggerName,
                            Message = $"Max saved events reached {_maxSavedEvents}, removed {removeRatioSize} oldest messages",
                            Properties = loggingEvent.Properties,
                            ThreadName = loggingEvent.ThreadName,
                            TimeStampUtc = loggingEvent.TimeStampUtc,
                            UserName = loggingEvent.UserName
                        };
                        LoggingEvent startOverloadEvent = new LoggingEvent(data);
                        _savedLoggedEvents.Add(startOverloadEvent);
                    }
                    _savedLoggedEvents.Add(loggingEvent);
                    return;
                }
            }

            Logger nlog = LogManager.GetLogger(loggingEvent.LoggerName);
            string msg = RenderLoggingEvent(loggingEvent);
            Level log4NetLevel = loggingEvent.Level;
            AppendToLog(nlog, msg, log4NetLevel);
        }

        private static bool LoggingTargetExists()
        {
            // Replaces NLog's configuration with a fresh load of NLog.config on every call.
            LogManager.Configuration = new XmlLoggingConfiguration($@"{_nlogConfigFolder}{Path.DirectorySeparatorChar}NLog.config");
            return null != LogManager.Configuration?.FindTargetByName("LogDashboard");
        }//LoggingTargetExists

        /// <summary>
        /// Severe, Critical, Alert and Emergency become Fatal, Notice becomes Warn, and Verbose,
        /// Finer and Finest become Trace; any unlisted level, such as Fine, is not written.
        /// </summary>
        private static void AppendToLog(Logger nlog, string msg, Level log4NetLevel)
        {
            if (log4NetLevel == Level.Fatal || log4NetLevel == Level.Critical || log4NetLevel == Level.Alert ||
                log4NetLevel == Level.Emergency || log4NetLevel == Level.Severe)
                nlog.Fatal(msg);
            if (log4NetLevel == Level.Error)
                nlog.Error(msg);
            if (log4NetLevel == Level.Warn || log4NetLevel == Level.Notice)
                nlog.Warn(msg);
            if (log4NetLevel == Level.Debug)
                nlog.Debug(msg);
            if (log4NetLevel == Level.Info)
                nlog.Info(msg);
            if (log4NetLevel == Level.Trace || log4NetLevel == Level.Finer ||
                log4NetLevel == Level.Finest || log4NetLevel == Level.Verbose)
                nlog.Trace(msg);
        }


        #endregion Private Methods
    }
}
