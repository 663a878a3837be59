/*
 * Signs a request in from an SSO cookie when the user is not already authenticated under the
 * configured default scheme. InvokeAsync reads the cookie and has CustomSsoCookieParser turn it
 * into a username. GetAuthenticationResultAsync then finds an active, non-deleted user by
 * normalized name, and CreatePrincipal builds that user's claims principal. On success the
 * principal replaces context.User and, if enabled, is also signed in to the default scheme. Every
 * failure path passes the request on unchanged.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.Platform.Logging.Abstractions;
using System.Linq;
using System.Security.Claims;
using System.Threading;

namespace UiPath.IdentityServer.Authentication.Obvatro
{
    /// <summary>
    /// Handles the SSO cookie and if present the user will be marked as authenticated.
    /// </summary>
    internal class ObvatroMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly ObvatroOptions _options;
        private readonly ISystemClock _clock;
        private readonly IUiPathLogger<ObvatroMiddleware> _logger;

        public ObvatroMiddleware(RequestDelegate next, ObvatroOptions options, ISystemClock clock, IUiPathLogger<ObvatroMiddleware> logger)
        {
            _next = next;
            _options = options;
            _clock = clock;
            _logger = logger;
        }

        public async Task InvokeAsync(
            HttpContext context,
            UserManager<ApplicationUser> userManager,
            IUserClaimsPrincipalFactory<ApplicationUser> claimsFactory)
        {
            // A user authenticated under any other scheme, or not at all, goes on to the cookie
            // path and may be replaced.
            if (context.User?.Identity?.AuthenticationType == _options.DefaultScheme)
            {
                await _next(context);
                return;
            }

            // A missing cookie gives null, which the parser rejects, so the request continues
            // unauthenticated.
            var ssoCookieValue = context.Request.Cookies[_options.CookieName] ;

            _logger.LogDebug(
                "User is not authenticated, trying to read cookie. Value is {cookieValue}",
                ssoCookieValue.AsPii());
            
            if (!CustomSsoCookieParser.TryGetUsername(ssoCookieValue, out var username))
            {
                await _next(context);
                return;
            }

            // Null means either no matching user or a failed lookup. In both cases the request
            // keeps its original user.
            var principal = await GetAuthenticationResultAsync(
                username,
                userManager,
                claimsFactory,
                context.RequestAborted);
            
            if (principal != null)
            {
                if (_options.CacheToApplicationCookie)
                {
                    _logger.LogDebug("Signing the user to the application cookie");

                    // Writing the principal under the default scheme lets later requests that
                    // carry that scheme return at the first check instead of repeating the lookup.
                    await context.SignInAsync(_options.DefaultScheme, principal);
                }

                _logger.LogDebug("Setting current request user.");

                // This sets the user only for the current request and the rest of the pipeline.
                context.User = principal;
            }
            
            await _next(context);
        }
        
        private async Task<ClaimsPrincipal> GetAuthenticationResultAsync(
            string username,
            UserManager<ApplicationUser> userManager,
            IUserClaimsPrincipalFactory<ApplicationUser> claimsFactory,
            CancellationToken cancellationToken)
        {
            // Any exception, including cancellation through RequestAborted, is logged and becomes
            // a null result instead of failing the request.
            try
            {
                _logger.LogDebug("Searching for user {username}", username.AsPii());

                // The comparison uses the same normalizer Identity uses to fill
                // NormalizedUserName, which upper-cases names by default, so "abc_42" matches a
                // stored "ABC_42".
                var normalizedUserName = userManager.NormalizeName(username);
                
                // Deleted and inactive users are excluded. If several rows match, the first one
                // returned is used.
                var applicationUser = await userManager.Users
                    .Where(u => u.NormalizedUserName == normalizedUserName && !u.IsDeleted)
                    .Where(u => u.IsActive)
                    .FirstOrDefaultAsync(cancellationToken);

                if (applicationUser == null)
                {
                    _logger.LogDebug("No user found with username {username}", username.AsPii());

                    return null;
                }

                _logger.LogDebug(
                    "User found, creating claims for user id = [{userId}]", applicationUser.Id.AsNotPii());

                return await CreatePrincipal(claimsFactory, applicationUser);
            }
            catch (Exception e)
            {
                _logger.LogError(
                    e,
                    "Could not authenticate user using SSO; Cookie name: {CookieName}",
                    _options.CookieName.AsNotPii());
            }

            return null;
        }

        private async Task<ClaimsPrincipal> CreatePrincipal(
            IUserClaimsPrincipalFactory<ApplicationUser> claimsFactory,
            ApplicationUser applicationUser)
        {
            var principal = await claimsFactory.CreateAsync(applicationUser);

            // The extra claims are added only when the identity is a ClaimsIdentity. Otherwise the
            // factory's principal is returned as it is.
            if (principal.Identity is ClaimsIdentity identity)
            {
                // sub and directory_identifier both carry the user id, and idp marks a local
                // login. directory_login copies the identity's name, and auth_time is the injected
                // clock's current time in Unix seconds.
                identity.AddClaims(new[]
                {
                    new Claim("obvatro_auth", "true"),
                    new Claim("sub", applicationUser.Id.ToString(), ClaimValueTypes.String),
                    new Claim("directory_identifier", applicationUser.Id.ToString(), ClaimValueTypes.String),
                    new Claim("idp", "local", ClaimValueTypes.String),
                    new Claim("directory_login", identity.Name!, ClaimValueTypes.String),
                    new Claim("auth_time", _clock.UtcNow.ToUnixTimeSeconds().ToString(), ClaimValueTypes.String)
                });
            }

            return principal;
        }
    }
}
