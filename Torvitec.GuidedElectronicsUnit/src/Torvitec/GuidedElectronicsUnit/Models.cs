/*
 * Holds model-name constants; the attribute applies the combined HSSub6020a and HSSub9010 string
 * to this class.
 */
using ZennoVex.Nimbus;

namespace Torvitec.GuidedElectronicsUnit
{
    [InstrumentModels(HSSub6020a__HSSub9010)]
    internal static class Models
    {
        internal const string Any = "";
        internal const string HSSub6020a__HSSub9010 = "HSSub6020a, HSSub9010";
    }
}
