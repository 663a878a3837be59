/*
 * Hands out the one injected API client after giving it a new configuration built from url,
 * project and token.
 */
namespace UiPath.TestManagementHub.AzureDevOps.Api;

public class AzureDevOpsApiClientFactory : IAzureDevOpsApiClientFactory
{
    private readonly IAzureDevOpsApiClient _azureDevOpsApiClient;

    public AzureDevOpsApiClientFactory(IAzureDevOpsApiClient azureDevOpsApiClient)
    {
        _azureDevOpsApiClient = azureDevOpsApiClient;
    }

    /// <summary>
    /// Each call overwrites the configuration on the same shared instance, so any earlier holder of
    /// it now talks to the new url and project.
    /// </summary>
    public IAzureDevOpsApiClient CreateAzureDevOpsApiClient(string url, string project, string pat)
    {
        _azureDevOpsApiClient.ClientConfiguration = new AzureDevOpsConfiguration(url, project, pat);
        return _azureDevOpsApiClient;
    }
}
