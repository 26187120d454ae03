using System;
using System.Runtime.CompilerServices;
using System.Threading;

using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

using PowerMonitorApp.ViewModel;
using PowerMonitorService;

namespace PowerMonitor
{
    /// <summary>
    /// Start of the Power Monitor: registers the view model, hosts the service and runs the WPF
    /// App until its window closes; under Mono, where WPF can't run, until Ctrl+C or a signal
    /// stops the process.
    /// </summary>
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            SimpleIoc.Default.Register<PowerViewModel>();

            var host = new PowerMonitorServiceHost();
            host.Start();
            Console.WriteLine("Power Monitor service on net.tcp://localhost:7731/PowerMonitorService, Ctrl+C stops it");

            if (Type.GetType("Mono.Runtime") == null)
            {
                RunApp();
            }
            else
            {
                var stopped = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };
                stopped.WaitOne();
            }

            host.Stop();
        }

        // Kept out of Main, so Main loads where PresentationFramework is missing (Mono).
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RunApp()
        {
            var app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
