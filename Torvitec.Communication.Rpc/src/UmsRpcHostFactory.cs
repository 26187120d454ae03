using System;
using System.ComponentModel.Composition;
using Torvitec.Communication;

namespace Torvitec.Communication.Rpc
{
    /// <summary>
    /// Provides a factory to produce RPC host instances using the Ums communications methods
    /// </summary>
    [Export(typeof(IUmsRpcHostFactory))]
    public class UmsRpcHostFactory : IUmsRpcHostFactory
    {
        private IUmsFactory _umsFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="UmsRpcHostFactory"/> class.
        /// </summary>
        /// <param name="umsFactory">The ums factory.</param>
        [ImportingConstructor]
        public UmsRpcHostFactory(IUmsFactory umsFactory)
        {
            // The factory may be null here. GetHost(IUms) still works, but the overloads that take
            // connection details throw InvalidOperationException.
            _umsFactory = umsFactory;
        }

        #region IUmsRpcHostFactory Members

        /// <summary>
        /// Gets the host.
        /// </summary>
        /// <param name="name">The service name.</param>
        /// <param name="hostName">The host IP to listen on.</param>
        /// <param name="hostPort">The host port to listen on.</param>
        /// <param name="mediaType">The media type the host should use to communication [file, http, rtp].</param>
        /// <param name="serializerType">The serializer type.</param>
        /// <returns></returns>
        public IUmsRpcHost GetHost(string name, string hostName, string hostPort, string mediaType, string serializerType)
        {
            if (_umsFactory == null)
                throw new InvalidOperationException("Cannot create a UMS instance without a factory");

            // Hosts always ask for a ServerHost instance, the listening side, while the client
            // factory asks for ServerClient.
            return GetHost(_umsFactory.GetInstance(name, hostName, hostPort, UmsInstanceType.ServerHost, mediaType, serializerType));
        }

        /// <summary>
        /// Gets the host.
        /// </summary>
        /// <param name="name">The service name.</param>
        /// <param name="hostName">The host IP to listen on.</param>
        /// <param name="hostPort">The host port to listen on.</param>
        /// <param name="mediaType">The media type the host should use to communication [file, http, rtp].</param>
        /// <returns></returns>
        public IUmsRpcHost GetHost(string name, string hostName, string hostPort, string mediaType)
        {
            if (_umsFactory == null) 
                throw new InvalidOperationException("Cannot create a UMS instance without a factory");

            // The media type is passed on and the serializer type is left to the IUmsFactory
            // overload.
            return GetHost(_umsFactory.GetInstance(name, hostName, hostPort, UmsInstanceType.ServerHost, mediaType));
        }

        /// <summary>
        /// Gets the host.
        /// </summary>
        /// <param name="name">The service name.</param>
        /// <param name="hostName">The host IP to listen on.</param>
        /// <param name="hostPort">The host port to listen on.</param>
        /// <returns></returns>
        public IUmsRpcHost GetHost(string name, string hostName, string hostPort)
        {
            if (_umsFactory == null)
                throw new InvalidOperationException("Cannot create a UMS instance without a factory");

            // Media type and serializer type are both left to the IUmsFactory overload.
            return GetHost(_umsFactory.GetInstance(name, hostName, hostPort, UmsInstanceType.ServerHost));
        }

        /// <summary>
        /// Gets the host.
        /// </summary>
        /// <param name="umsInstance">The ums instance.</param>
        /// <returns></returns>
        public IUmsRpcHost GetHost(IUms umsInstance)
        {
            // The host is built around the caller's UMS instance as given.
            return new UmsRpcHost(umsInstance);
        }

        #endregion
    }
}
