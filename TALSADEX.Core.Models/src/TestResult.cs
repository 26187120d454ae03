/*
 * Verdict shared by sessions and action results; Undefined is the zero default.
 */
namespace TALSADEX.Core.Models
{
    public enum TestResult
    {
        Undefined,
        Pass,
        Fail,
        Rejected
    }
}
