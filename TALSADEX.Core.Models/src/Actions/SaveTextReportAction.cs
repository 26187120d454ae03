/*
 * Requests saving a text report to a file path; both constructors mark the action unrecordable
 * through the inherited IsUnrecordable flag.
 */
namespace TALSADEX.Core.Models.Actions
{
    public class SaveTextReportAction : RequestedAction
    {
       public string TextReportFilePath { get; set; }

        public SaveTextReportAction(TestSession testSession) : base(testSession)
        {
            IsUnrecordable = true;
        }

        public SaveTextReportAction()
        {
            IsUnrecordable = true;
        }
    }

}
