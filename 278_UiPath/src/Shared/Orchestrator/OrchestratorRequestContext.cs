using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Activities.Api.Base;

namespace UiPath.Shared.Orchestrator
{
    /// <summary>What a request to the server goes with: the server's address, the robot's key and who signs it.</summary>
    public class OrchestratorRequestContext
    {
        public string OrchestratorUri { get; set; }

        public string RobotKey { get; set; }

        public IOrchestratorAccessProvider AccessProvider { get; set; }
    }

    /// <summary>Hands out the bearer token of the server's requests.</summary>
    public interface IOrchestratorAccessProvider
    {
        Task<string> GetAccessToken(bool forceRefresh, CancellationToken cancellationToken);
    }

    /// <summary>Builds the server's access provider over the designer's access provider (the server's scope).</summary>
    public class AccessProviderFactory
    {
        public IOrchestratorAccessProvider CreateAccessProvider(IAccessProvider accessProvider)
        {
            return accessProvider == null ? null : new ScopedAccessProvider(accessProvider);
        }

        private sealed class ScopedAccessProvider : IOrchestratorAccessProvider
        {
            private const string OrchestratorScopeName = "orchestrator";
            private readonly IAccessProvider _accessProvider;

            public ScopedAccessProvider(IAccessProvider accessProvider) => _accessProvider = accessProvider;

            public Task<string> GetAccessToken(bool forceRefresh, CancellationToken cancellationToken)
            {
                cancellationToken.ThrowIfCancellationRequested();
                return _accessProvider.GetAccessToken(OrchestratorScopeName, forceRefresh);
            }
        }
    }

    /// <summary>
    /// HTTP clients for the server: the timeout in milliseconds, each request signed with the context's
    /// token, asked for again once when the server answers 401.
    /// </summary>
    public static class HttpClientFactory
    {
        public static HttpClient Create(int timeout, OrchestratorRequestContext requestContext)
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

    /// <summary>A way of reading a robot's asset from the server.</summary>
    internal interface IGetAssetStrategy
    {
        Task<HttpResponseMessage> Retrieve(string assetName, CancellationToken ct, int timeout);
    }
}
