using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;

/// <summary>
/// A hub test execution to push to ServiceNow, filled from ServiceNowOrchestratorBackgroundTaskArgs.
/// </summary>
public class SyncTestExecution : CommandBase
{
    public Guid TmProjectId { get; set; }

    public Guid TmTestExecutionId { get; set; }
}
