/*
 * Holds a domain, a client id and a post-login redirect URL as strings.
 */
namespace UiPath.Semantic.Activities.Models
{
    internal class AuthConfig
    {
        public string Domain { get; set; }

        public string ClientId { get; set; }

        public string PostLoginRedirectUrl { get; set; }
    }
}
