/*
 * A BarcodeToScreenAction subtype whose only members are constructors that defer to the base
 * class.
 */
namespace TALSADEX.Core.Models.Actions
{
    public class RssBarcode : BarcodeToScreenAction
    {
        public RssBarcode(TestSession testSession) : base(testSession)
        {
        }

        public RssBarcode()
        {
        }


    }

}
