/*
 * Factory that hands out NullLogger instances and rejects all configuration: every AddTarget,
 * AddTargets and AddRule overload returns false without looking at its arguments. It is the value
 * FusionLogManager's error message suggests for turning logging off.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Torvitec.Logging
{
    public class NullLoggerFactory : ILogFactory
    {
        public ILogger GetLogger()
        {
            return new NullLogger();
        }

        public ILogger GetLogger(string name)
        {
            return new NullLogger(name);
        }

        /// <summary>
        /// Names the logger by the type's full name, for example Torvitec.Logging.TraceLogger; a
        /// null type throws NullReferenceException.
        /// </summary>
        public ILogger GetLogger(Type type)
        {
            return new NullLogger(type.FullName);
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
