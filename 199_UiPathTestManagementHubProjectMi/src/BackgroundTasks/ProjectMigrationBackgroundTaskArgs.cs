/*
 * Argument holder for the migration background task; it carries one migration job, null until set.
 */
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
public sealed class ProjectMigrationBackgroundTaskArgs
{
    public ProjectMigrationJobDto ProjectMigrationJob { get; set; }
}
