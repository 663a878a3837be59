/*
 * Handles connector creation and deletion events for the basic-auth Jira Cloud connector. All
 * behaviour comes from the base handler, which this class supplies with the basic-auth connector
 * factory so that the base works with this connector type.
 */
using AutoMapper;
using UiPath.TestManagementHub.Jira.Connector.Handler;
using UiPath.TestManagementHub.Jira.Connector.Services;
using UiPath.TestManagementHub.JiraCloud.Connector.Services.Impl;

namespace UiPath.TestManagementHub.JiraCloud.Connector.Handler
{
    public class JiraCloudBasicAuthConnectionHandler : JiraConnectionHandlerBase
    {
        public JiraCloudBasicAuthConnectionHandler(IMapper mapper,
            IJiraConnectionService jiraConnectionService,
            IJiraRequirementService jiraRequirementService,
            IJiraDefectService jiraDefectService,
             JiraCloudBasicAuthConnectorFactory jiraConnectorFactory) : base(mapper,
            jiraConnectionService, jiraRequirementService, jiraDefectService, jiraConnectorFactory)
        {
        }
    }
}
