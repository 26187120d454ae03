namespace Torvitec.GuidedElectronicsUnit
{
    public struct IdaStatus
    {
        public IdaStatus(uint status)
        {
            // The masked bit is cast without a shift, so PllState receives 0 or 2 and ResetState
            // receives 0 or 1.
            GeuToII40MhzClockLocked = (PllState) (int) (status & (uint) BitMask.GeuToII40MhzClockLocked);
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
