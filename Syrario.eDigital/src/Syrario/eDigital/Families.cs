using ZennoVex.Nimbus;

namespace Syrario.eDigital
{
    /// <summary>
    /// This class specifies which instrument types are allowed in the 
    /// "eDigital" instrument family. It also specifies which instrument type is the default.
    /// </summary>
    [InstrumentFamilies]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    internal static class Families
    {
        /// <summary>
        /// Nimbus finds this class through InstrumentFamilies. The default family allows one
        /// instrument type, "eDigital".
        /// </summary>
        internal const string DefaultFamily = "DefaultFamily";

        internal static readonly string[] DefaultFamilyMembers = new string[] { "eDigital" };
    }
}
