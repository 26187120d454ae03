/*
 * Log severities, ordered so numeric comparison ranks Trace lowest and Fatal highest.
 */
namespace Torvitec.Logging
{
    public enum LogEntryType
    {
        Trace = 0,
        Debug = 1,
        Info = 2,
        Warn = 3,
        Error = 4,
        Fatal = 5
    }
}
