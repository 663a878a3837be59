/*
 * Development helpers: one chooses how the single-page app is served during development, the other
 * forces every request under the /identity path base.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SpaServices;
using Microsoft.AspNetCore.SpaServices.AngularCli;
using System;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.IdentityServer.Web.Extensions
{
    [ExcludeFromCodeCoverage]
    public static class DevelopmentExtensions
    {
        private const string SPA_PROXY_URL = "UIPATH_SPA_PROXY_URL";
        private const string SPA_USE_ANGULAR_DEV = "UIPATH_SPA_USE_ANGULAR_DEV";
        
        /// <summary>
        /// Does nothing unless UIPATH_SPA_USE_ANGULAR_DEV equals TRUE in any letter case. An
        /// absolute URL in UIPATH_SPA_PROXY_URL then proxies to an already running dev server;
        /// otherwise the Angular CLI is started with the npm start script.
        /// </summary>
        public static void UseAngulardDev(this ISpaBuilder spa)
        {
            var useAngularDev = Environment.GetEnvironmentVariable(SPA_USE_ANGULAR_DEV);

            if (useAngularDev?.ToUpper() != "TRUE")
                return;

            spa.Options.SourcePath = "../Client/app";

            var spaProxyUrl = Environment.GetEnvironmentVariable(SPA_PROXY_URL);
            
            if (Uri.IsWellFormedUriString(spaProxyUrl, UriKind.Absolute))
            {
                spa.UseProxyToSpaDevelopmentServer(spaProxyUrl);
                return;
            }

            spa.UseAngularCliServer(npmScript: "start");
        }

        public static IApplicationBuilder UseDevelopmentPathBase(this IApplicationBuilder app)
        {
            app.UsePathBase("/identity");
            // UsePathBase has already moved a leading /identity into PathBase, so a request such
            // as /login gets a 400 with a text message, while paths under /sockjs-node pass
            // through.
            app.Use(async (context, next) =>
            {
                if (context.Request.PathBase != new PathString("/identity") && !context.Request.Path.StartsWithSegments("/sockjs-node"))
                {
                    context.Response.StatusCode = 400;
                    await context.Response.WriteAsync("All the request urls must start with /identity/");
                    return;
                }

                await next();
            });

            return app;
        }


    }
}
