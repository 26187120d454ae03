using System;
using System.Windows;
using System.Windows.Data;

using CommonServiceLocator;

using PowerMonitorApp.ViewModel;

namespace PowerMonitor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml: one read-only row per socket of the view model the
    /// service updates; the plug-in's ShowUI brings it to front.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            var viewModel = ServiceLocator.Current.GetInstance<PowerViewModel>();
            // The service adds and clears rows on its own threads, under the view model's lock.
            BindingOperations.EnableCollectionSynchronization(viewModel.Sockets, viewModel.SocketsLock);
            viewModel.ShowUIRequested += (sender, e) => Dispatcher.BeginInvoke(new Action(() => { Show(); Activate(); }));
            DataContext = viewModel;
        }
    }
}
