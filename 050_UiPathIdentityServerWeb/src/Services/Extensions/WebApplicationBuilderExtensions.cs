using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Swashbuckle.AspNetCore.SwaggerUI;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Web.Security.Antiforgery;

namespace UiPath.IdentityServer.Web.Services.Extensions
{
    public static class WebApplicationBuilderExtensions
    {
        /// <summary>
        /// A browser that opens the server's own root address by hand (no page, no return URL) is
        /// sent on to the Orchestrator, the application it signs in to; with no Orchestrator
        /// address set the request goes on unchanged.
        /// </summary>
        public static IApplicationBuilder ManualRedirectFlow(this IApplicationBuilder app, AppSettings settings, ILogger logger)
        {
            return app.Use(async (context, next) =>
            {
                var path = context.Request.Path;
                if (HttpMethods.IsGet(context.Request.Method)
                    && (!path.HasValue || path.Value == "/")
                    && !context.Request.QueryString.HasValue
                    && !string.IsNullOrEmpty(settings.OrchestratorUrl))
                {
                    logger.LogInformation("Request to the server root redirected to {orchestratorUrl}.", settings.OrchestratorUrl);
                    context.Response.Redirect(settings.OrchestratorUrl);
                    return;
                }

                await next();
            });
        }

        /// <summary>
        /// The API refuses writes without the antiforgery header; the Swagger page copies the token
        /// cookie (issued by api/AntiForgery/generateswagger) into that header on each request.
        /// </summary>
        public static void InjectCustomJavascript(this SwaggerUIOptions options)
        {
            options.UseRequestInterceptor(
                "(req) => { var m = document.cookie.match(/(?:^|; )" + Antiforgery.CookieName + "=([^;]*)/); " +
                "if (m) { req.headers['" + Antiforgery.HeaderName + "'] = decodeURIComponent(m[1]); } return req; }");
        }
    }
}
