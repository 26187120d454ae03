/*
 * Exposes NLog through the ILogFactory contract: it hands out NLogWrapper loggers by name and
 * changes the process-wide LogManager.Configuration at run time. Each AddRule overload builds a
 * LoggingRule against a target already registered under the given name, appends it and calls
 * ReconfigExistingLoggers so loggers already created pick up the change. AddTarget and AddTargets
 * parse XML through NLogConfigParser.ParseTargets and register the results; a target must be
 * registered before a rule names it, since the lookup happens when the rule is built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Xml.Linq;
using NLog;
using NLog.Config;
using NLog.Targets;
using Torvitec.Logging;
using ILogger = Torvitec.Logging.ILogger;

namespace Torvitec.Fusion.Logging
{
    /// <summary>
    /// MEF exports this class under the ILogFactory contract, so importers of that contract receive
    /// it.
    /// </summary>
    [Export(typeof(ILogFactory))]
    public class NLogWrapperManager : ILogFactory
    {
        public bool AddRule(string namePattern, LogEntryType minLevel, string target)
        {
            // LogEntryType values are cast to ints and used as NLog ordinals, so each value must
            // match NLog's numbering; a value of 2 becomes Info, and the rule then logs Info and
            // every level above it.
            LoggingRule rule = new LoggingRule(namePattern, LogLevel.FromOrdinal((int)minLevel), LogManager.Configuration.FindTargetByName(target));

            // This method always reports true.
            LogManager.Configuration.LoggingRules.Add(rule);
            // Without this, loggers created earlier keep their old rule set and ignore the new
            // rule.
            LogManager.ReconfigExistingLoggers();

            return true;
        }

        public bool AddRule(string namePattern, LogEntryType minLevel, string target, bool final)
        {
            LoggingRule rule = new LoggingRule(namePattern, LogLevel.FromOrdinal((int)minLevel), LogManager.Configuration.FindTargetByName(target));

            // A final rule stops NLog from checking later rules once it matches a logger's name
            // and level.
            rule.Final = final;

            LogManager.Configuration.LoggingRules.Add(rule);
            LogManager.ReconfigExistingLoggers();

            return true;
        }

        public bool AddRule(string namePattern, IList<LogEntryType> levels, string target)
        {
            // This constructor enables no levels, so only the listed ones are turned on; an empty
            // list leaves a rule that logs nothing.
            LoggingRule rule = new LoggingRule(namePattern, LogManager.Configuration.FindTargetByName(target));

            foreach (LogEntryType level in levels)
            {
                rule.EnableLoggingForLevel(LogLevel.FromOrdinal((int)level));
            }

            LogManager.Configuration.LoggingRules.Add(rule);
            LogManager.ReconfigExistingLoggers();

            return true;
        }

        public bool AddRule(string namePattern, IList<LogEntryType> levels, string target, bool final)
        {
            LoggingRule rule = new LoggingRule(namePattern, LogManager.Configuration.FindTargetByName(target));

            foreach (LogEntryType level in levels)
            {
                rule.EnableLoggingForLevel(LogLevel.FromOrdinal((int)level));
            }
            rule.Final = final;

            LogManager.Configuration.LoggingRules.Add(rule);
            LogManager.ReconfigExistingLoggers();

            return true;
        }

        /// <summary>
        /// Add target based on the provided name and XML configuration
        /// </summary>
        /// <param name="name">Name of the target</param>
        /// <param name="configuration">Provided Target configuration</param>
        public bool AddTarget(string name, XElement configuration)
        {
            bool addTargetSucceeded = false;
            IList<Target> targetList = NLogConfigParser.ParseTargets(configuration);
            // When no target is parsed, the configuration is left untouched and false is returned.
            if (targetList.Count > 0)
            {
                // Only the first parsed target is registered, and under the name passed in rather
                // than its own; any further targets are ignored.
                LogManager.Configuration.AddTarget(name, targetList[0]);
                LogManager.ReconfigExistingLoggers();
                addTargetSucceeded = true;
            }
            return addTargetSucceeded;
        }

        /// <summary>
        /// Add more than one target based on the provided XML configuration
        /// </summary>
        /// <param name="configuration">Provided Target configuration</param>
        public bool AddTargets(XElement configuration)
        {
            IList<Target> targets = NLogConfigParser.ParseTargets(configuration);
            bool addTargetsSucceeded = targets.Count > 0;
            foreach (Target target in targets)
            {
                // Each target is registered under the name from its own XML.
                LogManager.Configuration.AddTarget(target.Name, target);
            }
            // Runs even when no target was parsed; the result is false in that case.
            LogManager.ReconfigExistingLoggers();
            return addTargetsSucceeded;
        }

        public ILogger GetLogger()
        {
           // Frame 1 is the method that called GetLogger, so the logger is named after the
           // caller's declaring type, e.g. a call from Sample.App.Worker.Run yields
           // Sample.App.Worker.
           string name = (new StackFrame(1)).GetMethod().DeclaringType.FullName;
           return new NLogWrapper(name);
        }

        public ILogger GetLogger(string name)
        {
            return new NLogWrapper(name);
        }

        public ILogger GetLogger(Type type)
        {
            // Uses the type's namespace-qualified name, matching what the parameterless overload
            // derives from its caller.
            return new NLogWrapper(type.FullName);
        }
    }
}
