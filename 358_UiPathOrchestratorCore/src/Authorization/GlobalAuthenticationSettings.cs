/*
 * Settings holder for authentication with no logic. It carries cookie and bearer token lifetimes
 * in minutes and a cookie validation interval. It also carries password and email self-service
 * switches, an external logout URL, and basic-auth, host lockout and cookie path-base flags.
 */
namespace UiPath.Orchestrator.Core.Authorization
{
    public class GlobalAuthenticationSettings
    {
        public int CookieExpireMinutes { get; set; }
        public int BearerBasicExpireMinutes { get; set; }
        public int BearerRobotExpireMinutes { get; set; }
        public int CookieValidateInterval { get; set; }
        public bool ShouldChangePasswordAfterFirstLogin { get; set; }
        public bool AllowSelfEmailUpdate { get; set; }
        public bool AllowChangePassword { get; set; }
        public string ExternalLogoutUrl { get; set; }
        public bool BypassBasicAuthRestriction { get; set; }
        public bool EnableBasicAuthenticationForHostTenant { get; set; }
        public bool HostUserLockOutEnabled { get; set; }
        public bool AuthCookieUsePathBase { get; set; }
    }
}
