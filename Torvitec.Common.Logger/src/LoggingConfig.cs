/*
 * Edits the shared log4net XML configuration file on disk. Each public method loads the file,
 * finds the log4net/root element, changes or adds one child of it, and saves. The static field
 * below configures log4net from the same file and watches it, so saved edits are picked up by the
 * running logging setup. Failures are shown to the user in a message box rather than thrown, so
 * callers get no signal that an edit did not happen.
 */
using log4net.Core;
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using Torvitec.Common;
using log4net;
using log4net.Config;
using System.Linq;

namespace Torvitec.Common.Logger
{
    /// <summary>
    /// Class for the logging configuration
    /// </summary>
    public class LoggingConfig
    {
        const string LoggingConfigFile = @"C:\ProgramData\Torvitec\Common\Logging.config";
        const string AppenderNodeRef = "appender-ref";
        const string AppenderRef = "ref";
        const string LevelNode = "level";
        /// <summary>
        /// Comma-joined list used by SetLogLevel for a substring test, not split into separate
        /// entries.
        /// </summary>
        const string LogLevels = "ALL,DEBUG,INFO,WARN,ERROR,FATAL,OFF";
        /// <summary>
        /// Runs when the class is first used. ConfigureAndWatch applies the file and keeps watching
        /// it, which is why the methods below only need to save the file for a change to take
        /// effect.
        /// </summary>
        private static ICollection _collection = XmlConfigurator.ConfigureAndWatch(new FileInfo(LoggingConfigFile));
        
        /// <summary>
        /// Gets the collection.
        /// </summary>
        /// <value>The collection.</value>
        public static ICollection Collection
        {
            get
            {
                // Returns the configuration messages log4net produced when the static field was
                // initialised.
                return _collection;
            }
            private set {
                _collection = value;
            }
        }

        /// <summary>
        /// Sets the log level.
        /// </summary>
        /// <param name="level">The level.</param>
        public static void SetLogLevel(string level)
        {
            // The test is case-insensitive for the argument: "info" becomes "INFO", which is
            // found, but the value written later is still "info". This check sits outside the try
            // block, so a null level throws to the caller instead of showing a message box.
            if (!LogLevels.Contains(level.ToUpper()))
            {
                MessageBox.Show("Level, " + level + ", not valid. Level must be one of these: " + LogLevels);
                return;
            }

            try
            {
                XmlDocument xmlDocument = new XmlDocument();

                // A missing or unreadable file ends the method with a message box; nothing is
                // created.
                if (File.Exists(LoggingConfigFile))
                {
                  xmlDocument.Load(LoggingConfigFile);  
                }
                else
                {
                    MessageBox.Show("File, " + LoggingConfigFile + ", is missing or user does not have permission to open file.");
                    return;
                }

                // Every method depends on this path. A file whose top element is not log4net, or
                // that has no root under it, is left unchanged.
                XmlNode root = xmlDocument.SelectSingleNode("log4net/root");
                if (root == null)
                {
                    MessageBox.Show("'log4net/root' node not found in " + LoggingConfigFile);
                    return;
                }

                XmlElement newNode = null;
                // Only element children are examined; comments and text nodes are skipped.
                foreach (XmlElement node in root.ChildNodes.OfType<XmlElement>())
                {
                    // Matches the first element child whose whole markup text contains "level",
                    // not only a level element.
                    if (node.OuterXml.Contains(LevelNode))
                    {
                        newNode = node;
                        break;
                    }
                }

                // With no match, a new <level value="..."/> element is appended. Otherwise the
                // value attribute of the matched element is overwritten in place. Both branches
                // save the file.
                if (newNode == null)
                {
                    newNode = xmlDocument.CreateElement(LevelNode);
                    newNode.SetAttribute("value", level);
                    root.AppendChild(newNode);
                    xmlDocument.Save(LoggingConfigFile);
                }
                else
                {
                    newNode.SetAttribute("value", level);
                    xmlDocument.Save(LoggingConfigFile);
                }
                
            }
            catch (Exception e)
            {
                // Load, save and XPath errors all end up here; the file is not changed unless Save
                // already succeeded.
                MessageBox.Show(String.Format("{0}", e));
            }
        }

        /// <summary>
        /// Removes the appender.
        /// </summary>
        /// <param name="appenderName">Name of the appender.</param>
        public static void RemoveAppender(string appenderName)
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();

                if (File.Exists(LoggingConfigFile))
                {
                    xmlDocument.Load(LoggingConfigFile);
                }
                else
                {
                    MessageBox.Show("File, " + LoggingConfigFile + ", is missing or user does not have permission to open file.");
                    return;
                }

                XmlNode root = xmlDocument.SelectSingleNode("log4net/root");
                if (root == null)
                {
                    MessageBox.Show("'log4net/root' node not found in " + LoggingConfigFile);
                    return;
                }

                XmlNode removeMe = null;
                // Only the first matching appender-ref is removed; any duplicates remain.
                foreach (XmlNode node in root.ChildNodes)
                {
                    // Only an appender-ref element whose ref attribute equals the name is removed.
                    if (node is XmlElement && node.Name == AppenderNodeRef && ((XmlElement)node).GetAttribute(AppenderRef) == appenderName)
                    {
                        removeMe = node;
                        break;
                    }
                }

                // If nothing matched, the file is not rewritten.
                if (removeMe != null)
                {
                    root.RemoveChild(removeMe);
                    xmlDocument.Save(LoggingConfigFile);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(String.Format("{0}", e));
            }
        }

        /// <summary>
        /// Adds the appender.
        /// </summary>
        /// <param name="appenderName">Name of the appender.</param>
        public static void AddAppender(string appenderName)
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();

                if (File.Exists(LoggingConfigFile))
                {
                    xmlDocument.Load(LoggingConfigFile);
                }
                else
                {
                    MessageBox.Show("File, " + LoggingConfigFile + ", is missing or user does not have permission to open file.");
                    return;
                }

                XmlNode root = xmlDocument.SelectSingleNode("log4net/root");
                if (root == null)
                {
                    MessageBox.Show("'log4net/root' node not found in " + LoggingConfigFile);
                    return;
                }

                XmlElement newNode = null;
                foreach(XmlElement node in root.ChildNodes.OfType<XmlElement>())
                {
                    // An appender counts as present if its name appears anywhere in a child
                    // element's markup, not only in a ref attribute.
                    if (node.OuterXml.Contains(appenderName))
                    {
                        newNode = node;
                        break;
                    }
                }

                // The file is saved only when a new appender-ref is appended; an existing match
                // leaves it untouched.
                if (newNode == null)
                {
                    newNode = xmlDocument.CreateElement(AppenderNodeRef);
                    newNode.SetAttribute(AppenderRef, appenderName);
                    root.AppendChild(newNode);
                    xmlDocument.Save(LoggingConfigFile);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(String.Format("{0}", e));
            }

        }
    }
}
