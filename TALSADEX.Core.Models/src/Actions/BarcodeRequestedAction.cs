/*
 * Shared base for barcode actions: adds the barcode text and its dark and light colours, held as
 * strings, to the session data RequestedAction carries.
 */
namespace TALSADEX.Core.Models.Actions
{
    public class BarcodeRequestedAction : RequestedAction
    {
        public BarcodeRequestedAction(TestSession testSession) : base(testSession)
        {
        }

        public BarcodeRequestedAction()
        {
        }

        public string Text { get; set; }

        public string DarkColor { get; set; }

        public string LightColor { get; set; }
    }
}
