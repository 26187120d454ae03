/*
 * Metadata view for serializer exports; MEF fills these properties from the matching
 * ExportSerializerAttribute properties.
 */
namespace Torvitec.Communication.Serialization
{
    public interface IUmsSerializerMetadata
    {
        bool HasHeader { get; }

        bool HasFooter { get; }

        string Header { get; }
        string Footer { get; }

        string SerializerType { get; }

        bool SupportsChunking { get; }
    }
}
