namespace Torvitec.GuidedElectronicsUnit
{
    /// <summary>
    /// Aurora link status of the 9100 (register 0x2A1000): bit 7 soft error, bit 6 hard error,
    /// bit 5 link up, bit 4 channel up, bits 0-3 one lane-up flag per lane.
    /// </summary>
    public struct AuroraStatus
    {
        public bool SoftError { get; internal set; }
        public bool HardError { get; internal set; }
        public bool LinkUp { get; internal set; }
        public bool ChannelUp { get; internal set; }
        public int LaneUp { get; internal set; }
    }
}
