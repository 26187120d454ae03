namespace TextReport
{
    /// <summary>
    /// Report options handed in by the report sequence.
    /// </summary>
    public struct TextReportOptions
    {
        public string Notation;
        public bool AutogenerateCodes;
        public string LimitDescription;
    }
}
