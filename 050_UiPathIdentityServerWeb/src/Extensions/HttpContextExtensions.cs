/*
 * Adds a shortcut on HttpContext for resolving required services from the request's scoped
 * container.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace UiPath.IdentityServer.Web.Extensions
{
    public static class HttpContextExtensions
    {
        public static T GetRequiredService<T>(this HttpContext httpContext) => httpContext.RequestServices.GetRequiredService<T>();
    }
}
