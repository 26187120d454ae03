/*
 * Declares one test hook that waits, given a message count.
 */
using ZennoVex.Nimbus;

namespace Torvitec.GuidedElectronicsUnit
{
    public interface IGuidedElectronicsUnitTestControl
    {
        void WaitForMsg(ushort count);
    }
}
