/*
 * HTTP client whose requests pass through a bearer-token handler fed by an access-token provider,
 * each carrying a remote-debugging User-Agent header.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Service.Api;

namespace UiPath.RemoteDebugging.Agent.SignalR;

public class StudioWebHttpClient : HttpClient, IStudioWebHttpClient
{
    public StudioWebHttpClient(IStudioWebAccessTokenProvider accessTokenProvider)
    : base(new BearerTokenHandler((refresh, ct) => accessTokenProvider.GetTokenAsync(refresh, ct)))
    {
        DefaultRequestHeaders.Add("User-Agent", UiPathHttpHeaders.GetUserAgentValue(TelemetryHelpers.RemoteDebuggingApplicationName));
    }

    /// <summary>
    /// Forwards to the inherited HttpClient overload, so interface callers get the same handler and
    /// default headers.
    /// </summary>
    Task<HttpResponseMessage> IStudioWebHttpClient.GetAsync(string uri, CancellationToken cancellationToken)
    {
        return GetAsync(uri, cancellationToken);
    }

    Task<HttpResponseMessage> IStudioWebHttpClient.PostAsync(string uri, HttpContent httpContent, CancellationToken cancellationToken)
    {
        return PostAsync(uri, httpContent, cancellationToken);
    }
}
