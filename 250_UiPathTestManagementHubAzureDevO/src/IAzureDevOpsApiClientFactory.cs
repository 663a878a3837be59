/*
 * Creates an API client from a url, a project and a pat value.
 */
namespace UiPath.TestManagementHub.AzureDevOps.Api;

public interface IAzureDevOpsApiClientFactory
{
    IAzureDevOpsApiClient CreateAzureDevOpsApiClient(string url, string project, string pat);
}
