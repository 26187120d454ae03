/*
 * Static or dynamic retest mode used by FastRetestPolicy; Undefined is the default.
 */
namespace TALSADEX.Core.Models
{
    public enum RetestMode
    {
        Undefined,
        Static,
        Dynamic
    }
}
