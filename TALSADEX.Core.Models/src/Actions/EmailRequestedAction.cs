/*
 * Holds the fields of an email request: subject, sender address and display name, recipient
 * address, message body and an email template id.
 */
namespace TALSADEX.Core.Models.Actions
{
    public class EmailRequestedAction : RequestedAction
    {
        public EmailRequestedAction(TestSession testSession) : base(testSession)
        {
        }

        public EmailRequestedAction()
        {
        }

        public string Subject { get; set; }

        public string FromAddress { get; set; }

        public string FromDisplayName { get; set; }

        public string ToAddress { get; set; }

        public string MessageBody { get; set; }

        /// <summary>
        /// An int, so it reads as 0 when never assigned.
        /// </summary>
        public int EmailTemplateId { get; set; }
    }
}
