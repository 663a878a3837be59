/*
 * Builds Redmine API clients for a configuration and reports which connector type it serves.
 */
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.RedmineApi
{
    public interface IRedmineApiClientFactory
    {
        public ConnectorType ConnectorType { get; }
        IRedmineApiClient CreateRedmineApiClient(RedmineConfiguration redmineConfiguration);
    }
}
