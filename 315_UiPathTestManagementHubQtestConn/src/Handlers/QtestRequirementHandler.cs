/*
 * Reacts to Test Manager requirement events for the qTest connector. When a requirement is created
 * from a connector record, the handler writes the new Test Manager id back onto that record.
 * Deletion and unlinking both go through one helper that deletes the connector requirement. Events
 * with no connector requirement id only get logged.
 */
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Qtest.Connector.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Qtest.Connector.Handlers;

public class QtestRequirementHandler :
    IConnectorEventHandler<RequirementCreated>,
    IConnectorEventHandler<RequirementDeleted>,
    IConnectorEventHandler<RequirementUnlinked>
{
    private readonly ILogger<QtestRequirementHandler> _logger;
    private readonly IQtestRequirementService _requirementService;

    public QtestRequirementHandler(ILogger<QtestRequirementHandler> logger, IQtestRequirementService requirementService)
    {
        // Missing dependencies fail at construction, not at the first event.
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _requirementService = requirementService ?? throw new ArgumentNullException(nameof(requirementService));
    }

    public async Task Handle(RequirementCreated message)
    {
        _logger.LogInformation($"Received {nameof(RequirementCreated)} event: {message}");
        // An empty id means the requirement did not come from this connector, so there is no
        // record to link.
        if (message.ConnectorRequirementId != Guid.Empty)
        {
            await _requirementService.UpdateTmRequirementIdAsync(message.ConnectorRequirementId, message.Id);
        }
    }

    public Task Handle(RequirementDeleted message) => DeleteRequirement(message);
    public Task Handle(RequirementUnlinked message) => DeleteRequirement(message);

    /// <summary>
    /// Generic over IConnectorRequirementEvent so that delete and unlink events share one path; the
    /// log uses the event's runtime type name.
    /// </summary>
    private async Task DeleteRequirement<T>(T message) where T : IConnectorRequirementEvent
    {
        _logger.LogInformation($"Received {message.GetType()} event: {message}");

        // Here the connector id is nullable, so both a missing id and an empty id skip the delete.
        if (message.ConnectorRequirementId.HasValue && message.ConnectorRequirementId.Value != Guid.Empty)
        {
            await _requirementService.DeleteQtestRequirementAsync(message.ConnectorRequirementId.Value);
        }
    }
}
