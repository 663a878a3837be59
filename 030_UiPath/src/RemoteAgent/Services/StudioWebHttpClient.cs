/*
 * An HttpClient for Studio Web calls whose handler is given the token provider's GetTokenAsync to
 * attach a bearer token, and which sends the remote debugging User-Agent header by default.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Service.Api;
using UiPath.RemoteDebugging.Agent.SignalR;

namespace UiPath.RemoteAgent.Services;

public class StudioWebHttpClient : HttpClient, IStudioWebHttpClient
{
    private readonly IStudioWebAccessTokenProvider _accessTokenProvider;

    public StudioWebHttpClient(IStudioWebAccessTokenProvider accessTokenProvider)
        : base(new BearerTokenHandler(accessTokenProvider.GetTokenAsync))
    {
        DefaultRequestHeaders.Add("User-Agent", UiPathHttpHeaders.GetUserAgentValue(TelemetryHelpers.RemoteDebuggingApplicationName));
        _accessTokenProvider = accessTokenProvider;
    }

    /// <summary>
    /// SetMasterJobId only forwards the id to the token provider.
    /// </summary>
    public void SetMasterJobId(Guid masterJobId) => _accessTokenProvider.SetMasterJobId(masterJobId);

    /// <summary>
    /// The explicit interface methods forward to the base HttpClient, so interface callers get the
    /// same headers and token handler as direct calls.
    /// </summary>
    Task<HttpResponseMessage> IStudioWebHttpClient.GetAsync(string uri, CancellationToken cancellationToken) => base.GetAsync(uri, cancellationToken);

    Task<HttpResponseMessage> IStudioWebHttpClient.PostAsync(string uri, HttpContent httpContent, CancellationToken cancellationToken) => base.PostAsync(uri, httpContent, cancellationToken);
}
