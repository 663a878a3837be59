/*
 * Adds the cookie sign-in middleware only when the Authentication:Obvatro section binds with
 * Enabled true. The caller's default scheme is written onto the bound options before they are
 * passed to the middleware.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;

namespace UiPath.IdentityServer.Authentication.Obvatro
{
    public static class ObvatroExtensions
    {
        public static IApplicationBuilder UseObvatro(
            this IApplicationBuilder builder,
            string defaultScheme,
            IConfiguration configuration)
        {
            // The scheme is checked before configuration is read, so a missing scheme throws even
            // when the feature is disabled.
            if (string.IsNullOrEmpty(defaultScheme))
                throw new System.ArgumentException(
                    "Default scheme can not be null, please provide the default application authentication scheme.", nameof(defaultScheme));

            var obvatroConfig = configuration.GetSection("Authentication:Obvatro").Get<ObvatroOptions>();
            // A missing section binds to null, which is also treated as disabled.
            if (obvatroConfig?.Enabled != true)
            {
                return builder;
            }

            obvatroConfig.DefaultScheme = defaultScheme;

            return builder.UseMiddleware<ObvatroMiddleware>(obvatroConfig);
        }
    }
}
