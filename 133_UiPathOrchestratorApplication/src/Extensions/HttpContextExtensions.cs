using Microsoft.AspNetCore.Http;
using System;
using System.Linq;

namespace UiPath.Orchestrator.Application.Extensions
{
    public static class HttpContextExtensions
    {
        /// <summary>
        /// Check whether this request is prefixed by any API path, e.g. /odata, /api etc.
        /// </summary>
        /// <param name="httpContext"></param>
        /// <returns></returns>
        public static bool IsApiRequest(this HttpContext httpContext)
        {
            // Matches whole segments only, ignoring case: "/API/x" matches, "/apix" does not.
            return ApiPaths.Any(s => httpContext.Request.Path.StartsWithSegments(s, StringComparison.OrdinalIgnoreCase));
        }

        // keep this in sync with PathServerApiController!
        private static readonly string[] ApiPaths = new[] {
            "/odata",
            "/api",
            "/analytics",
            "/monitoring",
            "/tasks",
            "/forms",
            "/doc-understanding",
            "/account",
            "/antiforgery",
        };
    }
}
