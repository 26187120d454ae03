// Stand-in for the TALSADEX servers: hosts the stand-in services with WCF over NetTcp (security
// None) on loopback, one ServiceHost per port with all of that port's endpoints, all sharing one
// Store. Tests start the parts they need on their own ports and dispose the server after.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;

namespace TrsServer
{
    public class StandInServer : IDisposable
    {
        private readonly List<ServiceHost> _hosts = new List<ServiceHost>();

        public Store Store { get; } = new Store();

        public IEnumerable<string> Addresses =>
            _hosts.SelectMany(host => host.Description.Endpoints).Select(endpoint => endpoint.Address.Uri.ToString());

        /// <summary>
        /// EP data service: net.tcp://localhost:port/EPData and /EPStatus.
        /// </summary>
        public void StartEPData(int port)
        {
            var service = new EPDataStandIn(Store);
            Open(service, $"net.tcp://localhost:{port}/",
                (typeof(TALSADEX.Data.Client.EPDataService.EPDataService), "EPData"),
                (typeof(TALSADEX.Data.Client.EPDataService.EPStatus), "EPStatus"));
        }

        /// <summary>
        /// TRS server: net.tcp://localhost:port/TrsServer/TrsService, /PrismService, /Fast and /EPStatus.
        /// </summary>
        public void StartTrs(int port)
        {
            var service = new TrsStandIn(Store);
            Open(service, $"net.tcp://localhost:{port}/TrsServer/",
                (typeof(TALSADEX.TRS.Client.TrsDomainService.ITrsService), "TrsService"),
                (typeof(TALSADEX.TRS.Client.TrsDomainService.IPrismService), "PrismService"),
                (typeof(TALSADEX.TRS.Client.TrsDomainService.IFastService), "Fast"),
                (typeof(TALSADEX.TRS.Client.TrsDomainService.EPStatus), "EPStatus"));
        }

        /// <summary>
        /// Prism service alone: net.tcp://localhost:port/TrsServer/PrismService.
        /// </summary>
        public void StartPrism(int port)
        {
            var service = new TrsStandIn(Store);
            Open(service, $"net.tcp://localhost:{port}/TrsServer/",
                (typeof(TALSADEX.TRS.Client.TrsDomainService.IPrismService), "PrismService"));
        }

        /// <summary>
        /// Local TRS GUI (duplex): net.tcp://localhost:port/EPServer, /EPStatus and /EPOperator.
        /// </summary>
        public void StartGui(int port)
        {
            var service = new GuiStandIn(Store);
            Open(service, $"net.tcp://localhost:{port}/",
                (typeof(TALSADEX.TRS.Client.TRSClient.ITestInfoService), "EPServer"),
                (typeof(TALSADEX.TRS.Client.TRSClient.EPStatus), "EPStatus"),
                (typeof(TALSADEX.TRS.Client.TRSClient.IOperatorInterface), "EPOperator"));
        }

        private void Open(object service, string baseAddress, params (Type contract, string address)[] endpoints)
        {
            var host = new ServiceHost(service, new Uri(baseAddress));
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            var binding = new NetTcpBinding(SecurityMode.None);
            foreach (var endpoint in endpoints)
            {
                // Mono opens one listener per listen address, so all endpoints of a port listen at
                // its base address and are told apart by the address the message is sent to.
                host.AddServiceEndpoint(endpoint.contract, binding, endpoint.address)
                    .ListenUri = new Uri(baseAddress);
            }
            host.Open();
            _hosts.Add(host);

            // Mono's TCP listener loses a connection that comes while its accept loop first arms (it
            // looks at its queue of accepted sockets, then adds the handle the accept callback sets),
            // and the client then waits forever: tests connect at once, so wait until it is armed.
            const BindingFlags fields = BindingFlags.NonPublic | BindingFlags.Instance;
            foreach (object wrapper in host.ChannelDispatchers.Select(dispatcher => dispatcher.Listener))
            {
                object listener = wrapper.GetType().GetField("inner_listener", fields)?.GetValue(wrapper) ?? wrapper;
                var armed = listener.GetType().GetField("accept_handles", fields)?.GetValue(listener) as ICollection;
                for (int waited = 0; armed != null && armed.Count == 0 && waited < 5000; waited += 10)
                    Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            foreach (var host in _hosts)
            {
                try
                {
                    host.Close(TimeSpan.FromSeconds(1));
                }
                catch (Exception)
                {
                    host.Abort();
                }
            }
            _hosts.Clear();
        }
    }
}
