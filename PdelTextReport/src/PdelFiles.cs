namespace PdelTextReport
{
    /// <summary>
    /// What the pre-pass found: the number of PDEL files to write and the result indices that
    /// start a new one.
    /// </summary>
    public struct PdelFiles
    {
        public int Count;
        public int[] NewReportIndices;
    }
}
