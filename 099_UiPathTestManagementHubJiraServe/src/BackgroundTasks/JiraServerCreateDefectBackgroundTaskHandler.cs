/*
 * Handles the background task that creates Jira Server defects by reusing
 * JiraCreateDefectBackgroundTaskHandlerBase; it adds no behavior and forwards every constructor
 * dependency unchanged. The Server-specific parts are JiraServerApiClientFactory, which hands out
 * the basic-authentication client, and JiraServerConnectorFactory, which hands out the shared
 * JiraServerConnector. JiraServerDefectHandler names this type as its task handler, and the plugin
 * initializer registers it.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Jira.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Jira.Connector.Converters;
using UiPath.TestManagementHub.Jira.Connector.Services;
using UiPath.TestManagementHub.JiraApi.Serialization.Post;
using UiPath.TestManagementHub.JiraServer.Connector.Services.Impl;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.JiraServer.Connector.BackgroundTasks;

public class JiraServerCreateDefectBackgroundTaskHandler(ILogger<JiraServerCreateDefectBackgroundTaskHandler> logger, IMapper mapper, ISimpleServiceBus simpleServiceBus, IJiraConnectionService jiraConnectionService, IJiraDefectService jiraDefectService, IJiraRequirementService jiraRequirementService, JiraServerApiClientFactory jiraApiClientFactory, JiraServerConnectorFactory jiraConnectorFactory, IServiceProxy<IDefectAttachmentFacade> defectAttachmentFacade, DescriptionToAtlassianTextFormattingConverter defectDescriptionConverter) : JiraCreateDefectBackgroundTaskHandlerBase(logger, mapper, simpleServiceBus, jiraConnectionService, jiraDefectService, jiraRequirementService, jiraApiClientFactory, jiraConnectorFactory, defectAttachmentFacade, defectDescriptionConverter) {
}
