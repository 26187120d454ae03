/*
 * Turns a fragment of NLog XML into live NLog objects by wrapping the selected logger or target
 * elements in a fresh nlog document, saving it to a temporary file and letting
 * XmlLoggingConfiguration load that file. ParseRules and ParseTargets follow the same path: check
 * the root name, build an empty nlog document with a rules or targets section, copy the matching
 * elements in, trace the generated XML, load it, collect the result and delete the file.
 * ParseRules also carries any targets blocks along so the loaded rules can resolve their targets
 * by name.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NLog.Config;
using NLog.Targets;

namespace Torvitec.Fusion.Logging
{
    class NLogConfigParser
    {
        /// <summary>
        /// Compares only the local name, ignoring namespace and case, so &lt;Rules&gt; passes for
        /// "rules"; if none match it throws, e.g. &lt;logging&gt; checked against configuration and
        /// nlog gives "Expected element name 'configuration|nlog', actual: 'logging'.".
        /// </summary>
        private static void AssertName(XElement element, params string[] acceptedNames)
        {
            foreach (string acceptedName in acceptedNames)
            {
                if (element.Name.LocalName.Equals(acceptedName, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
            }

            throw new InvalidOperationException("Assertion failed. Expected element name '" + string.Join("|", acceptedNames) +
                                                "', actual: '" + element.Name.LocalName + "'.");
        }

        /// <summary>
        /// Builds a document with a UTF-8 declaration and an empty nlog root, and returns the root
        /// rather than the document; callers reach the document again through its Document property
        /// when saving.
        /// </summary>
        private static XElement CreateNlogDocument()
        {
            XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", ""));
            XElement root = new XElement("nlog");
            doc.AddFirst(root);
            return root;
        }

        /// <summary>
        /// Returns the inner rules element, so callers add logger elements straight into
        /// nlog/rules.
        /// </summary>
        private static XElement CreateRulesDocument()
        {
            XElement root = CreateNlogDocument();
            XElement rules = new XElement("rules");
            root.Add(rules);
            return rules;
        }

        /// <summary>
        /// Same shape as the rules document, but returns nlog/targets, where target elements are
        /// added.
        /// </summary>
        private static XElement CreateTargetsDocument()
        {
            XElement root = CreateNlogDocument();
            XElement rules = new XElement("targets");
            root.Add(rules);
            return rules;
        }

        /// <summary>
        /// An attribute that is present but empty yields the empty string, not the default.
        /// </summary>
        private static string GetOptionalAttribute(XElement element, string attributeName, string defaultValue)
        {
            if (element.Attribute(attributeName) == null)
            {
                return defaultValue;
            }

            return element.Attribute(attributeName).Value;
        }

        /// <summary>
        /// Throws ConfigurationErrorsException naming the attribute and element when it is absent,
        /// e.g. "Expected name on &lt;target /&gt;".
        /// </summary>
        private static string GetRequiredAttribute(XElement element, string attributeName)
        {
            string tempAttribute = GetOptionalAttribute(element, attributeName, null);

            if (tempAttribute == null)
            {
                throw new ConfigurationErrorsException("Expected " + attributeName + " on <" + element.Name.LocalName + " />");
            }

            return tempAttribute;
        }

        /// <summary>
        /// Accepts a whole configuration, an nlog element, a rules block or one logger, and returns
        /// the rules NLog builds from the loggers found there.
        /// </summary>
        public static IList<LoggingRule> ParseRules(XElement configuration)
        {
            // Rules are gathered in a set under default equality before being returned as a list.
            HashSet<LoggingRule> loggingRules = new HashSet<LoggingRule>();
            const string ELEMENT_NAME_CONFIGURATION = "configuration";
            const string ELEMENT_NAME_NLOG = "nlog";
            const string ELEMENT_NAME_RULES = "rules";
            const string ELEMENT_NAME_LOGGER = "logger";
            const string ELEMENT_NAME_TARGETS = "targets";

            AssertName(configuration, ELEMENT_NAME_CONFIGURATION, ELEMENT_NAME_NLOG, ELEMENT_NAME_RULES, ELEMENT_NAME_LOGGER);

            // GetTempFileName creates an empty file on disk; the save below overwrites it, and it
            // is removed once NLog has read it.
            string tempFilePath = Path.GetTempFileName();

            XElement ruleDoc = CreateRulesDocument();

            // Rules find their targets by name, so any targets given with them go along.
            ruleDoc.AddBeforeSelf(configuration.Descendants(ELEMENT_NAME_TARGETS));

            // An element with no children can only be a single logger; any other childless element
            // fails the second check. Elements() matches names exactly, so only lowercase logger
            // elements are copied, whether direct children or inside a nested rules block.
            if (!configuration.HasElements)
            {
                AssertName(configuration, ELEMENT_NAME_LOGGER);
                ruleDoc.Add(configuration);
            }
            else
            {
                // Example: for
                // <configuration><nlog><rules><logger/></rules></nlog></configuration> the first
                // part finds nothing and the second finds the logger; for a <rules> root the
                // direct children are found, and Descendants, which excludes the root itself, only
                // adds loggers from deeper rules blocks.
                foreach (XElement rule in configuration.Elements(ELEMENT_NAME_LOGGER).Concat(configuration.Descendants(ELEMENT_NAME_RULES).Elements(ELEMENT_NAME_LOGGER)))
                {
                    ruleDoc.Add(rule);
                }
            }

            // Writes the generated XML to the trace listeners so the exact document NLog will load
            // can be inspected.
            System.Diagnostics.Trace.WriteLine(ruleDoc.Document.ToString());

            ruleDoc.Document.Save(tempFilePath);

            // NLog reads and parses the saved file here, building the rules together with the
            // targets carried along.
            XmlLoggingConfiguration tempConfig = new XmlLoggingConfiguration(tempFilePath);

            foreach (LoggingRule rule in tempConfig.LoggingRules)
            {
                loggingRules.Add(rule);
            }

            // The file is deleted only after the loaded objects have been copied out.
            File.Delete(tempFilePath);

            return loggingRules.ToList();
        }

        /// <summary>
        /// Mirror of ParseRules for targets: accepts a configuration, nlog, targets or single
        /// target element and returns the targets the loaded document declares.
        /// </summary>
        public static IList<Target> ParseTargets(XElement configuration)
        {
            HashSet<Target> targets = new HashSet<Target>();
            const string ELEMENT_NAME_CONFIGURATION = "configuration";
            const string ELEMENT_NAME_NLOG = "nlog";
            const string ELEMENT_NAME_TARGETS = "targets";
            const string ELEMENT_NAME_TARGET = "target";

            AssertName(configuration, ELEMENT_NAME_CONFIGURATION, ELEMENT_NAME_NLOG, ELEMENT_NAME_TARGETS, ELEMENT_NAME_TARGET);

            string tempFilePath = Path.GetTempFileName();

            XElement targetDoc = CreateTargetsDocument();

            // A childless element must itself be a target. With children, the direct target
            // children and the target children of any nested targets block are taken.
            if (!configuration.HasElements)
            {
                AssertName(configuration, ELEMENT_NAME_TARGET);
                targetDoc.Add(configuration);
            }
            else
            {
                // As with rules, Elements matches target names exactly and case-sensitively, and
                // Descendants of a targets root skips the root, so its direct children come only
                // from the first part.
                foreach (XElement target in configuration.Elements(ELEMENT_NAME_TARGET).Concat(configuration.Descendants(ELEMENT_NAME_TARGETS).Elements(ELEMENT_NAME_TARGET)))
                {
                    targetDoc.Add(target);
                }
            }

            System.Diagnostics.Trace.WriteLine(targetDoc.Document.ToString());

            targetDoc.Document.Save(tempFilePath);

            XmlLoggingConfiguration tempConfig = new XmlLoggingConfiguration(tempFilePath);

            // Only ConfiguredNamedTargets are collected, so the result is the set of targets NLog
            // registered by name in the loaded file.
            foreach (Target target in tempConfig.ConfiguredNamedTargets)
            {
                targets.Add(target);
            }

            File.Delete(tempFilePath);

            return targets.ToList();
        }
    }
}
