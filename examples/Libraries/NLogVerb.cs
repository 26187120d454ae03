using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NLog.Config;
using Torvitec.Fusion.Logging;
using Torvitec.Logging;

namespace Libraries
{
    public static partial class Program
    {
        /// <summary>
        /// NLogWrapperManager as the FusionLogManager factory: a file target and a rule added at run
        /// time, then a line logged through a logger it hands out. It starts from an empty NLog
        /// configuration (the NLog.config beside the program is the appenders verb's).
        /// </summary>
        static int NLogLines(string[] args)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fusion.log");
            NLog.LogManager.Configuration = new LoggingConfiguration();
            FusionLogManager.Current = new NLogWrapperManager();
            FusionLogManager.Current.AddTarget("fusion",
                XElement.Parse("<target name='fusion' type='File' fileName='${basedir}/fusion.log' layout='${longdate} ${level} ${logger} ${message}'/>"));
            FusionLogManager.Current.AddRule("Libraries.*", LogEntryType.Info, "fusion");

            FusionLogManager.Current.GetLogger("Libraries.NLog").Info("hello from {0}", "NLogWrapperManager");
            Console.WriteLine("{0}: {1}", file, File.ReadLines(file).Last());
            return 0;
        }
    }
}
