/*
 * Describes one test case execution to be created. It carries a numeric execution id and order,
 * Guid keys for the job, the parent test set execution and the execution itself, version strings,
 * timing, a status and free-form info.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;

public class CreateTestCaseExecution : CommandBase
{
    public long TestCaseExecutionId { get; set; }

    public Guid JobKey { get; set; }

    public Guid TestSetExecutionId { get; set; }

    public Guid UniqueId { get; set; }

    public string AppVersion { get; set; }

    public string VersionNumber { get; set; }

    /// <summary>
    /// Start and end times may be null, so the command can describe an execution that has not
    /// started or finished yet.
    /// </summary>
    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public TestExecutionStatus Status { get; set; }

    public string DataVariationIdentifier { get; set; }

    public string Info { get; set; }

    public int ExecutionOrder { get; set; }
}
