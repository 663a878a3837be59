using System;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl;

/// <summary>
/// Cached test execution of a test set execution and project, kept in <see cref="OrchestratorExecutionSyncContext"/>.
/// </summary>
public class TestExecutionTuple
{
    public Guid TestSetExecutionId { get; set; }

    public Guid ProjectId { get; set; }

    public Guid TestExecutionId { get; set; }

    public bool Matches(Guid testSetExecutionId, Guid projectId)
        => TestSetExecutionId == testSetExecutionId && ProjectId == projectId;
}
