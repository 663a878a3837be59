/*
 * Empty argument type for the temporary-data purge scheduler task.
 */
namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;

public class PurgeTempDataSchedulerServiceTaskArgs
{
}
