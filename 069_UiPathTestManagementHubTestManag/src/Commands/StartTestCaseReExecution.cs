using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

/// <summary>
/// Re-runs selected test case logs of an execution.
/// </summary>
public class StartTestCaseReExecution : CommandBase
{
    public Guid TestExecutionId { get; set; }
    public IEnumerable<Guid> TestCaseLogIds { get; set; }
    public Guid ProjectId { get; set; }
    /// <summary>
    /// Falls back to the enum default (Manual) when not given.
    /// </summary>
    public ExecutionType ExecutionType { get; set; } = default;
}
