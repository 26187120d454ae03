using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Torvitec.Communication;
using Castle.DynamicProxy;
using Torvitec.Logging;

namespace Torvitec.Communication.Rpc
{
    /// <summary>
    /// Provides a factory to produce client instances using the Ums communication methods
    /// </summary>
    [Export(typeof(IUmsClientFactory))]
    public class UmsClientFactory : IUmsClientFactory
    {
        private IUmsFactory _umsFactory;
        /// <summary>
        /// The logger starts as whatever GetLogger returns during static initialisation and follows
        /// later FusionLogManager Changed events.
        /// </summary>
        private static ILogger _logger = GetLogger();

        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <returns></returns>
        private static ILogger GetLogger()
        {
            FusionLogManager.Changed += fusionLogFactory => _logger = fusionLogFactory.GetLogger();
            return _logger;
        }

        /// <summary>
        /// One proxy generator serves every typed-by-Type client made by this factory instance, so
        /// the proxy types it builds can be reused between calls.
        /// </summary>
        ProxyGenerator _proxyGen = new ProxyGenerator();

        /// <summary>
        /// Initializes a new instance of the <see cref="UmsClientFactory"/> class.
        /// </summary>
        /// <param name="umsFactory">The ums factory.</param>
        [ImportingConstructor]
        public UmsClientFactory(IUmsFactory umsFactory)
        {
            // The factory may be null here. The overloads that take an IUms still work, but every
            // overload that builds its own UMS instance throws InvalidOperationException.
            _umsFactory = umsFactory;
        }

        #region IUmsClientFactory<T> Members

        /// <summary>
        /// Gets the client.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="umsInstance">The ums instance.</param>
        /// <returns></returns>
        public IUmsClient<T> GetClient<T>(IUms umsInstance) where T : class
        {
            // This wraps the caller's UMS instance as given; this factory creates it only in the
            // overloads that take connection details.
            return new UmsClient<T>(umsInstance);
        }

        #endregion

        #region IUSmClientFactory<T> Members

        /// <summary>
        /// Gets the client.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name">The name.</param>
        /// <param name="hostName">Name of the host.</param>
        /// <param name="hostPort">The host port.</param>
        /// <param name="mediaType">Type of the media.</param>
        /// <param name="serializerType">Type of the serializer.</param>
        /// <returns></returns>
        public IUmsClient<T> GetClient<T>(string name, string hostName, string hostPort, string mediaType, string serializerType) where T : class
        {
            // Every overload taking connection details asks for a ServerClient instance, so
            // clients always use the client side of the messaging layer.
            if (_umsFactory == null)
                throw new InvalidOperationException("Cannot create a UMS instance without a factory");

            // The overloads without a media type or serializer type leave those to the IUmsFactory
            // overload that is called.
            return GetClient<T>(_umsFactory.GetInstance(name, hostName, hostPort, UmsInstanceType.ServerClient,
                                                                     mediaType, serializerType));
        }

        /// <summary>
        /// Gets the client.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name">The name.</param>
        /// <param name="hostName">Name of the host.</param>
        /// <param name="hostPort">The host port.</param>
        /// <param name="mediaType">Type of the media.</param>
        /// <returns></returns>
        public IUmsClient<T> GetClient<T>(string name, string hostName, string hostPort, string mediaType) where T : class
        {
            if (_umsFactory == null)
                throw new InvalidOperationException("Cannot create a UMS instance without a factory");

            return GetClient<T>(_umsFactory.GetInstance(name, hostName, hostPort, UmsInstanceType.ServerClient, mediaType));
        }

        /// <summary>
        /// Gets the client.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name">The name.</param>
        /// <param name="hostName">Name of the host.</param>
        /// <param name="hostPort">The host port.</param>
        /// <returns></returns>
        public IUmsClient<T> GetClient<T>(string name, string hostName, string hostPort) where T : class
        {
            if (_umsFactory == null)
                throw new InvalidOperationException("Cannot create a UMS instance without a factory");

            return GetClient<T>(_umsFactory.GetInstance(name, hostName, hostPort, UmsInstanceType.ServerClient));
        }

        #endregion

        #region IUmsClientFactory Members

        /// <summary>
        /// Gets the client.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="hostName">Name of the host.</param>
        /// <param name="hostPort">The host port.</param>
        /// <param name="mediaType">Type of the media.</param>
        /// <param name="serializerType">Type of the serializer.</param>
        /// <returns></returns>
        public IUmsClient GetClient(string name, string hostName, string hostPort, string mediaType, string serializerType)
        {
            if (_umsFactory == null)
                throw new InvalidOperationException("Cannot create a UMS instance without a factory");

            return GetClient(_umsFactory.GetInstance(name, hostName, hostPort, UmsInstanceType.ServerClient,
                                                              mediaType, serializerType));
        }

        /// <summary>
        /// Gets the client.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="hostName">Name of the host.</param>
        /// <param name="hostPort">The host port.</param>
        /// <param name="mediaType">Type of the media.</param>
        /// <returns></returns>
        public IUmsClient GetClient(string name, string hostName, string hostPort, string mediaType)
        {
            if (_umsFactory == null)
                throw new InvalidOperationException("Cannot create a UMS instance without a factory");

            return GetClient(_umsFactory.GetInstance(name, hostName, hostPort, UmsInstanceType.ServerClient, mediaType));
        }

        /// <summary>
        /// Gets the client.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="hostName">Name of the host.</param>
        /// <param name="hostPort">The host port.</param>
        /// <returns></returns>
        public IUmsClient GetClient(string name, string hostName, string hostPort)
        {
            if (_umsFactory == null)
                throw new InvalidOperationException("Cannot create a UMS instance without a factory");

            return GetClient(_umsFactory.GetInstance(name, hostName, hostPort, UmsInstanceType.ServerClient));
        }

        /// <summary>
        /// Gets the client.
        /// </summary>
        /// <param name="umsInstance">The ums instance.</param>
        /// <returns></returns>
        public IUmsClient GetClient(IUms umsInstance)
        {
            // This returns an untyped client for calls named at run time, with no interface proxy.
            return new UmsDynamicClient(umsInstance);
        }

        /// <summary>
        /// Gets the client.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="name">The name.</param>
        /// <param name="hostName">Name of the host.</param>
        /// <param name="hostPort">The host port.</param>
        /// <param name="mediaType">Type of the media.</param>
        /// <param name="serializerType">Type of the serializer.</param>
        /// <returns></returns>
        public IUmsClient GetClient(Type type, string name, string hostName, string hostPort, string mediaType, string serializerType)
        {
            if (_umsFactory == null)
                throw new InvalidOperationException("Cannot create a UMS instance without a factory");

            return GetClient(type, _umsFactory.GetInstance(name, hostName, hostPort, UmsInstanceType.ServerClient,
                                                             mediaType, serializerType));
        }

        /// <summary>
        /// Gets the client.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="name">The name.</param>
        /// <param name="hostName">Name of the host.</param>
        /// <param name="hostPort">The host port.</param>
        /// <param name="mediaType">Type of the media.</param>
        /// <returns></returns>
        public IUmsClient GetClient(Type type, string name, string hostName, string hostPort, string mediaType)
        {
            if (_umsFactory == null)
                throw new InvalidOperationException("Cannot create a UMS instance without a factory");

            return GetClient(type, _umsFactory.GetInstance(name, hostName, hostPort, UmsInstanceType.ServerClient, mediaType));
        }

        /// <summary>
        /// Gets the client.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="name">The name.</param>
        /// <param name="hostName">Name of the host.</param>
        /// <param name="hostPort">The host port.</param>
        /// <returns></returns>
        public IUmsClient GetClient(Type type, string name, string hostName, string hostPort)
        {
            if (_umsFactory == null)
                throw new InvalidOperationException("Cannot create a UMS instance without a factory");

            return GetClient(type, _umsFactory.GetInstance(name, hostName, hostPort, UmsInstanceType.ServerClient));
        }

        /// <summary>
        /// Gets the client.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="umsInstance">The ums instance.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public IUmsClient GetClient(Type type, IUms umsInstance)
        {
            // The proxy has no target object, so the UmsInterceptor handles every interface call,
            // sending it over the UMS instance. The proxy also implements IUmsClient, which makes
            // the cast valid; type must be an interface for this call to succeed.
            return (IUmsClient)_proxyGen.CreateInterfaceProxyWithoutTarget(type, new[] { typeof(IUmsClient) }, new UmsInterceptor(umsInstance));
        }

        #endregion
    }
}
