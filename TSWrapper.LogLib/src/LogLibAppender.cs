namespace TSWrapper.LogLib
{
	/// <summary>
	/// Provides the functionality to log messages to LogLib
	/// </summary>
	public class LogLibAppender : log4net.Appender.AppenderSkeleton
	{
		/// <summary>
		/// Logs a message to the log file with the specificed severity
		/// </summary>
		/// <param name="severity">The severity that this message should be logged as</param>
		/// <param name="format">A format string. Can use C++ (prinft) style formatting</param>
		/// <param name="ptr">The arguments for the format string</param>
		[System.Runtime.InteropServices.DllImport("Loglib.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		private static extern void LogMessage(int severity, string format, System.IntPtr ptr);

		/// <summary>
		/// This will consume the contents of the LogLib.ini file
		/// This call is optional if you do not want additional filtering rules
		/// </summary>
		/// <param name="commandLine">Typically this is just absolute path to LogLib.ini file.</param>
		[System.Runtime.InteropServices.DllImport("Loglib.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		private static extern int StartLogger([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string commandLine);

		/// <summary>
		/// Initializes a new instance of the LogLibAppender class.
		/// </summary>
		public LogLibAppender()
		{
			// A null command line starts the logger without reading a LogLib.ini file, so no extra
			// filtering rules apply.
			StartLogger(null);
		}

		/// <summary>
		///   This method is called by the log4net framework to append a log entry to LogLib.
		/// </summary>
		protected override void Append(log4net.Core.LoggingEvent loggingEvent)
		{
			string logMessage = RenderLoggingEvent(loggingEvent);
			int level = FromLoggingEventLevelToSeverity(loggingEvent.Level);

			//the message is used as a format string, so literal percent signs are escaped.
			logMessage = logMessage?.Replace("%", "%%");

			//we don't have any deferred argument. Simply harcoding intptr.zero.
			System.IntPtr ptr = System.IntPtr.Zero;

			// The escaped text is passed as the format string, with IntPtr.Zero as the argument
			// list, so it must contain no unescaped format specifiers.
			LogMessage(level, logMessage, ptr);
		}
		/// <summary>
		/// Maps the log4net logevent level to a severty that LogLib supports
		/// </summary>
		/// <param name="level">Log4net severity</param>
		/// <returns>The log Lib equivalent severty level</returns>
		private static int FromLoggingEventLevelToSeverity(log4net.Core.Level level)
		{
			// Severities run from 0 for the most serious to 3 for the least. The six error-class
			// levels all map to 0.
			if (level == log4net.Core.Level.Error ||
				level == log4net.Core.Level.Critical ||
				level == log4net.Core.Level.Alert ||
				level == log4net.Core.Level.Emergency ||
				level == log4net.Core.Level.Fatal ||
				level == log4net.Core.Level.Severe)
			{
				return 0;
			}
			if (level == log4net.Core.Level.Warn ||
				level == log4net.Core.Level.Notice)
			{
				return 1;
			}
			if (level == log4net.Core.Level.Info)
			{
				return 2;
			}

			// Every level not listed above falls through to 3, the debug severity. This includes
			// Debug, Trace, Finer, Finest, Verbose and any custom level.
			return 3;
		}
	}
}
