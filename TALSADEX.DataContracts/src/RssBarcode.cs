/*
 * Screen barcode of type RssBarcode, the one barcode kind whose Text the base validation lets stay
 * empty.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts
{
    [DataContract]
    public class RssBarcode : BarcodeToScreenAction, IValidatableObject
    {
        public RssBarcode() { BarcodeType = BarcodeType.RssBarcode; }
    }
}
