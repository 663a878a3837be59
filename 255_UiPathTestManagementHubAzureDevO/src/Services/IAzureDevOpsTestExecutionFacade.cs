using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Services;

/// <summary>
/// Pushes a finished test execution to Azure DevOps test runs (AzureDevOpsTestExecutionFacade).
/// </summary>
public interface IAzureDevOpsTestExecutionFacade
{
    /// <summary>
    /// Creates runs and results for the execution on every execution-synced connection of its project.
    /// </summary>
    Task SynchronizeTestExecutionAsync(SyncAzureDevOpsTestExecution syncExecution);
}
