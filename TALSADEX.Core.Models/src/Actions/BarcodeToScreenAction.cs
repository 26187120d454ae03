/*
 * Extends the barcode action with a window title and instruction text for display on screen;
 * RssBarcode derives from it without adding members.
 */
namespace TALSADEX.Core.Models.Actions
{
    public class BarcodeToScreenAction : BarcodeRequestedAction
    {
        public BarcodeToScreenAction(TestSession testSession) : base(testSession)
        {
        }

        public BarcodeToScreenAction()
        {
        }

        public string WindowTitle { get; set; }
        public string Instructions { get; set; }
    }
}
