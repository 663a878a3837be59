/*
 * Holds a single redirect URL as a plain string property.
 */
namespace UiPath.IdentityServer.Web.Models
{
    public class RedirectModel
    {
        public string RedirectUrl { get; set; }
    }
}
