/*
 * Contract for Orchestrator connection state: options go in through SetOptions and come back as
 * authenticated Options, and async lookups resolve API version, feed, folder and destination type
 * beside the HTTP clients.
 */
using System.Text;
using UiPath.CommandLine.Core.Arguments;

namespace UiPath.CommandLine.Core.Clients;

public interface IOrchestratorConnectionData
{
    void SetOptions(IOptions options);
    
    BaseAuthenticatedOptions Options { get; }
    StringBuilder AccessToken { get; }
    
    Task<string> ApiVersion();
    Task<Guid?> FeedId();
    Task<long?> FolderId();
    Task<OrchestratorDestination> DestinationType();
    HttpClient HttpClient();
    HttpClient SingleUseHttpClient { get; }
    HttpClient TestSetRequiredPropertiesWorkaroundHttpClient { get; }
}
