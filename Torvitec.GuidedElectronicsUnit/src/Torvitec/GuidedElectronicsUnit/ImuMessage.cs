/*
 * Holds the 13 words of one IMU message, as returned by FetchMessageData.
 */
namespace Torvitec.GuidedElectronicsUnit
{
    /// <summary>
    /// Has no constructor, and its setters are internal, so outside code gets either filled copies
    /// or the all-zero default.
    /// </summary>
    public struct ImuMessage
    {
        public uint VelocityDeltaX { get; internal set; }
        public uint VelocityDeltaY { get; internal set; }
        public uint VelocityDeltaZ { get; internal set; }
        public uint AngleDeltaX { get; internal set; }
        public uint AngleDeltaY { get; internal set; }
        public uint AngleDeltaZ { get; internal set; }
        public uint StatusSummaryWord { get; internal set; }
        public uint ModeMuxId { get; internal set; }
        public uint MuxDataWord { get; internal set; }
        public uint RawGyroCountX { get; internal set; }
        public uint RawGyroCountY { get; internal set; }
        public uint RawGyroCountZ { get; internal set; }
        public uint Checksum { get; internal set; }
    }
}
