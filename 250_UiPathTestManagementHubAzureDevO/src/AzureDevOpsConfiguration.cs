/*
 * Immutable holder for the organization URL, project name and personal access token that the
 * client reads on every request.
 */
namespace UiPath.TestManagementHub.AzureDevOps.Api;

public class AzureDevOpsConfiguration : IAzureDevOpsConfiguration
{
    public AzureDevOpsConfiguration(string url, string project, string personalAccessToken)
    {
        PAT = personalAccessToken;
        Project = project;
        Url = url;
    }

    public string PAT { get; }

    public string Project { get; }

    public string Url { get; }
}
