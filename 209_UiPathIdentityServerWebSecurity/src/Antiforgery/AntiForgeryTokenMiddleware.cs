/*
 * Issues antiforgery tokens on each request that reaches the middleware, except sockjs-node paths
 * and requests whose PathBase is "/". GetAndStoreTokens handles the framework's own cookie token.
 * The request token is then copied into a separate cookie that scripts can read, and the request
 * is passed on to the next handler.
 */
using Microsoft.AspNetCore.Antiforgery;
using Microsoft.AspNetCore.Http;
using System.Threading.Tasks;

namespace UiPath.IdentityServer.Web.Security.Antiforgery
{
    public class AntiForgeryTokenMiddleware
    {
        private static readonly PathString _socksNodePath = new PathString("/sockjs-node");
        private readonly RequestDelegate _next;
        private readonly IAntiforgery _antiforgery;

        public AntiForgeryTokenMiddleware(RequestDelegate next, IAntiforgery antiforgery)
        {
            _next = next;
            _antiforgery = antiforgery;
        }

        public Task Invoke(HttpContext context)
        {
            if (context.Request.Path.StartsWithSegments(_socksNodePath))
            {
                return _next(context);
            }

            if (context.Request.PathBase == "/")
            {
                return _next(context);
            }

            // The cookie is scoped to the app's base path, so an app at "/identity" gets Path
            // "/identity". It is marked Secure only when the request came over HTTPS.
            var cookieOptions = new CookieOptions
            {
                HttpOnly = false, // Client-side scripts need to be able to read the token
                Path = context.Request.PathBase,
                Secure = context.Request.IsHttps
            };

            var tokenSet = _antiforgery.GetAndStoreTokens(context);
            context.Response.Cookies.Append(
                key: Antiforgery.CookieName,
                value: tokenSet.RequestToken,
                options: cookieOptions);

            return _next(context);
        }
    }
}
