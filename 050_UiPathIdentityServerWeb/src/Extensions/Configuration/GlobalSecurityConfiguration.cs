using System;
using Microsoft.AspNetCore.Builder;
using NWebsec;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;

namespace UiPath.IdentityServer.Web.Extensions.Configuration
{
    /// <summary>
    /// Registers response security headers; order matters because the Swagger header reset below
    /// must run after the CSP middleware has been added.
    /// </summary>
    public static class GlobalSecurityConfiguration
    {
        public static IApplicationBuilder UseGlobalSecurity(this IApplicationBuilder app)
        {
            //Enable X-Robots-Tag, this will stop search engines from indexing the resource.
            //It does not replace the meta notation, it augments it.
            app.UseXRobotsTag(options =>
            {
                // Asks crawlers neither to index this response nor to follow its links.
                options.NoIndex().NoFollow();
            });
            //Enable X-Download-Options, which will stop Internet Explorer from showing download
            //options in the download dialog.
            app.UseXDownloadOptions();
            // Enable the XSS filter
            app.UseXXssProtection(options => options.Enabled());
            //Configure a very restrictive CSP, only allow sources from our own domain (we do not use external resources).

            //Enable the CSP, run "dotnet build" and copy the output hash from the error message. Sample message below.
            //Refused to execute inline script because it violates the following Content Security Policy directive:
            //"script-src 'self' 'sha256-vWzj0nQSu9XHZ1Z2oW7NeX8e3v4TriP7QPTjCFO81aA='".
            //Either the 'unsafe-inline' keyword, a hash("sha256-vWzj0nQSu9XHZ1Z2oW7NeX8e3v4TriP7QPTjCFO81aA="),
            //or a nonce("nonce-...") is required to enable inline execution.
            //Note that hashes do not work on Safari before version 10. 
            app.UseCsp(options => options
                .DefaultSources(c => c.SelfSrc = true)
                .ScriptSources(c =>
                {
                    // Only same-origin scripts plus the inline script whose hash is listed in
                    // GetScriptSrc may run; any change to that inline script changes its hash and
                    // blocks it.
                    c.SelfSrc = true; c.CustomSources(GetScriptSrc());
                })
                .StyleSources(c => { c.SelfSrc = true; c.UnsafeInlineSrc = true; })
                .FontSources(c => { c.SelfSrc = true; c.CustomSources("data:"); })
                .ImageSources(c => { c.SelfSrc = true; c.CustomSources("data:"); })
            );

            // Runs after UseCsp, so it overwrites the policy header with an empty value for the
            // Swagger index page only; every other path keeps the restrictive policy.
            app.Use(async (context, next) =>
            {
                //for OpenApi/Swagger: NWebsec.Middleware.CspMiddleware kills with 500 - Internal Server Error
                //if attemted access /swagger/index.html
                if (context.Request.Path == new PathString("/swagger/index.html"))
                {
                    //reset Content-Security-Policy in the response
                    context.Response.Headers["Content-Security-Policy"] = new StringValues("");
                }

                //call next middleware
                await next();
            });

            return app;
        }

        /// <summary>
        /// Each entry must be a full CSP source token in the form 'sha256-&lt;base64&gt;' for one
        /// exact inline script body.
        /// </summary>
        private static string[] GetScriptSrc()
        {
            //OpenApi (Swagger) invoke error fix
            //Hash of the inline script rendered by the Swagger UI index page.
            var src = new[]
            {
                "sha256-orD0/VhH8hLqrLxKHD/HUEMdwqX6/0ve7c5hspX5VJ8=",
            };

            return src;
        }
    }
}
