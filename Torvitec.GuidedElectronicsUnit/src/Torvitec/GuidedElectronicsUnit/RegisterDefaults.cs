/*
 * Declares a default instrument family under the InstrumentFamilies attribute, and an empty
 * RegisterDefaults class.
 */
namespace Torvitec.GuidedElectronicsUnit
{
    [ZennoVex.Nimbus.InstrumentFamilies]
    internal static class Families
    {
        internal static readonly string[] DefaultFamilyMembers = {"HSSub6020a, HSSub9010"};
        internal const string DefaultFamily = "DefaultFamily";
    }

    internal class RegisterDefaults
    {
        public RegisterDefaults()
        {
        }
    }
}
