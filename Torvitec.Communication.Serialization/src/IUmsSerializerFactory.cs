/*
 * Factory contract that creates disposable IUmsSerializer instances on request.
 */
namespace Torvitec.Communication.Serialization
{
    public interface IUmsSerializerFactory
    {
        IUmsSerializer Create();
    }
}
