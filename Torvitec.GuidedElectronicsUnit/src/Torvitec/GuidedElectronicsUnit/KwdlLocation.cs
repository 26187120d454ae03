/*
 * Two locations, numbered by default: KW is 0 and GS is 1.
 */
namespace Torvitec.GuidedElectronicsUnit
{
    public enum KwdlLocation
    {
        KW,
        GS,
    }
}
