/*
 * Base contract for barcode actions, adding type, text and colors to RequestedAction. Its
 * subclasses add fields and set their own BarcodeType, and validation requires Text for every kind
 * except RssBarcode.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts
{
    [DataContract, KnownType(typeof(BarcodeToFileAction)), KnownType(typeof(RssBarcode)),
     KnownType(typeof(BarcodeToScreenAction))]
    public class BarcodeRequestedAction : RequestedAction, IValidatableObject
    {
        [DataMember]
        public BarcodeType BarcodeType { get; set; }
        [DataMember]
        public string Text { get; set; }
        [DataMember]
        public string DarkColor { get; set; }
        [DataMember]
        public string LightColor { get; set; }

        /// <summary>
        /// Default type. Derived constructors run this first and then overwrite it, so a
        /// BarcodeToScreenAction keeps Barcode.
        /// </summary>
        public BarcodeRequestedAction()
        {
            BarcodeType = BarcodeType.Barcode;
        }

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Example: a BarcodeToFileAction with Text "" yields one error on "Text"; an
            // RssBarcode with empty Text yields none.
            if (string.IsNullOrEmpty(Text) && BarcodeType != BarcodeType.RssBarcode)
                yield return new ValidationResult("Barcode Text is Required", new[] { "Text"});
        }
    }
}
