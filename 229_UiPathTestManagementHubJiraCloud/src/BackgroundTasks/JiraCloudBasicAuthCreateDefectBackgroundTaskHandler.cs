/*
 * Creates Jira defects as a background task for the basic-auth Jira Cloud connector. It hands the
 * base create-defect handler this connector's API client factory, connector factory and
 * description converter, and overrides only how the link to a created issue is built.
 * JiraCloudBasicAuthDefectHandler names this type as its task handler, and the plugin initializer
 * registers it.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Jira.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Jira.Connector.Converters;
using UiPath.TestManagementHub.Jira.Connector.Payloads;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Jira.Connector.Services;
using UiPath.TestManagementHub.JiraApi;
using UiPath.TestManagementHub.JiraCloud.Connector.Services.Impl;
using UiPath.TestManagementHub.Jira.Connector;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.JiraCloud.Connector.BackgroundTasks
{
    public class JiraCloudBasicAuthCreateDefectBackgroundTaskHandler : JiraCreateDefectBackgroundTaskHandlerBase
    {
        public JiraCloudBasicAuthCreateDefectBackgroundTaskHandler(
            ILogger<JiraCloudBasicAuthCreateDefectBackgroundTaskHandler> logger,
            IMapper mapper,
            ISimpleServiceBus simpleServiceBus,
            IJiraConnectionService jiraConnectionService,
            IJiraDefectService jiraDefectService,
            IJiraRequirementService jiraRequirementService,
            JiraCloudBasicAuthApiClientFactory jiraApiClientFactory,
            JiraCloudBasicAuthConnectorFactory jiraConnectorFactory,
            IServiceProxy<IDefectAttachmentFacade> defectAttachmentFacade,
            DescriptionToAtlassianTextFormattingConverter defectDescriptionConverter)
            : base(logger, mapper, simpleServiceBus, jiraConnectionService, jiraDefectService, jiraRequirementService,
                jiraApiClientFactory, jiraConnectorFactory, defectAttachmentFacade, defectDescriptionConverter)
        {
        }

        /// <summary>
        /// Builds on the base link for the issue and adds an atlOrigin query parameter. The '?'
        /// separator means the base link is expected to carry no query string of its own.
        /// </summary>
        protected override string CreateJiraDefectUrl(JiraConnectionDto connection, string issueKey)
        {
            string result = base.CreateJiraDefectUrl(connection, issueKey);
            return result + "?atlOrigin=YOUR_ATL_ORIGIN_ID";
        }
    }
}
