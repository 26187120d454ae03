/*
 * Describes instruments for remote callers and declares the host contract that lists them. Each
 * descriptor pairs an instrument name with its interface names, and the host returns descriptors
 * through two UMS commands, as a collection or an array, while other members register RPC hosts.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torvitec.Communication;
using Torvitec.Communication.Rpc;

namespace Torvitec.Instruments
{
#region RpcInstrumentDescriptor and RpcInstrumentManagerHost

    [DataContract]
    public class RpcInstrumentDescriptor
    {
        #region Constructor

        public RpcInstrumentDescriptor(string name, ICollection<string> types)
        {
            // Copies the names into a new list, so later changes to the caller's collection don't
            // show here; a null collection throws ArgumentNullException.
            InstrumentInterfaces = new List<string>(types);
            InstrumentName = name;
        }
        #endregion

        [DataMember]
        public ICollection<string> InstrumentInterfaces { get; private set; }

        [DataMember]
        public string InstrumentName { get; private set; }
    }

    public interface IRpcInstrumentManagerHost : IInstrumentManager
    {
        [UmsCommand("IRpcInstrumentManagerHost.EnumRpcInstruments")]
        ICollection<RpcInstrumentDescriptor> EnumRpcInstruments();

        [UmsCommand("IRpcInstrumentManagerHost.EnumRpcInstrumentsArray")]
        RpcInstrumentDescriptor[] EnumRpcInstrumentsArray();

        void AddRpcHost(IUmsRpcHost host);

        void AddRpcHosts(ICollection<IUmsRpcHost> hosts);

        void AddRpcHosts(params IUmsRpcHost[] hosts);
    }

#endregion
}
