namespace PdelTextReport
{
    /// <summary>
    /// Report options handed in by the report sequence.
    /// </summary>
    public struct PdelReportOptions
    {
        public string Notation;
        public bool AutogenerateCodes;
        public string LimitDescription;
        public bool InsertComments;
    }
}
