/*
 * Command that IProjectMigrationJobService.UpdateJobAsync takes to change job Id. Unset members
 * keep their defaults: Status None, PurgeStatus NotPurged, RetryCount 0, SkipStatusCheck true,
 * IsWebRequest false, and both execution times and Manifest null. A caller changing one field
 * therefore still sends all these values.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;

public class UpdateProjectMigrationJob : CommandBase
{
    public Guid Id { get; set; }
    public MigrationJobStatus Status { get; set; } = MigrationJobStatus.None;
    public string Details { get; set; } = string.Empty;
    public int RetryCount { get; set; } = 0;
    public DateTime? ExecutionStarted { get; set; }
    public DateTime? ExecutionFinished { get; set; }
    public PurgeStatus PurgeStatus { get; set; } = PurgeStatus.NotPurged;
    public bool SkipStatusCheck { get; set; } = true;
    public Guid ProjectId { get; set; }
    public ManifestDto Manifest { get; set; }
    public bool IsWebRequest { get; set; } = false;
}
