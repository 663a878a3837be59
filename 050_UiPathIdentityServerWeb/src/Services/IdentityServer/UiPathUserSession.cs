using IdentityServer4.Configuration;
using IdentityServer4.Services;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace UiPath.IdentityServer.Web.Services.IdentityServer
{
    /// <summary>
    /// The session-id cookie is read by the check-session frame from the clients' sites, so it is
    /// SameSite=None; browsers keep such a cookie only when it is Secure, so over plain HTTP it is
    /// issued as SameSite=Lax instead of being dropped.
    /// </summary>
    public class UiPathUserSession : DefaultUserSession
    {
        public UiPathUserSession(IHttpContextAccessor httpContextAccessor, IAuthenticationSchemeProvider schemes,
            IAuthenticationHandlerProvider handlers, IdentityServerOptions options, ISystemClock clock, ILogger<IUserSession> logger)
            : base(httpContextAccessor, schemes, handlers, options, clock, logger)
        {
        }

        public override CookieOptions CreateSessionIdCookieOptions()
        {
            var options = base.CreateSessionIdCookieOptions();
            if (options.SameSite == SameSiteMode.None && !options.Secure)
            {
                options.SameSite = SameSiteMode.Lax;
            }

            return options;
        }
    }
}
