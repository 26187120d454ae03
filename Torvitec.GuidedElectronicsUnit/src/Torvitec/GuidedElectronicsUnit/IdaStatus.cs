namespace Torvitec.GuidedElectronicsUnit
{
    public struct IdaStatus
    {
        public IdaStatus(uint status)
        {
            // The clock bit (bit 1) is shifted down, so PllState receives 0 or 1; the reset bit is
            // bit 0, so ResetState receives 0 or 1 as it stands.
            GeuToII40MhzClockLocked = (PllState) (int) ((status & (uint) BitMask.GeuToII40MhzClockLocked) >> 1);
            IIEmulatorReset = (ResetState) (int) (status & (uint) BitMask.IIEmulatorReset);
        }

        public PllState GeuToII40MhzClockLocked { get; internal set; }
        public ResetState IIEmulatorReset { get; internal set; }

        private enum BitMask
        {
            GeuToII40MhzClockLocked = 2,
            IIEmulatorReset = 1
        }

    }

    
}
