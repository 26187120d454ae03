namespace TextReport
{
    /// <summary>
    /// One reported result row, collected by the pre-pass of both report generators.
    /// </summary>
    public class ResultListItem
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public string LimitDescription { get; set; }
        public string DataType { get; set; }
        public string Units { get; set; }
        public string LimitType { get; set; }
        public string LowLimit { get; set; }
        public string HighLimit { get; set; }
        public string Result { get; set; }
        public string Status { get; set; }
        public string Comment { get; set; }
        public TestType TestType { get; set; }
    }
}
