/*
 * Plain value enums for the driver's options and fields. EdaConfigure differs from the rest: its
 * values are bit masks over one configuration word.
 */
namespace Torvitec.GuidedElectronicsUnit
{
    /// <summary>
    /// SdlcEventArgs picks its message text from this level.
    /// </summary>
    public enum AutoForwardBufferCapacity
    {
        HalfFull = 1,
        Full = 2,
        Empty = 0
    }

    public enum ControlState
    {
        Disabled = 0,
        Enabled = 1
    }

    public enum EdaBus
    {
        CS = 1,
        PT = 0
    }

    public enum EdaChannel
    {
        A = 0,
        B = 1
    }

    /// <summary>
    /// Most members are single bits, but three cover fields: EdaNumCVClear (960) is bits 6–9,
    /// KwdlRFTemp (0xFF0000) is bits 16–23 and KwdlState (0x38000000) is bits 27–29.
    /// </summary>
    public enum EdaConfigure
    {
        EdaCVReady = 8,
        EdaCVReadyValid = 4,
        EdaPbitPass = 2,
        EdaPbitValid = 1,
        EdaCVClearPassFailValid = 16,
        EdaCVClearPassFail = 32,
        EdaNumCVClear = 960,
        KwdlRFTemp = 16711680,
        KwdlMbitPass = 16777216,
        KwdlMbitComplete = 33554432,
        KwdlPbitPass = 67108864,
        KwdlState = 939524096,
        KwdlLinkUp = 1073741824
    }

    /// <summary>
    /// Naming both 0 and 3 lets every 2-bit value map to a member.
    /// </summary>
    public enum EdaDataBusMode
    {
        MTD = 1,
        KWDL = 2,
        Invalid0 = 0,
        Invalid3 = 3
    }

    public enum EdaPowerMode
    {
        Enabled = 1,
        Disabled = 2,
        Invalid3 = 3,
        Invalid0 = 0
    }
}
