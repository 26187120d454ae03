/*
 * Extends the barcode action with an output file path; both constructors just pass through to the
 * base class.
 */
namespace TALSADEX.Core.Models.Actions
{
    public class BarcodeToFileAction : BarcodeRequestedAction
    {
        public BarcodeToFileAction(TestSession testSession) : base(testSession)
        {
        }

        public BarcodeToFileAction()
        {
        }


        public string OutputFilePath { get; set; }


    }


}
