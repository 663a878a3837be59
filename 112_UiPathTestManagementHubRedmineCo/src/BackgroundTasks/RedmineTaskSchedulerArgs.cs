/*
 * Argument type with no members for the Redmine task scheduler.
 */
namespace UiPath.TestManagementHub.Redmine.Connector.BackgroundTasks;

public class RedmineTaskSchedulerArgs
{
}
