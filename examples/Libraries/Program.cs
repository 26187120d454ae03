/*
 * Dispatches on the first command-line argument to one verb method per library. A missing or
 * unknown verb prints the usage line and returns 2. ProvideWindowsFile places a shipped
 * configuration file under the Windows path a library reads, and it does so before that library is
 * used. The other verbs read their own inputs from the remaining arguments.
 */
using System;
using System.Diagnostics;
using System.IO;
using COI.ProjectSettings;
using Torvitec.Common.Logger;
using Torvitec.Framework;
using Torvitec.Logging;

namespace Libraries
{
    /// <summary>
    /// Shows how a caller uses each library: one verb per library.
    /// </summary>
    public static partial class Program
    {
        public static int Main(string[] args)
        {
            string verb = args.Length > 0 ? args[0] : "";
            // A missing first argument becomes the empty string, which falls through to the
            // default case.
            switch (verb)
            {
                case "units": return Units(args);
                case "log": return LogLines(args);
                case "settings": return Settings(args);
                case "appenders": return Appenders(args);
                case "data": return Data(args);
                case "trs": return Trs(args);
                case "nlog": return NLogLines(args);
                default:
                    Console.WriteLine("usage: Libraries.exe units VALUE FROM TO | log MESSAGE | settings FOLDER | appenders MESSAGE | data [ADDRESS] | trs [ADDRESS_PREFIX] | nlog");
                    return 2;
            }
        }

        /// <summary>
        /// The libraries read their configuration from Windows paths. Mono takes such a path as one
        /// file name in the working directory, so the file shipped beside the program is put there
        /// under that name.
        /// </summary>
        static void ProvideWindowsFile(string windowsPath, string shippedFile)
        {
            // The copy runs only when nothing exists at that path yet, so a file already there is
            // left untouched.
            if (!File.Exists(windowsPath))
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, shippedFile), windowsPath);
            }
        }

        static int Units(string[] args)
        {
            // args[1] to args[3] must all be present. double.Parse uses the current culture to
            // read the value.
            var value = new UnitizedValue(double.Parse(args[1]), args[2]);
            Console.WriteLine("{0} {1} = {2} {3}", args[1], args[2], value.GetValueAs(args[3]), args[3]);
            return 0;
        }

        static int LogLines(string[] args)
        {
            string message = args.Length > 1 ? args[1] : "hello";
            ProvideWindowsFile(@"C:\ProgramData\Torvitec\Common\Logging.config", "Logging.config");
            Log<Options>.Info(message);
            Log.Info(message);
            Console.WriteLine("log4net wrote '{0}' to Torvitec.Common.log", message);

            // The console listener is added only around the FusionLogManager call, so Trace output
            // from that one call reaches the console.
            var listener = new ConsoleTraceListener();
            Trace.Listeners.Add(listener);
            FusionLogManager.Current.GetLogger("Libraries").Info(message);
            Trace.Listeners.Remove(listener);
            return 0;
        }

        static int Settings(string[] args)
        {
            Directory.CreateDirectory(args[1]);
            // Save and Load both run with the working directory set to the given folder. Indexing
            // ProjectSettingsList[0] requires a new list object to hold at least one entry.
            Environment.CurrentDirectory = args[1];
            var list = new ProjectSettingsListObject();
            list.ProjectSettingsList[0].MenuTitle = "Example Project";
            list.ProjectSettingsList[0].DatabaseName = "EPData";
            list.Save();

            var loaded = new ProjectSettingsListObject();
            loaded.Load();
            foreach (ProjectSettings project in loaded.ProjectSettingsList)
            {
                Console.WriteLine("{0}: database {1}", project.MenuTitle, project.DatabaseName);
            }
            return 0;
        }

        /// <summary>
        /// Serves only as the type argument in Log&lt;Options&gt;.
        /// </summary>
        class Options
        {
        }
    }
}
