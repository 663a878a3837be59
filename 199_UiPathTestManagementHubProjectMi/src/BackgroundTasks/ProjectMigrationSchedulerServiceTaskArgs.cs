/*
 * Empty argument type for the project migration scheduler service task.
 */
namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;

public sealed class ProjectMigrationSchedulerServiceTaskArgs
{
}
