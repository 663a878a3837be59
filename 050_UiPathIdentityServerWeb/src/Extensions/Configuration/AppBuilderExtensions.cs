/*
 * Chooses the request path base at startup: a configured PathBase wins, otherwise Development and
 * IntegrationTests environments get the fixed development base, and any other environment keeps no
 * path base.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using UiPath.IdentityServer.Application.Settings;
using IdentityServer4.Extensions;

namespace UiPath.IdentityServer.Web.Extensions.Configuration
{
    public static class AppBuilderExtensions
    {
        public static IApplicationBuilder UsePathBaseFromEnv(this IApplicationBuilder app, IHostEnvironment environment, WebServerSettings webServerSettings)
        {
            // An empty configured value counts as unset and falls through to the environment
            // check.
            if (!webServerSettings.PathBase.IsNullOrEmpty())
            {
                app.UsePathBase(new PathString(webServerSettings.PathBase));
            } 
            else if (environment.IsDevelopment() || environment.IsIntegrationTests())
            {
                app.UseDevelopmentPathBase();
            }

            return app;
        }
    }
}
