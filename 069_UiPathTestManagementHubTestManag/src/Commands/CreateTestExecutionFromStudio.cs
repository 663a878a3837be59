/*
 * Command creating a test execution reported from Studio, with non-nullable start, finish and
 * reporting times and defaults that mark it as a finished Studio run.
 */
using System;
using System.ComponentModel;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateTestExecutionFromStudio : BaseEntityCommand, IProjectAware
{
    public Guid ProjectId { get; set; }

    public string SourceDetails { get; set; }

    /// <summary>
    /// Get-only, so every instance keeps Uac; Source and Status have setters and can still be
    /// changed.
    /// </summary>
    [DefaultValue(ExecutionType.Uac)]
    public ExecutionType ExecutionType { get; } = ExecutionType.Uac;

    public DateTime ExecutionStart { get; set; }

    public DateTime ExecutionFinished { get; set; }

    public DateTime ReportingDate { get; set; }

    [DefaultValue(Source.Studio)]
    public Source Source { get; set; } = Source.Studio;

    [DefaultValue(TestExecutionStatus.Finished)]
    public TestExecutionStatus Status { get; set; } = TestExecutionStatus.Finished;
}
