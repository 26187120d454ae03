using System;

namespace Torvitec.Communication
{
    /// <summary>
    /// At most once per class or interface, and not inherited by derived classes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class 
                    | AttributeTargets.Interface, 
                    Inherited = false, AllowMultiple = false)]
    public sealed class UmsContractAttribute : Attribute
    {
        /// <summary>
        /// Gets the name of the Contract this element is applied to.
        /// </summary>
        public string ContractName { get; private set; }

        public UmsContractAttribute()
        {
        }
    }
}
