/*
 * Kinds of file a conversion can name; Undefined comes first, so it is the default.
 */
namespace TALSADEX.Core.Models.Actions
{
    public enum FileType
    {
        Undefined,
        Pdel,
        Csv,
        Xml,
        Txt,
        Xsl
    }
}
