/*
 * Two lock states, numbered by default: Unlocked 0, Locked 1.
 */
namespace Torvitec.GuidedElectronicsUnit
{
    public enum PllState
    {
        Unlocked,
        Locked,
    }
}
