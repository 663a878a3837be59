using System.Net.Http;
using System.Text;
using UiPath.CommandLine.Core.IdentityHandlers.Utils;

namespace UiPath.CommandLine.Core.IdentityHandlers.Handlers
{
    /// <summary>
    /// Builds an identity configuration step by step and the token handler for its sign-in flow.
    /// </summary>
    public static class IdentityHandlers
    {
        public static IdentityConfiguration NewIdentityConfiguration(string identityServiceUrl)
            => new() { IdentityServiceUrl = identityServiceUrl };

        public static IdentityConfiguration WithAuthToken(this IdentityConfiguration configuration, string clientId, string refreshToken)
        {
            configuration.ClientId = clientId;
            configuration.RefreshToken = refreshToken;
            return configuration;
        }

        public static IdentityConfiguration WithExternalApp(this IdentityConfiguration configuration, string clientId, string clientSecret, string scopes)
        {
            configuration.ClientId = clientId;
            configuration.ClientSecret = clientSecret;
            configuration.Scopes = scopes;
            return configuration;
        }

        public static IdentityConfiguration WithUsernamePassword(this IdentityConfiguration configuration, string orchestratorUrl, string username, string password, string tenantName)
        {
            configuration.OrchestratorUrl = orchestratorUrl;
            configuration.Username = username;
            configuration.Password = password;
            configuration.TenantName = tenantName;
            return configuration;
        }

        public static RefreshTokenHandler RefreshTokenHandler(this IdentityConfiguration configuration) => new(configuration);

        public static ExternalAppTokenHandler ExternalAppTokenHandler(this IdentityConfiguration configuration) => new(configuration);

        public static UsernamePasswordTokenHandler UsernamePasswordTokenHandler(this IdentityConfiguration configuration) => new(configuration);

        public static ExtractAccessTokenHandler ExtractAccessTokenHandler(this HttpMessageHandler handler, StringBuilder accessToken) => new(handler, accessToken);
    }
}
