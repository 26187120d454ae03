/*
 * Manual or automatic processing; Undefined is the zero default.
 */
namespace TALSADEX.Core.Models
{
    public enum ProcessingMode
    {
        Undefined,
        Manual,
        Automatic
    }
}
