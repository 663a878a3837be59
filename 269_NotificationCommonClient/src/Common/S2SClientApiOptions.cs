/*
 * Adds to the URL settings a client id, secret, token issuer and scope, which match
 * AuthenticationService's constructor parameters.
 */
namespace Notification.Common.Client.Common
{
    public class S2SClientApiOptions : BaseClientApiOptions
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string TokenIssuer { get; set; }
        public string Scope { get; set; }
    }
}
