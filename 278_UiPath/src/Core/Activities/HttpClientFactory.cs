using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared.Orchestrator;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// HTTP clients for the server: the timeout in milliseconds, each request signed with the context's
    /// token, asked for again once when the server answers 401.
    /// </summary>
    public static class HttpClientFactory
    {
        public static HttpClient Create(int timeout, OrchestratorRequestContext requestContext = null)
        {
            var handler = new AuthenticationHandler(requestContext?.AccessProvider) { InnerHandler = new HttpClientHandler() };
            return new HttpClient(handler) { Timeout = TimeSpan.FromMilliseconds(timeout) };
        }

        private sealed class AuthenticationHandler : DelegatingHandler
        {
            private readonly IOrchestratorAccessProvider _accessProvider;

            public AuthenticationHandler(IOrchestratorAccessProvider accessProvider) => _accessProvider = accessProvider;

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                if (_accessProvider == null)
                    return await base.SendAsync(request, cancellationToken);
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await _accessProvider.GetAccessToken(false, cancellationToken));
                var response = await base.SendAsync(request, cancellationToken);
                if (response.StatusCode != System.Net.HttpStatusCode.Unauthorized || request.Content != null)
                    return response;
                response.Dispose();
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await _accessProvider.GetAccessToken(true, cancellationToken));
                return await base.SendAsync(request, cancellationToken);
            }
        }
    }

}
