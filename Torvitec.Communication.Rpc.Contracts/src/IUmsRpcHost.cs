using System;
using System.Reflection;

namespace Torvitec.Communication.Rpc
{
    public interface IUmsRpcHost
    {
        IUms Host { get; }

        void Open();

        /// <summary>
        /// Closing stops routing of incoming messages to registered handlers.
        /// </summary>
        void Close();

        /// <summary>
        /// For the provided type, register the object as the handler for messages specified by MethodAttributes
        /// </summary>
        void RegisterForContract(object handler, Type contractType);

        /// <summary>
        /// For the provided object type, register the object's attribute marked methods as endpoints for incoming messages.
        /// </summary>
        void RegisterForAttributedMethods(object handler, Type contractType);

        /// <summary>
        /// Take an assembly and register all of it's contracts so that incoming messages are routed to the contract's method.
        /// This method relies on using objects that implement the IUmsContractHandler interface instead of using attributed methods.
        /// </summary>
        void RegisterForContracts(Assembly handler);

        /// <summary>
        /// Create a map for inbound messages that are handled by an object
        /// </summary>
        void RegisterForMessage(object handler, string messageName, Delegate method);

        void RegisterForRawMessage(string messageName, IUmsRawHandler handler);
        
        /// <summary>
        /// Unregistration takes the same handler and contract as registration.
        /// </summary>
        void UnregisterForContract(object handler, Type contractType);
        
        void UnregisterForContracts(Assembly handler);
        
        void UnregisterForMessage(object handler, string messageName);
    }
}
