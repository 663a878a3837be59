/*
 * Builds a command for creating a test execution from one of two test set execution DTO shapes. It
 * also takes the test set name and the ids that tie the record to a project, a test set and,
 * optionally, an existing test execution. Both constructors copy the batch key, times, status and
 * name in the same way. They differ only in whether the source id is carried over.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;

public class CreateTestExecution : CommandBase
{
    /// <summary>
    /// Builds the command from an OrchestratorTestSetExecutionDto. No id is read from that DTO, so
    /// TestSetExecutionId stays null when this overload is used.
    /// </summary>
    public CreateTestExecution(OrchestratorTestSetExecutionDto testSetExecution, string testSetName, Guid projectId, Guid? testSetId, Guid? testExecutionId = null)
    {
        this.BatchExecutionKey = testSetExecution.BatchExecutionKey;
        this.StartTime = testSetExecution.StartTime;
        this.EndTime = testSetExecution.EndTime;
        this.Status = testSetExecution.Status;
        this.Name = testSetExecution.Name;
        this.TestSetName = testSetName;
        this.TmProjectId = projectId;
        this.TmTestSetId = testSetId;
        this.TmExecutionId = testExecutionId;
    }

    /// <summary>
    /// Builds the command from a TestSetExecutionDto and, unlike the other constructor, copies its
    /// Id into TestSetExecutionId.
    /// </summary>
    public CreateTestExecution(TestSetExecutionDto testSetExecution, string testSetName, Guid projectId, Guid? testSetId, Guid? testExecutionId = null)
    {
        this.TestSetExecutionId = testSetExecution.Id;
        this.BatchExecutionKey = testSetExecution.BatchExecutionKey;
        this.StartTime = testSetExecution.StartTime;
        this.EndTime = testSetExecution.EndTime;
        this.Status = testSetExecution.Status;
        this.Name = testSetExecution.Name;
        this.TestSetName = testSetName;
        this.TmProjectId = projectId;
        this.TmTestSetId = testSetId;
        this.TmExecutionId = testExecutionId;
    }

    /// <summary>
    /// This id is null when the command comes from the OrchestratorTestSetExecutionDto constructor
    /// and set when it comes from the TestSetExecutionDto one.
    /// </summary>
    public Guid? TestSetExecutionId { get; set; }

    public Guid BatchExecutionKey { get; set; }

    public string Name { get; set; }

    public string TestSetName { get; set; }

    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public TestExecutionStatus Status { get; set; }

    public Guid TmProjectId { get; set; }

    public Guid? TmTestSetId { get; set; }

    /// <summary>
    /// This stays null when the caller omits the optional constructor argument.
    /// </summary>
    public Guid? TmExecutionId { get; set; }
}
