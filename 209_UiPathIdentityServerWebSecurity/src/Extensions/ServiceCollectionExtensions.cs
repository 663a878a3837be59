/*
 * Registers the antiforgery middleware and services. AddUiPathAntiForgery reads the cookie name of
 * the given authentication scheme. It stores that name in a singleton config the filter uses, and
 * sets the expected header name. UseAntiforgeryToken adds the middleware that issues the readable
 * token cookie.
 */
using Microsoft.AspNetCore.Antiforgery;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Web.Security.Antiforgery;

namespace UiPath.IdentityServer.Web.Security.Extensions
{
    public static class ServiceCollectionExtensions
    {
        public static IApplicationBuilder UseAntiforgeryToken(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<AntiForgeryTokenMiddleware>();
        }

        public static IServiceCollection AddUiPathAntiForgery(
            this IServiceCollection services,
            string defaultAuthenticationScheme)
        {
            var cookieName = GetAuthCookieName(services, defaultAuthenticationScheme);

            var config = new UiPathAntiforgeryConfiguration()
            {
                DefaultAuthenticationCookieName = cookieName
            };

            services.AddAntiforgery(options =>
            {
                options.HeaderName = config.XsrfHeaderName;

                options.Cookie.SecurePolicy = CookieSecurePolicy.SameAsRequest;
            });

            services.AddSingleton(config);
            // TryAdd keeps a single filter registration if one exists already.
            services.TryAddSingleton<UiPathValidateAntiforgeryTokenAuthorizationFilter>();

            return services;
        }

        private static string GetAuthCookieName(IServiceCollection services, string authScheme)
        {
            // This builds a temporary provider from the registrations added so far. The name
            // therefore reflects only cookie options configured before this call.
            using (var provider = services.BuildServiceProvider())
            {
                var optionsSnapshot = provider.GetService<IOptionsSnapshot<CookieAuthenticationOptions>>();
                var cookieName = optionsSnapshot.Get(authScheme).Cookie.Name;
                return cookieName;
            }
        }
    }
}
