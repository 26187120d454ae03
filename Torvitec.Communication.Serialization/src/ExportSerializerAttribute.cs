/*
 * Marks a class as a MEF export of IUmsSerializer; because it is a MetadataAttribute, its public
 * properties become export metadata that importers read through IUmsSerializerMetadata.
 */
namespace Torvitec.Communication.Serialization
{
    using System;
    using System.ComponentModel.Composition;

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ExportSerializerAttribute : ExportAttribute, IUmsSerializerMetadata
    {
        /// <summary>
        /// Fixes the export contract to IUmsSerializer, so each decorated class is exported under
        /// that contract whatever its own type.
        /// </summary>
        public ExportSerializerAttribute()
            : base(typeof (IUmsSerializer))
        {
        }

        public bool HasHeader { get; set; }

        public bool HasFooter { get; set; }

        public string Header { get; set; }

        public string Footer { get; set; }

        public string SerializerType { get; set; }

        public bool SupportsChunking { get; set; }
    }
}
