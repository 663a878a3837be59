using System.Net;
using System.Net.Http;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.Service.Api;

namespace UiPath.RemoteAgent.Services;

/// <summary>The HTTP client of the cloud services that a packaging job calls (the apps service).</summary>
public interface ICloudHttpClient
{
    System.Net.Http.Headers.HttpRequestHeaders DefaultRequestHeaders { get; }

    Task<HttpResponseMessage> PostAsync(string uri, HttpContent content, CancellationToken cancellationToken);

    Task<HttpResponseMessage> GetWithRetryPolicyAsync(string uri, CancellationToken cancellationToken);
}

/// <summary>
/// Sends the agent's bearer token and user agent; a GET is tried again, up to three times in all,
/// while the server answers 5xx, 408 or 429, or the request fails.
/// </summary>
public class CloudHttpClient : HttpClient, ICloudHttpClient
{
    private const int Attempts = 3;

    public CloudHttpClient(IAccessTokenProvider accessTokenProvider)
        : base(new BearerTokenHandler(accessTokenProvider.GetTokenAsync))
    {
        DefaultRequestHeaders.Add("User-Agent", UiPathHttpHeaders.GetUserAgentValue(TelemetryHelpers.RemoteAgentApplicationName));
    }

    Task<HttpResponseMessage> ICloudHttpClient.PostAsync(string uri, HttpContent content, CancellationToken cancellationToken) =>
        PostAsync(uri, content, cancellationToken);

    public async Task<HttpResponseMessage> GetWithRetryPolicyAsync(string uri, CancellationToken cancellationToken)
    {
        for (var attempt = 1; ; attempt++)
        {
            try
            {
                var response = await GetAsync(uri, cancellationToken);
                if (attempt == Attempts || !IsTransient(response.StatusCode))
                {
                    return response;
                }
            }
            catch (HttpRequestException) when (attempt < Attempts)
            {
            }

            await Task.Delay(TimeSpan.FromMilliseconds(200 * attempt), cancellationToken);
        }
    }

    private static bool IsTransient(HttpStatusCode status) =>
        (int)status >= 500 || status == HttpStatusCode.RequestTimeout || status == HttpStatusCode.TooManyRequests;
}
