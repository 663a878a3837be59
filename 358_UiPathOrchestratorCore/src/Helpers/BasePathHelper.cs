using Microsoft.AspNetCore.Http;

namespace UiPath.Orchestrator.Core.Helpers
{
    public static class BasePathHelper
    {
        /// <summary>
        /// The application's base path (the request's path base), or "/" when it runs at the root.
        /// </summary>
        public static string GetBasePath(HttpRequest request)
        {
            return request.PathBase.HasValue ? request.PathBase.Value : "/";
        }
    }
}
