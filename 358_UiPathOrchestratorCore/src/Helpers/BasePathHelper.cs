using Microsoft.AspNetCore.Http;

namespace UiPath.Orchestrator.Core.Helpers
{
    public static class BasePathHelper
    {
        /// <summary>
        /// The path base the application is served under, as a cookie path: "/" when there is none.
        /// </summary>
        public static string GetBasePath(HttpRequest request) =>
            request.PathBase.HasValue ? request.PathBase.Value : "/";
    }
}
