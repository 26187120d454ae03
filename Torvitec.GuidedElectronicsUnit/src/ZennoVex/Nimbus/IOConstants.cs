namespace ZennoVex.Nimbus
{
    /// <summary>
    /// Timeouts are in milliseconds, as 2000 meaning two seconds shows. -1 is a sentinel, not a
    /// duration.
    /// </summary>
    public static class IOConstants
    {
        /// <summary>
        /// If this is passed into an I/O call as the "Timeout" argument,
        /// it instructs the I/O call to use the timeout used by the most
        /// recent I/O call.
        /// </summary>
        public const int CurrentTimeout = -1;
        /// <summary>
        /// Timeout value ("2 seconds") Used by the driver in most I/O calls when no
        /// other timeout value is specified.
        /// </summary>
        public const int DefaultTimeout = 2000;
    }
}
