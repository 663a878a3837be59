/*
 * Tells real connections apart from the separator, add and manage entries by comparing against
 * those three shared instances; any other value counts as regular.
 */
namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Models
{
    public static class IntegrationServiceConnectionExtensions
    {
        public static bool IsRegularConnection(this IntegrationServiceConnection connection)
        {
            return connection != IntegrationServiceConnection.SeparatorConnection && connection != IntegrationServiceConnection.AddConnection && connection != IntegrationServiceConnection.ManageConnections;
        }
    }
}
