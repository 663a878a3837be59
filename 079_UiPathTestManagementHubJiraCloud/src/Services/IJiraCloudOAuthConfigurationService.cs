/*
 * Extends the Jira configuration service with an authorization step, which the Cloud OAuth
 * controller calls with a command built from the request and the route id.
 */
using System.Threading.Tasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Jira.Connector.Services;

namespace UiPath.TestManagementHub.JiraCloudOAuth.Connector.Services;

public interface IJiraCloudOAuthConfigurationService : IJiraConfigurationService
{
    Task AuthorizeConnectorAsync(AuthorizeConnector authorizeConnector);
}
