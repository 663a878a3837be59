/*
 * Small HTTP client for GET and POST calls whose result may be null instead of a response.
 */
namespace UiPath.RemoteDebugging.Agent.SignalR;

public interface IStudioWebHttpClient
{
    Task<HttpResponseMessage?> GetAsync(string uri, CancellationToken cancellationToken);

    Task<HttpResponseMessage?> PostAsync(string uri, HttpContent httpContent, CancellationToken cancellationToken);
}
