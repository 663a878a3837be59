/*
 * Background job that writes an automation reference (id, project name and test case name) into a
 * Jira issue's "UiPath Automation" custom field for one connection. It loads the connection and
 * maps it to a JiraConfiguration. It then picks the Jira client factory whose ConnectorType
 * matches the Jira counterpart of the connection's Xray type, and follows either the cloud path or
 * the on-premises path. A missing connection ends the job as Ok. Once the client work starts, any
 * failure is logged with the server URL and rethrown.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.JiraApi;
using UiPath.TestManagementHub.XRay.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.XRay.Connector.Services;

namespace UiPath.TestManagementHub.XRay.Connector.BackgroundTasks
{
    public class XRayUpdateAutomationBackgroundTaskHandler : IBackgroundTaskHandler<XRayUpdateAutomationBackgroundTaskArgs, XRayBackgroundTask>, IBackgroundTaskHandler
    {
        private readonly ILogger<XRayUpdateAutomationBackgroundTaskHandler> _logger;
        private readonly IMapper _mapper;
        private readonly IEnumerable<IJiraApiClientFactory> _jiraApiClientFactories;
        private readonly IXRayConnectionService _connectionService;
        /// <summary>
        /// Maps each Xray connection type to the Jira connector type whose client factory serves
        /// it. A type missing from this map makes the indexer throw KeyNotFoundException inside the
        /// try block, so the task fails.
        /// </summary>
        private readonly IReadOnlyDictionary<ConnectorType, ConnectorType> _xrayJiraconnectorTypeMap;

        public XRayUpdateAutomationBackgroundTaskHandler(
            ILogger<XRayUpdateAutomationBackgroundTaskHandler> logger,
            IMapper mapper,
            IEnumerable<IJiraApiClientFactory> jiraApiClientFactories,
            IXRayConnectionService connectionService)
        {
            _logger = logger;
            _mapper = mapper;
            _jiraApiClientFactories = jiraApiClientFactories;
            _connectionService = connectionService;
            _xrayJiraconnectorTypeMap = new Dictionary<ConnectorType, ConnectorType>
                    {
                        { ConnectorType.XRayOnPrem, ConnectorType.JiraOnPrem },
                        { ConnectorType.XRayCloud, ConnectorType.JiraCloud }
                    };
        }

        public async Task<BackgroundTaskResult> ExecuteAsync(XRayUpdateAutomationBackgroundTaskArgs args,
            XRayBackgroundTask backgroundTask,
            CancellationToken ct = default)
        {
            _logger.LogInformation($"Starting background task {nameof(XRayUpdateAutomationBackgroundTaskArgs)} with args: {args}");

            var connectionDto = await _connectionService.GetByIdAsync(args.ConnectionId);
            // A deleted or unknown connection is not treated as an error: the job reports Ok.
            if (connectionDto is null)
            {
                _logger.LogWarning($"Connection not found: {args.ConnectionId}");
                return BackgroundTaskResult.Ok;
            }

            var jiraConfiguration = _mapper.Map<JiraConfiguration>(connectionDto);

            try
            {
                // Single throws unless exactly one registered factory matches. For example,
                // XRayCloud needs exactly one JiraCloud factory, so either no match or duplicates
                // fail the task.
                var jiraApiClientFactory = _jiraApiClientFactories.Single(f => f.ConnectorType == _xrayJiraconnectorTypeMap[connectionDto.Type]);

                var jiraApiClient = jiraApiClientFactory.CreateJiraApiClient(jiraConfiguration);

                // Cloud issues look up the field by name on the issue itself. On-premises servers
                // resolve the field id globally and then check the issue.
                if (connectionDto.Type == ConnectorType.XRayCloud)
                {
                    var customField = await jiraApiClient.GetJiraIssueFieldAsync(args.JiraKey, XRayConnectorConstants.CustomFieldName);

                    // If the issue has no such field, nothing is written and the job still returns
                    // Ok.
                    if (customField is not null)
                    {
                        await jiraApiClient.UpdateJiraIssueAutomationAsync(
                            args.JiraKey,
                            customField.Key,
                            args.AutomationId,
                            args.AutomationProjectName,
                            args.AutomationTestCaseName);
                    }
                }
                else
                {
                    var customFields = await jiraApiClient.GetCustomFieldByNameAsync(XRayConnectorConstants.CustomFieldName);

                    if (customFields.Values.Any())
                    {
                        // When several fields share the name, only the Id of the first one
                        // returned is used.
                        var customFieldId = customFields.Values.First().Id;

                        var automationExists = await jiraApiClient
                            .UiPathAutomationExistsForIssueAsync(args.JiraKey, customFieldId);

                        // The on-premises path writes only when
                        // UiPathAutomationExistsForIssueAsync returns true for this issue and
                        // field; otherwise the job finishes as Ok without changes.
                        if (automationExists)
                        {
                            await jiraApiClient.UpdateJiraIssueAutomationAsync(
                                args.JiraKey,
                                customFieldId,
                                args.AutomationId,
                                args.AutomationProjectName,
                                args.AutomationTestCaseName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, $"Something went wrong with Jira connection to {connectionDto.ServerUrl} - connection {connectionDto.Id}");
                // Rethrowing lets the scheduler mark the task as failed, and the warning above is
                // the only record of which server and connection were involved.
                throw;
            }
            return BackgroundTaskResult.Ok;
        }
    }
}
