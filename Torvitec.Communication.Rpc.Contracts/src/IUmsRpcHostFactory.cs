
/*
 * Declares how to obtain an IUmsRpcHost, either from an existing IUms instance or from a name,
 * host and port, with optional media type and serializer type.
 */
namespace Torvitec.Communication.Rpc
{
    public interface IUmsRpcHostFactory
    {
        IUmsRpcHost GetHost(IUms umsInstance);

        IUmsRpcHost GetHost(string name, string hostName, string hostPort);

        IUmsRpcHost GetHost(string name, string hostName, string hostPort, string mediaType);

        IUmsRpcHost GetHost(string name, string hostName, string hostPort, string mediaType, string serializerType);

    }
}
