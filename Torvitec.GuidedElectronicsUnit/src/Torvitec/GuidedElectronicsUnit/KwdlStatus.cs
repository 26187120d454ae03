/*
 * Decodes a KWDL status word into six fields by masking each bit range and shifting it down.
 */
namespace Torvitec.GuidedElectronicsUnit
{
    public struct KwdlStatus
    {
        public KwdlStatus(uint status)
        {
            // Example: 0x01110A35 gives DestinationId 5, SourceId 3, Channel 10, Location 1,
            // AntennaPort 1 and RFPower 1.
            AntennaPort = (int) ((status & (uint) BitMask.AntennaPort) >> (int) Bit.AntennaPort);
            Channel = (int) ((status & (uint) BitMask.Channel) >> (int) Bit.Channel);
            // Bits 0–3 need no shift, and the mask fits in an int, so the cast comes before the
            // mask.
            DestinationId = (int) status & (int) BitMask.DestinationId;
            Location = (KwdlLocation) (int) ((status & (uint) BitMask.Location)>>(int) Bit.Location);
            RFPower = (int) ((status & (uint) BitMask.RFPower) >> (int) Bit.RFPower);
            SourceId = (int) ((status & (uint) BitMask.SourceId) >> (int) Bit.SourceId);
        }
        public int RFPower { get; internal set; }
        public int AntennaPort { get; internal set; }
        public KwdlLocation Location { get; internal set; }
        public int Channel { get; internal set; }
        public int SourceId { get; internal set; }
        public int DestinationId { get; internal set; }
        /// <summary>
        /// Field ranges: DestinationId bits 0–3, SourceId 4–7, Channel 8–13, Location bit 16,
        /// AntennaPort 20–21, RFPower 24–25; Bit holds each field's low bit.
        /// </summary>
        private enum BitMask
        {
            DestinationId = 15,
            SourceId = 240,
            Channel = 16128,
            Location = 65536,
            AntennaPort = 3145728,
            RFPower = 50331648
        }
        private enum Bit
        {
            DestinationId = 0,
            SourceId=4,
            Channel=8,
            Location=16,
            AntennaPort=20,
            RFPower=24
        }
    }
}
