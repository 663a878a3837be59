/*
 * Adds middleware that forces every response passing through it to carry a no-store, no-cache
 * Cache-Control header. The header is written in a response-starting callback, so it replaces any
 * value that controllers or later middleware set during the same request.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;

namespace UiPath.IdentityServer.Web.Extensions.Configuration
{
    public static class ClearCacheConfiguration
    {
        private const string CacheControlKey = "cache-control";

        public static IApplicationBuilder DontUseRequestCache(this IApplicationBuilder app)
        {
            app.Use(async (context, next) =>
            {
                context.Response.OnStarting(() =>
                {
                    if (context.Response.Headers.TryGetValue(CacheControlKey, out StringValues value))
                    {
                        // The old value is removed first because adding a key that already exists
                        // in the header dictionary throws.
                        context.Response.Headers.Remove(CacheControlKey);
                    }
                    context.Response.Headers.Add(CacheControlKey, "no-store, must-revalidate, no-cache, max-age=0");

                    return Task.CompletedTask;
                });

                await next();
            });

            return app;
        }
    }
}
