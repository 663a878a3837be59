/*
 * Command for IProjectMigrationStepLogService.UpdateAsync that sets the status and object count
 * (default 0) on step log Id within a job and project.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;

public class UpdateProjectMigrationStepLog : CommandBase
{
    public Guid Id { get; set; }
    public MigrationStatus Status { get; set; }
    public int ObjectCount { get; set; } = 0;

    public Guid ProjectMigrationJobId { get; set; }
    public Guid ProjectId { get; set; }
}
