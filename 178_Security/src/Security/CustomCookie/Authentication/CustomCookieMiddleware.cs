/*
 * Authenticates requests from the SSO cookie when they are not already signed in with the default
 * scheme. The cookie is parsed into a username, and the user service builds a ClaimsPrincipal from
 * it. On success that principal becomes the request's user, and it is also signed into the default
 * scheme if caching is on. Every path ends by calling the next middleware.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using UiPath.Orchestrator.Application.Users;

namespace Security.CustomCookie.Authentication
{
    internal class CustomCookieMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly CustomCookieAuthOptions _options;
        private readonly ILogger<CustomCookieMiddleware> _logger;

        public CustomCookieMiddleware(RequestDelegate next, CustomCookieAuthOptions options, ILogger<CustomCookieMiddleware> logger)
        {
            _next = next;
            _options = options;
            _logger = logger;
        }

        public Task InvokeAsync(HttpContext context)
        {
            // Requests already authenticated with the default scheme skip the cookie lookup and
            // the user search.
            if (context.User?.Identity?.AuthenticationType == _options.DefaultScheme)
            {
                return _next(context);
            }

            return InvokeAsyncInternal(context);
        }

        private async Task InvokeAsyncInternal(HttpContext context)
        {
            var cookieValue = context.Request.Cookies[_options.CookieName];
            _logger.LogDebug("User is not authenticated, trying to read cookie {CookieName}", _options.CookieName);

            // A missing, blank or incomplete cookie leaves the request as it is and just continues
            // the pipeline.
            if (!CustomSsoCookieParser.TryGetUsername(cookieValue, out var username))
            {
                await _next(context);
                return;
            }

            var authenticationResult = await GetAuthenticationResultAsync(username, context);

            if (authenticationResult != null)
            {
                if (_options.CacheToApplicationCookie)
                {
                    _logger.LogDebug($"Signing the user to the application cookie");
                    // This runs only when CacheToApplicationCookie is set; the principal is handed
                    // to the sign-in handler of DefaultScheme.
                    await context.SignInAsync(_options.DefaultScheme, authenticationResult);
                }

                _logger.LogDebug($"Setting current request user.");
                context.User = authenticationResult;
            }

            await _next(context);
        }

        private async Task<ClaimsPrincipal> GetAuthenticationResultAsync(string username, HttpContext context)
        {
            try
            {
                // The user service is resolved from RequestServices on each request, because the
                // middleware instance is built once for the app.
                var userService = context.RequestServices.GetRequiredService<IUserService>();

                _logger.LogDebug("Searching for user {username}", username);

                return await userService.CreateIdentityByUsernameAsync(username);
            }
            catch (Exception ex)
            {
                // Any failure, including a missing service registration, is logged and turned into
                // null, so the request goes on without a user being set.
                _logger.LogError(ex, "Could not authenticate user using SSO; Cookie name: {CookieName}", _options.CookieName);

                return null;
            }
        }
    }
}
