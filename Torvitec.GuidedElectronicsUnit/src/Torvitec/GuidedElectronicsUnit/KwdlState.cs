/*
 * States run 0 to 4 in order; Invalid stands apart at 7.
 */
namespace Torvitec.GuidedElectronicsUnit
{
    public enum KwdlState
    {
        Standby,
        Tactical,
        Maintenance,
        Reprogram,
        KA,
        Invalid = 7
    }
}
