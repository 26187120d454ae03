/*
 * Barcode action shown on screen with an optional window title and instructions; it keeps the base
 * default BarcodeType of Barcode.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts
{
    [DataContract]
    public class BarcodeToScreenAction : BarcodeRequestedAction
    {
        [DataMember]
        public string WindowTitle { get; set; }
        [DataMember]
        public string Instructions { get; set; }
    }
}
