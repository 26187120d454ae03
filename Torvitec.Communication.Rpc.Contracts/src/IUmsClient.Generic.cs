/*
 * Extends the untyped IUmsClient with disposal and a strongly typed Contract of reference type T.
 */
using System;

namespace Torvitec.Communication.Rpc
{
    public interface IUmsClient<T> : IUmsClient, IDisposable where T : class
    {
        T Contract { get; }        
    }
}
