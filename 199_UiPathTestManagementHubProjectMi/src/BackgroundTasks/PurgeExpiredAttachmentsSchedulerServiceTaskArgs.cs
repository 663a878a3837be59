/*
 * Empty argument type for the expired-attachment purge scheduler task.
 */
namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;

public class PurgeExpiredAttachmentsSchedulerServiceTaskArgs
{
}
