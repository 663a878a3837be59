/*
 * Arguments holding a test-management project id and a test execution id.
 */
using System;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.BackgroundTasks;

public class AzureDevOpsOrchestratorBackgroundTaskArgs
{
    public Guid TmProjectId { get; set; }

    public Guid TmTestExecutionId { get; set; }
}
