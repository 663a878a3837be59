/*
 * Form input for logout, carrying the logout context identifier.
 */
namespace UiPath.IdentityServer.Web.Models.Input
{
    public class LogoutInputModel
    {
        public string LogoutId { get; set; }
    }
}
