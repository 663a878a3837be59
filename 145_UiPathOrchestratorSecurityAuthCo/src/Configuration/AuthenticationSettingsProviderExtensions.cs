/*
 * Wraps boolean ISettingsProvider lookups in one named extension method per authentication
 * feature, so the configurators read each on/off switch from a single place. Most methods read one
 * key. Two of them combine keys, and this chains them: enabling either IdentityServer integration
 * also reports robot authentication as enabled.
 */
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.Security.Auth.Common.Configuration
{
    public static class AuthenticationSettingsProviderExtensions
    {
        public static bool IdentityServerCloudIntegrationEnabled(this ISettingsProvider provider)
        {
            return provider.GetBool("IdentityServer.CloudIntegration.Enabled");
        }
        public static bool IdentityServerOnPremIntegrationEnabled(this ISettingsProvider provider)
        {
            return provider.GetBool("IdentityServer.Integration.Enabled");
        }

        public static bool SystemOpenIdAuthenticationEnabled(this ISettingsProvider provider)
        {
            return provider.GetBool("ExternalAuth.System.OpenIdConnect.Enabled");
        }

        public static bool MultiTenantOpenIdAuthenticationEnabled(this ISettingsProvider provider)
        {
            return provider.GetBool("ExternalAuth.OpenIdConnect.Enabled");
        }

        public static bool MultiTenantAccessTokenAuthenticationEnabled(this ISettingsProvider provider)
        {
            return provider.GetBool("ExternalAuth.AccessTokenAuth.Enabled");
        }
        
        /// <summary>
        /// True when Auth.OAuth.RobotAuthenticationEnabled is set, or when
        /// IdentityServerUserAccessTokenAuthenticationEnabled is true; for example, cloud
        /// integration on alone still yields true here.
        /// </summary>
        public static bool RobotAuthenticationEnabled(this ISettingsProvider provider)
        {
            return provider.GetBool("Auth.OAuth.RobotAuthenticationEnabled") ||
                   provider.IdentityServerUserAccessTokenAuthenticationEnabled();
        }
        
        /// <summary>
        /// ORs the two keys read separately by IdentityServerOnPremIntegrationEnabled and
        /// IdentityServerCloudIntegrationEnabled, so either one switches user access tokens on.
        /// </summary>
        public static bool IdentityServerUserAccessTokenAuthenticationEnabled(this ISettingsProvider provider)
        {
            return provider.GetBool("IdentityServer.Integration.Enabled") ||
                   provider.GetBool("IdentityServer.CloudIntegration.Enabled");
        }

        public static bool IdentityServerS2SAccessTokenAuthenticationEnabled(this ISettingsProvider provider)
        {
            return provider.GetBool("IdentityServer.S2SIntegration.Enabled");
        }
    }
}
