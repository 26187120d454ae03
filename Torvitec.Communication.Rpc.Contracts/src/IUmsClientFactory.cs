/*
 * Declares the ways to build a client: from an existing IUms instance, or from a name, host name
 * and port, with optional media type and serializer type. Each of these forms comes in three
 * shapes: generic on T, taking a runtime Type, or with no contract type.
 */
using System;

namespace Torvitec.Communication.Rpc
{
    /// <summary>
    /// Generic IUmsClient factory.
    /// </summary>
    public interface IUmsClientFactory
    {
        /// <summary>
        /// T must be a reference type, which matches the constraint on IUmsClient&lt;T&gt;.
        /// </summary>
        IUmsClient<T> GetClient<T>( IUms umsInstance)
            where T : class;

        IUmsClient<T> GetClient<T>(string name, string hostName, string hostPort)
            where T : class;

        IUmsClient<T> GetClient<T>(string name, string hostName, string hostPort, string mediaType)
            where T : class;

        IUmsClient<T> GetClient<T>(string name, string hostName, string hostPort, string mediaType, string serializerType)
            where T : class;

        /// <summary>
        /// These overloads match the generic ones for a contract type known only at run time, so
        /// they return the untyped IUmsClient.
        /// </summary>
        IUmsClient GetClient(Type type, IUms umsInstance);

        IUmsClient GetClient(Type type, string name, string hostName, string hostPort);

        IUmsClient GetClient(Type type, string name, string hostName, string hostPort, string mediaType);

        IUmsClient GetClient(Type type, string name, string hostName, string hostPort, string mediaType, string serializerType);

        /// <summary>
        /// These overloads take no contract type and return a plain IUmsClient.
        /// </summary>
        IUmsClient GetClient(IUms umsInstance);

        IUmsClient GetClient(string name, string hostName, string hostPort);

        IUmsClient GetClient(string name, string hostName, string hostPort, string mediaType);

        IUmsClient GetClient(string name, string hostName, string hostPort, string mediaType, string serializerType);
    }
}
