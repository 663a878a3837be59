/*
 * Before a Jira Cloud OAuth defect is created, checks that the project has exactly one defect
 * connection and that Jira can actually be reached with it. Scheduling the defect task is left to
 * the shared base, which runs JiraCloudOAuthCreateDefectBackgroundTaskHandler. Connections are
 * looked up by the name of the connector from the Cloud OAuth connector factory, and an API client
 * is built from the chosen connection's mapped configuration. Any failure of the probe call
 * becomes a ConnectorUnauthorizedException that carries ids for diagnosis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.Jira.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Jira.Connector.Handler;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Jira.Connector.Services;
using UiPath.TestManagementHub.JiraApi;
using UiPath.TestManagementHub.JiraCloudOAuth.Connector.BackgroundTasks;
using UiPath.TestManagementHub.JiraCloudOAuth.Connector.Services.Impl;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.JiraCloudOAuth.Connector.Handler
{
    public class JiraCloudOAuthDefectHandler : JiraDefectHandlerBase<JiraCloudOAuthCreateDefectBackgroundTaskHandler>
    {
        private readonly IJiraConnectionService _jiraConnectionService;
        private readonly JiraCloudOAuthConnectorFactory _jiraConnectorFactory;
        private readonly JiraCloudOAuthApiClientFactory _jiraApiClientFactory;

        public JiraCloudOAuthDefectHandler(
            ILogger<JiraCloudOAuthDefectHandler> logger,
            IMapper mapper,
            IBackgroundTaskService<JiraBackgroundTask> taskService,
            ISimpleServiceBus simpleServiceBus,
            IOperationContextAccessor operationContext,
            IJiraConnectionService jiraConnectionService,
            JiraCloudOAuthConnectorFactory jiraConnectorFactory,
            JiraCloudOAuthApiClientFactory jiraApiClientFactory
        ) : base(logger, mapper, taskService, simpleServiceBus, operationContext)
        {
            _jiraConnectionService = jiraConnectionService;
            _jiraConnectorFactory = jiraConnectorFactory;
            _jiraApiClientFactory = jiraApiClientFactory;
        }

        protected override async Task ValidateDefectConnectionAsync(CreateConnectorDefect createDefect)
        {
            var connections = await _jiraConnectionService.GetDefectConnectionsByProjectIdAsync(_jiraConnectorFactory.Get().Name, createDefect.ProjectId);
            // Zero and several connections are both user errors: a project with two defect
            // connections fails with the count 2 formatted into the validation message, and one
            // with none fails with 0.
            if (connections.Count() != 1)
            {
                throw new CustomInvalidOperationException(
                    ApplicationErrorCode.User,
                    string.Format(ErrorCodes.Validation_Connector_Single_Defect_Connection_Per_Project, connections.Count())
                );
            }

            // Single cannot throw here because the count was just checked to be one.
            var connectionDto = connections.Single();
            var jiraApiClient = _jiraApiClientFactory.CreateJiraApiClient(_mapper.Map<JiraConfiguration>(connectionDto));

            try
            {
                // Fetching the project by its key serves only as a reachability and authorization
                // probe, and the returned project is discarded.
                await jiraApiClient.GetProjectByPrefixAsync(connectionDto.ProjectKey);
            }
            catch (Exception e)
            {
                // Every exception, not only authorization failures, is rethrown as unauthorized,
                // keeping the original as the inner exception and reusing its message.
                throw new ConnectorUnauthorizedException(e.Message, e, new Dictionary<string, object>()
                {
                    { "connectorId", connectionDto.Id },
                    { "connectorType", connectionDto.Type },
                    { "projectId", createDefect.ProjectId },
                    { "testCaseLogId", createDefect.TestCaseLogId },
                });
            }
        }
    }
}
