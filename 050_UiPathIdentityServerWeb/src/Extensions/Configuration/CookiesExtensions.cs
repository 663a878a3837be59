/*
 * When enabled, registers a cookie policy that marks every SameSite=None cookie as Secure, both
 * when the cookie is appended and when it is deleted. The policy only applies to requests where
 * the cookie policy middleware runs.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace UiPath.IdentityServer.Web.Extensions.Configuration
{
    internal static class CookiesExtensions
    {

        internal static IServiceCollection ConfigureCookies(this IServiceCollection services, bool secureSameSiteNoneCookies)
        {
            if (secureSameSiteNoneCookies)
            {
                services.Configure<Microsoft.AspNetCore.Builder.CookiePolicyOptions>(options =>
                {
                    // Unspecified stops the policy from raising any cookie's SameSite mode, so the
                    // Secure flag is the only thing it changes.
                    options.MinimumSameSitePolicy = SameSiteMode.Unspecified;
                    options.OnAppendCookie = cookieContext => SecureSameSiteNoneCookies(cookieContext.CookieOptions);
                    options.OnDeleteCookie = cookieContext => SecureSameSiteNoneCookies(cookieContext.CookieOptions);
                });
            }

            return services;
        }

        private static void SecureSameSiteNoneCookies(CookieOptions options)
        {
            // Can only issue cookie if we issue a secure (https) cookie too
            if (options.SameSite == SameSiteMode.None)
            {
                options.Secure = true;
            }
        }
    }
}
