using System.Collections.Generic;

namespace Torvitec.Communication
{
    /// <summary>
    /// The UMS factory interface.
    /// </summary>
    public interface IUmsFactory
    {
        #region Methods

        /// <summary>
        /// Gets a UMS instance.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="hostName">Name of the host.</param>
        /// <param name="hostPort">The host port.</param>
        /// <param name="instanceType">Type of the instance.</param>
        /// <returns></returns>
        IUms GetInstance(string name, string hostName, string hostPort, UmsInstanceType instanceType);
        
        /// <summary>
        /// Gets a UMS instance.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="hostName">Name of the host.</param>
        /// <param name="hostPort">The host port.</param>
        /// <param name="instanceType">Type of the instance.</param>
        /// <param name="mediaType">Type of the media, the default: iStreamMedia</param>
        /// <returns></returns>
        IUms GetInstance(string name, string hostName, string hostPort, UmsInstanceType instanceType, string mediaType);

        /// <summary>
        /// Gets a UMS instance.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="hostName">Name of the host.</param>
        /// <param name="hostPort">The host port.</param>
        /// <param name="instanceType">Type of the instance.</param>
        /// <param name="mediaType">Type of the media, the default: iStreamMedia</param>
        /// <param name="serializerType">Type of the message serializer, the default: binary serializer</param>
        /// <returns></returns>
        IUms GetInstance(string name, string hostName, string hostPort, UmsInstanceType instanceType, string mediaType, string serializerType);
        /// <summary>
        /// Gets the serializer types.
        /// </summary>
        /// <returns></returns>
        IEnumerable<string> GetSerializerTypes();

        /// <summary>
        /// Gets the media type e.g. iStream, SocketStream
        /// </summary>
        /// <returns></returns>
        IEnumerable<string> GetMediaTypes();
        
        #endregion
    }
}
