/*
 * Default factory used by FusionLogManager. It creates TraceLogger instances named after a class
 * or a given string, and accepts no configuration, since every AddTarget, AddTargets and AddRule
 * overload returns false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Linq;

namespace Torvitec.Logging
{
    public class TraceLoggerFactory : ILogFactory
    {
        /// <summary>
        /// Frame 1 is the caller of this method, so the logger is named after the calling class's
        /// full name. Loggers come from TraceLogger(string), so all their Is*Enabled flags stay
        /// false.
        /// </summary>
        public ILogger GetLogger()
        {
            var frame = new StackFrame(1);
            var type = frame.GetMethod().DeclaringType;
            return this.GetLogger(type.FullName);
        }

        public ILogger GetLogger(string name)
        {
            return new TraceLogger(name);
        }

        public ILogger GetLogger(Type type)
        {
            return new TraceLogger(type.FullName);
        }

        public bool AddTarget(string name, XElement configuration)
        {
            return false;
        }

        public bool AddTargets(XElement configuration)
        {
            return false;
        }

        public bool AddRule(string namePattern, LogEntryType minLevel, string target)
        {
            return false;
        }

        public bool AddRule(string namePattern, LogEntryType minLevel, string target, bool final)
        {
            return false;
        }

        public bool AddRule(string namePattern, IList<LogEntryType> levels, string target)
        {
            return false;
        }

        public bool AddRule(string namePattern, IList<LogEntryType> levels, string target, bool final)
        {
            return false;
        }
    }
}
