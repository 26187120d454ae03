/*
 * Holds three PLL states and one enable state; it has no constructor and its setters are internal.
 */
namespace Torvitec.GuidedElectronicsUnit
{
    public struct TdfPllStatus
    {
        public PllState AuroraBusClkLocked { get; internal set; }
        public PllState LocalBusPllLocked { get; internal set; }
        public ControlState PxiePllEnable { get; internal set; }
        public PllState PxiePllLocked { get; internal set; }
    }
}
