/*
 * Holds the JSON body of a documentation search request. It also builds the endpoint from the
 * Orchestrator server URL and the configured documentation search path.
 */
using System.Text.Json.Serialization;
using UiPath.RestAPI;
using UiPath.Studio.OnlineServices.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Models;

internal class DocumentationSearchRequestModel
{
    public string Question { get; set; } = null!;

    [JsonPropertyName("min_ntokens")]
    public int MinNTokens { get; set; }

    public string[]? Sources { get; set; }
    
    [JsonPropertyName("source_with_title")]
    public bool SourceWithTitle { get; set; }

    /// <summary>
    /// Left out of the JSON body; a new GUID is made for each instance, and the caller copies it
    /// onto the response as its Id.
    /// </summary>
    [JsonIgnore]
    public string CorrelationId { get; set; } = Guid.NewGuid().ToString();

    public string GetEndpointUrl(IOnlineServicesConnectionSettings settingsService)
    {
        var orchestratorTenantUri = new Uri(((IConnectionSettings)settingsService).ServerUrl);
        var baseUri = new Uri(orchestratorTenantUri.GetLeftPart(UriPartial.Authority));
        // Keeps only the first path segment. For the path /org/tenant/, Split('/') gives ["",
        // "org", "tenant", ""], so the result is "/org". AbsolutePath is at least "/", so index 1
        // always exists, and for a bare host it is empty, giving "/".
        var tenantUri = $"/{orchestratorTenantUri.AbsolutePath.Split('/')[1]}";

        return new Uri(baseUri, $"{tenantUri}{settingsService.OnlineServicesUrls.DocumentationSearchUrl}").AbsoluteUri;
    }
}
