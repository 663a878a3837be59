using AutoMapper;
using UiPath.TestManagementHub.Jira.Connector.Handler;
using UiPath.TestManagementHub.Jira.Connector.Services;
using UiPath.TestManagementHub.JiraCloudOAuth.Connector.Services.Impl;

namespace UiPath.TestManagementHub.JiraCloudOAuth.Connector.Handler;

/// <summary>
/// Creates and removes the OAuth connector's connections on the app's connector events.
/// </summary>
public class JiraCloudOAuthConnectionHandler(IMapper mapper, IJiraConnectionService jiraConnectionService, IJiraRequirementService jiraRequirementService,
    IJiraDefectService jiraDefectService, JiraCloudOAuthConnectorFactory jiraConnectorFactory)
    : JiraConnectionHandlerBase(mapper, jiraConnectionService, jiraRequirementService, jiraDefectService, jiraConnectorFactory)
{
}
