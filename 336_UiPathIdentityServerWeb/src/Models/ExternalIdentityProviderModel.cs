/*
 * Describes one external identity provider as listed in the login page model.
 */
namespace UiPath.IdentityServer.Web.Models
{
    public class ExternalIdentityProviderModel
    {
        public int Id { get; set; }
        public string DisplayName { get; set; }
        public string AuthenticationScheme { get; set; }
        public bool IsExclusive { get; set; }
    }
}
