/*
 * Keeps the requirement link records in step with Test Management requirement events. A created
 * event that carries a connector requirement id stores the Test Management id on that link record.
 * Deleted and unlinked events both go through one shared path that removes the link. Events
 * without a connector id are only logged, and a missing record produces a warning instead of an
 * exception.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands;
using UiPath.TestManagementHub.AzureDevOps.Connector.Services;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Handler
{
    /// <summary>
    /// handles the requirement events received from TM throug the SBE component
    /// through the handler we update the requirement entity in AzureDevOpsConnactor.DB with the TM id
    /// </summary>
    public class AzureDevOpsRequirementHandler :
          IConnectorEventHandler<RequirementCreated>,
          IConnectorEventHandler<RequirementDeleted>,
          IConnectorEventHandler<RequirementUnlinked>
    {
        private readonly ILogger<AzureDevOpsRequirementHandler> _logger;
        private readonly IMapper _mapper;
        private readonly IAzureDevOpsRequirementService _requirementService;

        public AzureDevOpsRequirementHandler(
            ILogger<AzureDevOpsRequirementHandler> logger,
            IMapper mapper,
            IAzureDevOpsRequirementService requirementService)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            _requirementService = requirementService;
        }

        public async Task Handle(RequirementCreated message)
        {
            _logger.LogInformation($"Received {nameof(RequirementCreated)} event: {message}");

            // An empty id names no link record, so the event is only logged.
            if (message.ConnectorRequirementId != Guid.Empty)
            {
                var updateTmRequirementId = _mapper.Map<UpdateTmEntityId>(message);
                try
                {
                    await _requirementService.UpdateTmEntityIdAsync(updateTmRequirementId);
                }
                catch (CustomNotFoundException e)
                {
                    // Only not-found is absorbed, so the handler completes normally; any other
                    // exception propagates to the caller.
                    _logger.LogWarning($"Error when processing: {message}, Exception: {e}");
                }
            }
        }

        public Task Handle(RequirementDeleted message) => this.DeleteRequirement(message);

        /// <summary>
        /// Unlinking is handled exactly like deletion: both remove the link record.
        /// </summary>
        public Task Handle(RequirementUnlinked message) => this.DeleteRequirement(message);

        /// <summary>
        /// Generic over IConnectorRequirementEvent so both event types share one path. Here the id
        /// is nullable, so null and empty are both skipped.
        /// </summary>
        private async Task DeleteRequirement<T>(T message) where T : IConnectorRequirementEvent
        {
            _logger.LogInformation($"Received {message.GetType()} event: {message}");

            if (message.ConnectorRequirementId.HasValue
                && message.ConnectorRequirementId.Value != Guid.Empty)
            {
                var deleteRequirement = _mapper.Map<DeleteConnectorEntity>(message);

                try
                {
                    await _requirementService.DeleteAsync(deleteRequirement);
                }
                catch (CustomNotFoundException e)
                {
                    // The warning logs the mapped command rather than the event.
                    _logger.LogWarning($"Error when processing: {deleteRequirement}, Exception: {e}");
                }
            }
        }
    }
}
