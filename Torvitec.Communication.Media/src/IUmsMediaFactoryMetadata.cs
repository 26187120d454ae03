/*
 * Metadata view whose MediaType property matches the MediaType metadata published by
 * ExportMediaFactoryAttribute.
 */
namespace Torvitec.Communication.Media
{
    public interface IUmsMediaFactoryMetadata
    {
        string MediaType { get; }
    }
}
