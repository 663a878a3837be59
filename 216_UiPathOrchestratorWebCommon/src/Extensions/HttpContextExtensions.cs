using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace UiPath.Orchestrator.Web.Common.Extensions
{
    public static class HttpContextExtensions
    {
        public static T GetRequiredService<T>(this HttpContext httpContext) => httpContext.RequestServices.GetRequiredService<T>();
    }
}
