/*
 * An HTTP client for Studio Web with GET and POST calls that can take a master job id.
 */
namespace UiPath.RemoteAgent.Services;

public interface IStudioWebHttpClient
{
    void SetMasterJobId(Guid masterJobId);

    Task<HttpResponseMessage> GetAsync(string uri, CancellationToken cancellationToken);
    Task<HttpResponseMessage> PostAsync(string uri, HttpContent httpContent, CancellationToken cancellationToken);
}
