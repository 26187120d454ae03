/*
 * Barcode action that writes to a file whose path validation requires; the constructor sets
 * BarcodeToFile after the base has set Barcode.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TALSADEX.DataContracts
{
    [DataContract]
    public class BarcodeToFileAction : BarcodeRequestedAction
    {
        public BarcodeToFileAction() : base() { BarcodeType = BarcodeType.BarcodeToFile; }
        [DataMember, Required(ErrorMessage = "Output File Path is required")]
        public string OutputFilePath { get; set; }
    }
}
