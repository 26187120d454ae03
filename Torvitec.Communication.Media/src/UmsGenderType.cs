/*
 * Connection role of a media; the ActAs names are aliases that share the Client and Server values.
 */
namespace Torvitec.Communication.Media
{
    public enum UmsGenderType
    {
        Client,
        Server,
        ActAsClient = Client,
        ActAsServer = Server
    }
}
