/*
 * Keeps Redmine requirement links in step with Tm requirement events. A created event records the
 * new Tm requirement id against the connector requirement. Deleted and unlinked events share one
 * path that removes the connector requirement. Events with no usable connector requirement id are
 * logged and otherwise ignored.
 */
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Redmine.Connector.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Redmine.Connector.Handler;

public class RedmineRequirementHandler : IConnectorEventHandler<RequirementCreated>, IConnectorEventHandler<RequirementDeleted>, IConnectorEventHandler<RequirementUnlinked>
{
    private readonly ILogger<RedmineRequirementHandler> _logger;
    private readonly IRedmineRequirementService _requirementService;

    public RedmineRequirementHandler(
        ILogger<RedmineRequirementHandler> logger,
        IRedmineRequirementService requirementService)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _requirementService = requirementService ?? throw new ArgumentNullException(nameof(requirementService));
    }

    public async Task Handle(RequirementCreated message)
    {
        _logger.LogInformation($"Received {nameof(RequirementCreated)} event: {message}");
        // An empty Guid skips the update, leaving only the log entry.
        if (message.ConnectorRequirementId != Guid.Empty)
        {
            await _requirementService.UpdateTmRequirementIdAsync(message.ConnectorRequirementId, message.Id);
        }
    }

    public Task Handle(RequirementDeleted message) => DeleteRequirement(message);
    public Task Handle(RequirementUnlinked message) => DeleteRequirement(message);

    /// <summary>
    /// Generic over the event interface, so both event kinds reuse the same null and empty checks.
    /// </summary>
    private async Task DeleteRequirement<T>(T message) where T : IConnectorRequirementEvent
    {
        _logger.LogInformation($"Received {message.GetType()} event: {message}");
        // Both null and Guid.Empty count as absent.
        if (message.ConnectorRequirementId.HasValue && message.ConnectorRequirementId.Value != Guid.Empty)
        {
            await _requirementService.DeleteRedmineRequirementAsync(message.ConnectorRequirementId.Value);
        }
    }
}
