/*
 * Exposes a WCF service over net.tcp on the local machine. A test sequence uses it to report
 * socket status, register or clear TestStand sequence contexts, set the power flag and show the
 * UI. Every operation resolves PowerViewModel from the service locator on each call and forwards
 * to it, so the service keeps no state of its own. PowerMonitorServiceHost.Start must succeed
 * before clients can connect, and Stop aborts the host.
 */
using Torvitec.Common;
using Torvitec.Common.Logger;

using System;
using System.ServiceModel;

using PowerMonitorApp.ViewModel;

namespace PowerMonitorService
{
    using CommonServiceLocator;

    /// <summary>
    /// Serializable so it can be passed as the UpdateSocket parameter between the client and this
    /// service.
    /// </summary>
    [Serializable]
    public struct Socket
    {
        public int    SocketId      { get; set; }
        public string PartNumber    { get; set; }
        public string SerialNumber  { get; set; }
        public string PowerTime     { get; set; }
        public bool   PowerOn       { get; set; }
    }

    public class PowerMonitorService : IPowerMonitorService
    {

        /// <summary>
        /// Looked up on every access rather than cached, so each call reaches whatever instance the
        /// locator currently returns.
        /// </summary>
        public PowerViewModel MainVM
        {
            get { return ServiceLocator.Current.GetInstance<PowerViewModel>(); }
        }

        public bool UpdateSocket(Socket data)
        {
            return MainVM.SocketHandler(data);
        }

        public bool ClearSocketTable()
        {            
            return MainVM.ClearSocketTable();
        }

        public bool SetSequenceContext(NationalInstruments.TestStand.Interop.API.SequenceContext sequenceContext)
        {            
            return MainVM.SetSequenceContext(sequenceContext);
        }

        public void ClearSequenceContext()
        {
            MainVM.ClearSequenceContext();
        }

        public void SetPowerOnFlag(bool isOn)
        {
            MainVM.IsPowerOn = isOn;
        }

        public void ShowUI()
        {
            MainVM.ShowUI();
        }
    }

    public class PowerMonitorServiceHost : IPowerMonitorServiceHost
    {
        private ServiceHost _host;
       
        public void Start()
        {
            try
            {                                
                // The endpoint uses NetTcpBinding with SecurityMode.None on localhost port 7731,
                // and clients must use the same binding and address.
                _host = new ServiceHost(typeof(PowerMonitorService));

                System.ServiceModel.NetTcpBinding winBinding = new NetTcpBinding(SecurityMode.None);

                _host.AddServiceEndpoint(typeof(IPowerMonitorService), winBinding, "net.tcp://localhost:7731/PowerMonitorService");                

                _host.Open();
            }
            catch (Exception ex)
            {
                // Abort releases a host that was created but failed to open, and the null check
                // covers a constructor that threw before _host was assigned.
                _host?.Abort();

                ShowError($"error launching Power Monitor Service host {ex}");
            }
        }

        // Kept out of Start, so Start loads where PresentationFramework is missing (Mono).
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void ShowError(string message)
        {
            System.Windows.MessageBox.Show(message);
        }

        public void Stop()
        {
            _host?.Abort();            
        }
    }
}
