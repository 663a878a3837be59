using System;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl;

/// <summary>
/// Cached link of an orchestrator test set, in a project, to a test set (null when none is linked),
/// kept in <see cref="OrchestratorExecutionSyncContext"/>.
/// </summary>
public class LinkedTestSetTuple
{
    public TestSetKeysDto OrchestratorTestSetKeys { get; set; }

    public Guid ProjectId { get; set; }

    public Guid? TestSetId { get; set; }

    public bool Matches(TestSetKeysDto testSetKeys, Guid projectId)
        => ProjectId == projectId
            && OrchestratorTestSetKeys.TestSetId == testSetKeys.TestSetId
            && OrchestratorTestSetKeys.TestSetKey == testSetKeys.TestSetKey;
}
