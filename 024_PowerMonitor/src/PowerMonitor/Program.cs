using System;
using System.Threading;

using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

using PowerMonitorApp.ViewModel;
using PowerMonitorService;

namespace PowerMonitor
{
    /// <summary>
    /// Start of the Power Monitor where the WPF App can't run: registers the view model, hosts
    /// the service and runs until Ctrl+C or a signal stops the process.
    /// </summary>
    public static class Program
    {
        static void Main()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            SimpleIoc.Default.Register<PowerViewModel>();

            var host = new PowerMonitorServiceHost();
            host.Start();
            Console.WriteLine("Power Monitor service on net.tcp://localhost:7731/PowerMonitorService, Ctrl+C stops it");

            var stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };
            stopped.WaitOne();

            host.Stop();
        }
    }
}
