/*
 * State shared across one migration run: IProjectMigrationProcessor.Process receives it beside the
 * job, so a step can read paths, manifest and attachment ids that another step set, or flag an
 * error with a message. Log attachment ids stay Guid.Empty until assigned.
 */
using System;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
public sealed class ProjectMigrationBackgroundTaskContext
{
    public bool IsError { get; set; }
    public string ErrorMessage { get; set; }

    public string PackageFileFullName { get; set; }
    public string MigrationJobTempDirectory { get; set; }
    public Guid ObjectMigrationLogAttachmentId { get; set; } = Guid.Empty;
    public Guid StepMigrationLogAttachmentId { get; set; } = Guid.Empty;
    public ManifestDto Manifest { get; set; }
    public Guid? ExportedProjectPackageAttachmentId { get; set; } = null;
    public string RedirectUrl { get; set; }
}
