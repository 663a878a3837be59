/*
 * Binds the shared Jira connection handling to Jira Server through JiraServerConnectorFactory; the
 * initializer registers it for both ConnectorCreated and ConnectorDeleted events.
 */
using AutoMapper;
using UiPath.TestManagementHub.Jira.Connector.Handler;
using UiPath.TestManagementHub.Jira.Connector.Services;
using UiPath.TestManagementHub.JiraServer.Connector.Services.Impl;

namespace UiPath.TestManagementHub.JiraServer.Connector.Handler;

public class JiraServerConnectionHandler(IMapper mapper, IJiraConnectionService jiraConnectionService, IJiraRequirementService jiraRequirementService, IJiraDefectService jiraDefectService, JiraServerConnectorFactory jiraConnectorFactory)
    : JiraConnectionHandlerBase(mapper, jiraConnectionService, jiraRequirementService, jiraDefectService, jiraConnectorFactory) {
}
