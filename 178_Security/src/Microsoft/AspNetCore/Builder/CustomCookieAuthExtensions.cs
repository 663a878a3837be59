/*
 * Adds a middleware that signs users in from an SSO cookie, but only when the
 * CustomSsoCookie.Enabled setting is true; otherwise it returns the pipeline unchanged. The cookie
 * name and the caching flag come from settings. The resolved default scheme is copied onto the
 * options before they are passed to the middleware.
 */
using Microsoft.AspNetCore.Identity;
using Security.CustomCookie.Authentication;
using System;
using UiPath.Orchestrator.Configuration;
using static UiPath.Orchestrator.Configuration.SettingsProviderExtensions;

namespace Microsoft.AspNetCore.Builder
{
    public static class CustomCookieAuthExtensions
    {
        public static IApplicationBuilder UseCustomCookieAuth(this IApplicationBuilder builder, ISettingsProvider configuration, string defaultScheme = null)
        {
            // A null argument falls back to the Identity application scheme. An empty string
            // passed in is kept and then rejected by the check below.
            defaultScheme = defaultScheme ?? IdentityConstants.ApplicationScheme;

            if (string.IsNullOrEmpty(defaultScheme))
            {
                throw new ArgumentException("Default scheme can not be null, please provide the default application authentication scheme.", nameof(defaultScheme));
            }

            var ssoOptions = new CustomCookieAuthOptions
            {
                Enabled = configuration.GetBool("CustomSsoCookie.Enabled", false),
                CookieName = configuration.Get("CustomSsoCookie.CookieName", "CORPSSOCOOKIE"),
                CacheToApplicationCookie = configuration.GetBool("CustomSsoCookie.CacheToApplicationCookie", false)
            };

            bool enabled = ssoOptions?.Enabled == true;

            if (!enabled)
            {
                return builder;
            }

            ssoOptions.DefaultScheme = defaultScheme;

            return builder.UseMiddleware<CustomCookieMiddleware>(ssoOptions);
        }
    }
}
