using System;

namespace ZennoVex.Nimbus
{
    /// <summary>
    /// Type of repeated capability (parameter-based style i.e. "channel" or selector style "channel[]"),
    /// used in AssignPhysicalNames protected method
    /// </summary>
    internal enum RepeatedCapabilityStyle
    {
        Parameter = 0,
        Selector = 1
    }
}
