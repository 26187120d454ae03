/*
 * Contract for factories that create named loggers and accept target and rule configuration. Each
 * configuration method reports success as a bool, and the factories shown here return false for
 * all of them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Torvitec.Logging
{
    public interface ILogFactory
    {
        ILogger GetLogger();
        ILogger GetLogger(string name);
        ILogger GetLogger(Type type);

        bool AddTarget(string name, XElement configuration);
        bool AddTargets(XElement configuration);

        bool AddRule(string namePattern, LogEntryType minLevel, string target);
        bool AddRule(string namePattern, LogEntryType minLevel, string target, bool final);
        bool AddRule(string namePattern, IList<LogEntryType> levels, string target);
        bool AddRule(string namePattern, IList<LogEntryType> levels, string target, bool final);
    }
}
