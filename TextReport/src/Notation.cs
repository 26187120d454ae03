namespace TextReport
{
    /// <summary>
    /// How real numbers are written in a report.
    /// </summary>
    public enum Notation
    {
        Scientific,
        Engineering
    }
}
