/*
 * Read-only connection settings that a client exposes through its ClientConfiguration property.
 */
namespace UiPath.TestManagementHub.AzureDevOps.Api;

public interface IAzureDevOpsConfiguration
{
    string PAT { get; }
    string Project { get; }
    string Url { get; }
}
