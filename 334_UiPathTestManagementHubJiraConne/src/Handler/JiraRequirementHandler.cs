/*
 * Keeps stored Jira requirements in step with test-management requirement events. A creation event
 * that carries a connector requirement id links that record to the new test-management requirement
 * id. Deletion and unlink events share one path that removes the Jira requirement record, if the
 * event names one.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Jira.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Jira.Connector.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Jira.Connector.Handler;

public class JiraRequirementHandler : IConnectorEventHandler<RequirementCreated>,
    IConnectorEventHandler<RequirementDeleted>,
    IConnectorEventHandler<RequirementUnlinked>
{
    private readonly ILogger<JiraRequirementHandler> _logger;
    private readonly IJiraRequirementService _requirementService;

    public JiraRequirementHandler(ILogger<JiraRequirementHandler> logger, IJiraRequirementService requirementService)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _requirementService = requirementService;
    }

    public async Task Handle(RequirementCreated message)
    {
        _logger.LogInformation($"Received {nameof(RequirementCreated)} event: {message}");

        // Guid.Empty means the requirement did not come from Jira, so there is nothing to link.
        if (message.ConnectorRequirementId != Guid.Empty)
        {
            await _requirementService.UpdateTmRequirementIdAsync(message.ConnectorRequirementId, message.Id);
        }
    }

    public Task Handle(RequirementDeleted message) => DeleteRequirement(message);

    public Task Handle(RequirementUnlinked message) => DeleteRequirement(message);

    /// <summary>
    /// The constraint gives both event types a shared nullable ConnectorRequirementId, so one
    /// method serves deletion and unlinking alike.
    /// </summary>
    private async Task DeleteRequirement<T>(T message) where T : IConnectorRequirementEvent
    {
        _logger.LogInformation($"Received {message.GetType()} event: {message}");

        // Both null and Guid.Empty are treated as "no Jira requirement" and skipped without any
        // call to the service.
        if (message.ConnectorRequirementId.HasValue && message.ConnectorRequirementId.Value != Guid.Empty)
        {
            await _requirementService.DeleteJiraRequirementAsync(message.ConnectorRequirementId.Value);
        }
    }
}
