/*
 * One as-built component line; every field, quantity included, is a string. PrismRequestedAction
 * carries a list of these.
 */
namespace TALSADEX.Core.Models.Prism
{
    public class AsBuildsItem
    {
        public string MaterialNumber { get; set; }
        public string SerialNumber { get; set; }
        public string SFC { get; set; }
        public string BatchNumber { get; set; }
        public string Quantity { get; set; }
        public string SpecialChars { get; set; }
    }
}
