/*
 * Adds no members and carries only the inherited connection settings.
 */
namespace UiPath.TestManagementHub.Redmine.Connector.Payloads.Commands;

public class FetchTrackersFromRedmine : RedmineConfigurationBase
{
}
