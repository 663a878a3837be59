/*
 * Adds the cookie-based sign-in middleware only when the "Authentication:Obvatro" configuration
 * section exists and sets Enabled to true, and copies the caller's default scheme into the bound
 * options.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace UiPath.IdentityServer.Authentication.Sellezo
{
    public static class ObvatroExtensions
    {
        public static IApplicationBuilder UseObvatro(this IApplicationBuilder builder, string defaultScheme, IConfiguration configuration)
        {
            // The scheme is checked before configuration is read, so an empty value throws even
            // when the feature is disabled.
            if (string.IsNullOrEmpty(defaultScheme))
            {
                throw new System.ArgumentException("Default scheme can not be null, please provide the default application authentication scheme.", nameof(defaultScheme));
            }

            var options = configuration.GetSection("Authentication:Obvatro").Get<ObvatroOptions>();
            if (options?.Enabled != true)
            {
                return builder;
            }

            options.DefaultScheme = defaultScheme;
            return builder.UseMiddleware<ObvatroMiddleware>(options);
        }
    }
}
