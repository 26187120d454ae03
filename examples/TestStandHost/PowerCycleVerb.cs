using System;
using System.Diagnostics;
using System.Windows.Forms;
using TSPlugin;

namespace TestStandHost
{
    public static partial class Program
    {
        /// <summary>
        /// powercycle [SECONDS] [SOCKETS]: the wait step's part: opens the power-cycle dialog for
        /// socket 1, updates it with the elapsed time until SECONDS have passed, then closes it.
        /// </summary>
        static int PowerCycle(string[] args)
        {
            decimal minimum = args.Length > 1 ? decimal.Parse(args[1]) : 5;
            int sockets = args.Length > 2 ? int.Parse(args[2]) : 2;
            var dialog = new PowerCycleDialog();
            var clock = Stopwatch.StartNew();
            dialog.ShowDialog(0, minimum, sockets, 1);
            Console.WriteLine("opened '{0}'", dialog.Text);
            for (decimal elapsed = 0; elapsed < minimum; elapsed = (decimal)clock.Elapsed.TotalSeconds)
            {
                dialog.UpdateIndicators(Math.Round(elapsed, 1));
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
            dialog.UpdateIndicators(minimum);
            Application.DoEvents();
            dialog.CloseDialog();
            Console.WriteLine("closed after {0:F1} s", clock.Elapsed.TotalSeconds);
            return 0;
        }
    }
}
