/*
 * Holds the audience, authority and HTTPS-metadata flag used to validate bearer tokens. Each token
 * source has its own empty subclass, so it gets a separate options instance. The setters are
 * internal, so only code in this assembly can assign them.
 */
namespace UiPath.Orchestrator.Security.Auth.Common.Configuration
{
    public abstract class AccessTokenAuthSettings : AuthSettingsBase
    {
        public string Audience { get; internal set; }
        public string Authority { get; internal set; }
        public bool RequireHttpsMetadata { get; internal set; }
    }

    public class RobotAccessTokenAuthSettings : AccessTokenAuthSettings
    {
    }

    public class IdentityServerUserAccessTokenAuthSettings : AccessTokenAuthSettings
    {

    }

    public class IdentityServerS2SAccessTokenAuthSettings : AccessTokenAuthSettings
    {
    }
}
