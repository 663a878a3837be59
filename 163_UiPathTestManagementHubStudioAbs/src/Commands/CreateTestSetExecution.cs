/*
 * Command that records a test set run for a project, with start, finish and reporting times and
 * optional passed and failed counts.
 */
using System.ComponentModel;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Studio.Abstractions.DTOs;
using UiPath.TestManagementHub.Studio.Abstractions.Enums;

namespace UiPath.TestManagementHub.Studio.Abstractions.Commands;

public class CreateTestSetExecution : BaseEntityCommand, IProjectAware
{
    /// <summary>
    /// Get-only, so this is always Uac, as on the test case execution command.
    /// </summary>
    [DefaultValue(ExecutionType.Uac)]
    public ExecutionType ExecutionType { get; } = ExecutionType.Uac;
    public DateTime ExecutionFinished { get; set; }
    public TestSetExecutionResult? ExecutionResult { get; set; }
    public DateTime ExecutionStart { get; set; }
    public Guid ProjectId { get; set; }
    public DateTime ReportingDate { get; set; }
    /// <summary>
    /// Source and Status start as Studio and Finished but, unlike ExecutionType, callers can
    /// overwrite them.
    /// </summary>
    [DefaultValue(ExecutionSource.Studio)]
    public ExecutionSource Source { get; set; } = ExecutionSource.Studio;
    [DefaultValue(ExecutionStatus.Finished)]
    public ExecutionStatus Status { get; set; } = ExecutionStatus.Finished;
}
