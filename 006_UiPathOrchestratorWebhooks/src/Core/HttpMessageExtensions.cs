using System.Net.Http;
using Polly;
using UiPath.Orchestrator.Webhooks.Configuration;
using UiPath.Orchestrator.Webhooks.Core;

namespace UiPath.Orchestrator.Webhooks.Core
{
    /// <summary>
    /// Extension methods for <see cref="HttpResponseMessage"/>.
    /// </summary>
    public static class HttpMessageExtensions
    {
        /// <summary>
        /// Gets whether the status code is transient error.
        /// </summary>
        public static bool IsTransientHttpError(this HttpResponseMessage resp) =>
            // includes client & server errors: timeout, internal, bad gateway, unavailable
            (int)resp.StatusCode >= 500 || resp.StatusCode == System.Net.HttpStatusCode.RequestTimeout;
    }
}
