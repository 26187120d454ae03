/*
 * Metadata view through which MEF importers read a factory export's SerializerType.
 */
namespace Torvitec.Communication.Serialization
{
    public interface IUmsSerializerFactoryMetadata
    {
        string SerializerType { get; }
    }
}
