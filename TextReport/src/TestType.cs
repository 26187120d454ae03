namespace TextReport
{
    /// <summary>
    /// The kind of test a result comes from, taken from its step type.
    /// </summary>
    public enum TestType
    {
        NotATest,
        PassFail,
        NumericLimit,
        StringValue,
        MultipleLimit,
        CallExecutable
    }
}
