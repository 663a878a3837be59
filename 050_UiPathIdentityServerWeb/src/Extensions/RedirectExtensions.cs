/*
 * Terminal middleware that redirects every request reaching it to the frontend URL, keeping path
 * and query string; with no frontend URL nothing is registered.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System.Text;
using System.Threading.Tasks;
using IdentityServer4.Extensions;

namespace UiPath.IdentityServer.Web.Extensions
{
    public static class RedirectExtensions
    {
        public static void UseFrontendRedirect(this IApplicationBuilder app, string frontendUrl)
        {
            if (frontendUrl.IsNullOrEmpty())
            {
                return;
            }

            app.Run(context =>
            {
                // Frontend F with a request for /a?b=1 gives F/a?b=1, and Redirect answers with a
                // temporary 302.
                StringBuilder sb = new StringBuilder()
                    .Append(frontendUrl)
                    .Append(context.Request.Path)
                    .Append(context.Request.QueryString);
                context.Response.Redirect(sb.ToString());
                return Task.CompletedTask;
            });
        }
    }
}
