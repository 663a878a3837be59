using System.Net.Http;
using System.Threading;
using Microsoft.Rest;

namespace UiPath.DocumentUnderstanding.Persistence
{
    internal static class HttpClientFactory
    {
        /// <summary>
        /// A client whose requests go through HttpRequestContextHandler, so each carries the
        /// RequestSettings of its calling flow; transient failures are retried below it. The
        /// handler times each request, so the client itself sets no timeout.
        /// </summary>
        public static HttpClient Create()
        {
            var handler = new HttpRequestContextHandler(new RetryDelegatingHandler(new HttpClientHandler()));
            return new HttpClient(handler) { Timeout = Timeout.InfiniteTimeSpan };
        }
    }
}
