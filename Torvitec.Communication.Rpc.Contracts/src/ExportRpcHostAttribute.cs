/*
 * Marks a class, at most once, as a MEF export under the IUmsRpcHost contract, with its properties
 * published as export metadata through IUmsRpcHostInfo.
 */
using System;
using System.ComponentModel.Composition;

namespace Torvitec.Communication.Rpc
{
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ExportRpcHostAttribute : ExportAttribute, IUmsRpcHostInfo
    {

        public ExportRpcHostAttribute() :
            base(typeof(IUmsRpcHost))
        {
        }
    }
}
