using System;
using Torvitec.Communication;

namespace Torvitec.Communication.Rpc
{
    /// <summary>
    /// A delegate that can be used to call event handlers that correspond to the client interface
    /// </summary>
    /// <param name="eventType">Type of the event.</param>
    /// <param name="args">The arguments.</param>
    public delegate void CommonEventHandler(Type eventType, Object[] args);
}
