/*
 * Command for IProjectMigrationStepLogService.CreateAsync that records one migration step: its
 * step name, entity type, status, the folder and file it names, and an object count starting at 0,
 * tied to a job and project.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;

public class CreateProjectMigrationStepLog : CommandBase
{
    public MigrationEntityType EntityType { get; set; }

    public MigrationStatus Status { get; set; }

    public string MigrationStep { get; set; } = string.Empty;

    public string Folder { get; set; } = string.Empty;

    public string FileName { get; set; } = string.Empty;

    public int ObjectCount { get; set; } = 0;

    public Guid ProjectMigrationJobId { get; set; }
    public Guid ProjectId { get; set; }
}
