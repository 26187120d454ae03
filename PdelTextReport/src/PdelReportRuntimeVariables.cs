namespace PdelTextReport
{
    /// <summary>
    /// Values of the running engine handed in by the report sequence.
    /// </summary>
    public struct PdelReportRuntimeVariables
    {
        /// <summary>Engine start time in seconds since 1970 UTC; step start times are relative to it.</summary>
        public double EngineStartTimeUtc;
    }
}
