/*
 * Lists three barcode kinds with fixed integer values zero to two.
 */
namespace TALSADEX.DataContracts
{
    public enum BarcodeType
    {
        Barcode = 0,
        BarcodeToFile = 1,
        RssBarcode = 2
    }
}
