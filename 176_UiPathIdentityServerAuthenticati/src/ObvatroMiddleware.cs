/*
 * For requests not already authenticated under the default scheme, this middleware reads the
 * configured cookie and turns it into a username. It loads the matching active, non-deleted user
 * and replaces the request principal with one built from that user. It can also sign that
 * principal in to the default scheme. If the user cannot be found or built, the request is left
 * unchanged, and every path continues to the next middleware.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Authentication.Sellezo
{
    internal class ObvatroMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly ObvatroOptions _options;
        private readonly ISystemClock _clock;
        private readonly ILogger<ObvatroMiddleware> _logger;

        public ObvatroMiddleware(RequestDelegate next, ObvatroOptions options, ISystemClock clock, ILogger<ObvatroMiddleware> logger)
        {
            _next = next;
            _options = options;
            _clock = clock;
            _logger = logger;
        }

        /// <summary>
        /// UserManager and the claims factory are InvokeAsync parameters because ASP.NET Core
        /// resolves those per request, while constructor dependencies live as long as the app.
        /// </summary>
        public async Task InvokeAsync(HttpContext context, UserManager<ApplicationUser> userManager, IUserClaimsPrincipalFactory<ApplicationUser> claimsFactory)
        {
            // this middleware does not change the used identity scheme here we should avoid useless reads and identity change
            if (context.User?.Identity?.AuthenticationType == _options.DefaultScheme)
            {
                await _next(context);
                return;
            }

            // A missing cookie gives null, which the parser rejects, so the request passes through
            // untouched.
            var cookieValue = context.Request.Cookies[_options.CookieName];
            _logger.LogDebug("User is not authenticated, trying to read cookie.");

            if (!CustomSsoCookieParser.TryGetUsername(cookieValue, out var username))
            {
                await _next(context);
                return;
            }

            var principal = await GetAuthenticationResultAsync(username, userManager, claimsFactory, context.RequestAborted);
            if (principal != null)
            {
                if (_options.CacheToApplicationCookie)
                {
                    _logger.LogDebug("Signing the user to the application cookie");
                    await context.SignInAsync(_options.DefaultScheme, principal);
                }

                _logger.LogDebug("Setting current request user.");
                context.User = principal;
            }

            await _next(context);
        }

        private async Task<ClaimsPrincipal> GetAuthenticationResultAsync(string username, UserManager<ApplicationUser> userManager, IUserClaimsPrincipalFactory<ApplicationUser> claimsFactory, CancellationToken cancellationToken)
        {
            try
            {
                _logger.LogDebug("Searching for user {username}", username);
                var normalizedUserName = userManager.NormalizeName(username);
                // NormalizedUserName is matched against NormalizeName output, so the comparison
                // follows the user manager's normalization; deleted or inactive accounts are
                // treated as not found.
                var applicationUser = await userManager.Users.Where(u => u.NormalizedUserName == normalizedUserName && !u.IsDeleted && u.IsActive).FirstOrDefaultAsync(cancellationToken);

                if (applicationUser == null)
                {
                    _logger.LogDebug("No user found with username {username}", username);
                    return null;
                }

                _logger.LogDebug("User found, creating claims for user id = [{userId}]", applicationUser.Id);
                return await CreatePrincipal(claimsFactory, applicationUser);
            }
            catch (Exception ex)
            {
                // Any exception, including cancellation of the request, is logged and turned into
                // a null principal, so the request continues unauthenticated instead of failing.
                _logger.LogError(ex, "Could not authenticate user using SSO; Cookie name: {CookieName}", _options.CookieName);
                return null;
            }
        }

        private async Task<ClaimsPrincipal> CreatePrincipal(IUserClaimsPrincipalFactory<ApplicationUser> claimsFactory, ApplicationUser applicationUser)
        {
            var principal = await claimsFactory.CreateAsync(applicationUser);
            if (principal.Identity is ClaimsIdentity identity)
            {
                // Claims are added only when the identity is a ClaimsIdentity; otherwise the
                // factory's principal is returned unchanged. auth_time is Unix seconds from the
                // injected clock, so 100 seconds after the epoch gives "100".
                identity.AddClaims(new[] {
                    new Claim("obvatro_auth","true"),
                    new Claim("sub", applicationUser.Id.ToString()),
                    new Claim("directory_identifier", applicationUser.Id.ToString()),
                    new Claim("idp", "local"),
                    new Claim("directory_login", identity.Name),
                    new Claim("auth_time", _clock.UtcNow.ToUnixTimeSeconds().ToString())
                });
            }
            return principal;
        }
    }

    /// <summary>
    /// Bound from configuration by UseObvatro; any configured DefaultScheme is overwritten with the
    /// caller's argument.
    /// </summary>
    internal class ObvatroOptions
    {
        /// <summary>
        /// Used when configuration supplies no CookieName.
        /// </summary>
        public string CookieName { get; set; } = "SMBCJINTRA";
        public bool Enabled { get; set; }
        public bool CacheToApplicationCookie { get; set; }
        public string DefaultScheme { get; set; }
    }
}
