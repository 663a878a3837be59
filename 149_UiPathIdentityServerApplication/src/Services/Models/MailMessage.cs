/*
 * Holds one outgoing email's recipient, subject and body. Bodies count as HTML unless IsBodyHtml
 * is set to false.
 */
namespace UiPath.IdentityServer.Application.Services.Models
{
    public class MailMessage
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool IsBodyHtml { get; set; } = true;
    }
}
