/*
 * Name and URL values handed to the email template provider.
 */
namespace UiPath.IdentityServer.Web.Models
{
    public class EmailTemplateModel
    {
        public string Name { get; set; }
        public string Url { get; set; }
    }
}
