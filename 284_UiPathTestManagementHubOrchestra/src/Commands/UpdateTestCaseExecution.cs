/*
 * Updates a test case execution, identified by Guid, with a job key, timing, status, info and
 * order. It carries the inherited Version bytes.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;

public class UpdateTestCaseExecution : VersionedEntityCommand
{
    /// <summary>
    /// Id is the Guid of the record, while TestCaseExecutionId below is a separate numeric id, so
    /// the two must not be mixed up.
    /// </summary>
    public Guid Id { get; set; }

    public Guid JobKey { get; set; }

    public long TestCaseExecutionId { get; set; }

    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public TestExecutionStatus Status { get; set; }

    public string Info { get; set; }

    public int ExecutionOrder { get; set; }
}
