 /*
  * Builds service proxies for derived clients from one constructor string, which is either an
  * endpoint configuration name or a base URI. The constructor classifies the string once. Each
  * factory then either appends a service suffix to the URI and uses an unsecured TCP binding with
  * a "localhost" DNS identity, or passes the string through as a configuration name.
  */
 using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Binding = System.ServiceModel.Channels.Binding;

namespace TALSADEX.TRS.Client
{
    public abstract class EptsClientBase
    {
        protected string NameOrAddress { get; }
        protected bool IsAddress { get; }

        protected EptsClientBase(string nameOrAddress)
        {
            NameOrAddress = nameOrAddress;
            // Any string containing "://" counts as an address; a null argument makes Contains
            // throw here, so the client cannot be built.
            IsAddress = ContainsAddress(nameOrAddress);
        }

        private static bool ContainsAddress(string data) { return data.Contains("://"); }

        protected TrsDomainService.TrsServiceClient GetTrsServiceClient()
        {
            if (IsAddress)
            {
                return new TrsDomainService.TrsServiceClient(
                    new NetTcpBinding(SecurityMode.None),
                    new EndpointAddress(
                        new Uri($"{NameOrAddress}TrsService"),
                        EndpointIdentity.CreateDnsIdentity("localhost"),
                        new AddressHeaderCollection()));
            }
            // Without a scheme separator the string is looked up as an endpoint configuration
            // name.
            return new TrsDomainService.TrsServiceClient(NameOrAddress);
        }

        protected TrsDomainService.PrismServiceClient GetPrismServiceClient()
        {
            if (IsAddress)
            {
                return new TrsDomainService.PrismServiceClient(
                    new NetTcpBinding(SecurityMode.None),
                    new EndpointAddress(
                        new Uri($"{NameOrAddress}PrismService"),
                        EndpointIdentity.CreateDnsIdentity("localhost"),
                        new AddressHeaderCollection()));
            }
            return new TrsDomainService.PrismServiceClient(NameOrAddress);
        }
    }
}
