/*
 * Marks a class as a MEF export of IUmsSerializerFactory and attaches its SerializerType string as
 * export metadata, so importers can choose a factory by that value.
 */
namespace Torvitec.Communication.Serialization
{
    using System;
    using System.ComponentModel.Composition;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    [MetadataAttribute]
    public sealed class ExportSerializerFactoryAttribute : ExportAttribute, IUmsSerializerFactoryMetadata
    {
        public ExportSerializerFactoryAttribute()
            : base(typeof (IUmsSerializerFactory))
        {
        }

        public string SerializerType { get; set; }
    }
}
