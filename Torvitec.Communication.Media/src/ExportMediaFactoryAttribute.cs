/*
 * Marks a class as a MEF export of IUmsMediaFactory and, through MetadataAttribute, publishes its
 * MediaType property as export metadata.
 */
using System;
using System.ComponentModel.Composition;

namespace Torvitec.Communication.Media
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    [MetadataAttribute]
    public sealed class ExportMediaFactoryAttribute : ExportAttribute
    {
        public ExportMediaFactoryAttribute()
            : base(typeof(IUmsMediaFactory))
        {
        }

        public string MediaType { get; set; }
    }
}
