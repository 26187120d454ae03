/*
 * Requests digital instructions shown in a window: title, document location and page number, a
 * minimum view time in seconds and the label of a button, all plain settable properties.
 */
namespace TALSADEX.Core.Models.Actions
{
    public class DigitalInstructionsAction : RequestedAction
    {
        public DigitalInstructionsAction(TestSession testSession) : base(testSession)
        {
        }
        public DigitalInstructionsAction(){}
        public string WindowTitle {get; set;}
        public int PageNumber {get;set;}
        public int MinViewTimeSec { get; set; }
        public string ButtonLabel { get; set; }
        public string DocumentLocation { get; set; }
    }
}
