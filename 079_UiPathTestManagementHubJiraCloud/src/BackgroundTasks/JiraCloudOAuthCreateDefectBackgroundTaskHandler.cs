/*
 * Defect-creation background task for the Jira Cloud OAuth connector. It passes every
 * collaborator, including the Cloud OAuth API client and connector factories, straight to the
 * shared Jira base handler. The only thing it changes is how the link to a created issue is built.
 * The defect handler in this connector names this type as its task handler.
 */
using Microsoft.Extensions.Logging;
using AutoMapper;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Jira.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Jira.Connector.Converters;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Jira.Connector.Services;
using UiPath.TestManagementHub.JiraApi;
using UiPath.TestManagementHub.JiraCloudOAuth.Connector.Services.Impl;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.JiraCloudOAuth.Connector.BackgroundTasks
{
    public class JiraCloudOAuthCreateDefectBackgroundTaskHandler : JiraCreateDefectBackgroundTaskHandlerBase
    {
        public JiraCloudOAuthCreateDefectBackgroundTaskHandler(
            ILogger<JiraCloudOAuthCreateDefectBackgroundTaskHandler> logger,
            IMapper mapper,
            ISimpleServiceBus simpleServiceBus,
            IJiraConnectionService jiraConnectionService,
            IJiraDefectService jiraDefectService,
            IJiraRequirementService jiraRequirementService,
            JiraCloudOAuthApiClientFactory jiraApiClientFactory,
            JiraCloudOAuthConnectorFactory jiraConnectorFactory,
            IServiceProxy<IDefectAttachmentFacade> defectAttachmentFacade,
            DescriptionToAtlassianTextFormattingConverter defectDescriptionConverter
        ) : base(logger, mapper, simpleServiceBus, jiraConnectionService, jiraDefectService, jiraRequirementService, jiraApiClientFactory, jiraConnectorFactory, defectAttachmentFacade, defectDescriptionConverter)
        {
        }

        protected override string CreateJiraDefectUrl(JiraConnectionDto connection, string issueKey)
        {
            var jiraDefectUrl = base.CreateJiraDefectUrl(connection, issueKey);
            // Keeps the base URL for the issue key as it is and adds one fixed atlOrigin query
            // parameter, the same for every connection and issue, after a literal '?'.
            return jiraDefectUrl + "?atlOrigin=eyJpIjoiYTQ2OTA5OGU1MTM4NDk2NTk0ODM3YjcyOTVmZTdkNDIiLCJwIjoiamlyYS11aXBhdGgtaW50In0";
        }
    }
}
