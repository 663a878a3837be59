/*
 * Keeps ServiceNow requirement mapping rows in step with test management requirement events. A
 * created event writes the new test management id onto the row the connector made; deleted and
 * unlinked events both remove the row through one generic method. Events without a connector
 * requirement id are acknowledged and ignored. CustomNotFoundException from the requirement
 * service is logged as a warning and swallowed, so the event completes instead of failing.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.ServiceNow.Connector.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Handler;

public class ServiceNowRequirementHandler :
    IConnectorEventHandler<RequirementCreated>,
    IConnectorEventHandler<RequirementDeleted>,
    IConnectorEventHandler<RequirementUnlinked>
{
    private readonly ILogger<ServiceNowRequirementHandler> _logger;
    private readonly IMapper _mapper;
    private readonly IServiceNowRequirementService _requirementService;

    public ServiceNowRequirementHandler(ILogger<ServiceNowRequirementHandler> logger, IMapper mapper,
        IServiceNowRequirementService requirementService)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        _requirementService = requirementService ?? throw new ArgumentNullException(nameof(requirementService));
    }

    public async Task Handle(RequirementCreated message)
    {
        _logger.LogInformation($"Received {nameof(RequirementCreated)} event: {message}");

        // Ack the event/prevent requeue if the Connector did not create the requirement
        if (message.ConnectorRequirementId == Guid.Empty)
            return;

        // AutoMapper builds the command from the event; the mapping profile decides which event
        // fields fill it.
        var updateTMRequirementId = _mapper.Map<UpdateTmEntityId>(message);
        try
        {
            await _requirementService.UpdateTmEntityIdAsync(updateTMRequirementId);
        }
        catch (CustomNotFoundException e)
        {
            _logger.LogWarning($"Error when processing: {message}, Exception: {e}");
        }
    }

    public Task Handle(RequirementDeleted message)
        => DeleteRequirement(message);

    public Task Handle(RequirementUnlinked message)
        => DeleteRequirement(message);

    /// <summary>
    /// Shared by deleted and unlinked events through IConnectorRequirementEvent, so unlinking drops
    /// the ServiceNow mapping the same way deletion does.
    /// </summary>
    private async Task DeleteRequirement<T>(T message)
        where T : IConnectorRequirementEvent
    {
        // GetType gives the runtime event type name for the log, since T differs between the two
        // callers.
        _logger.LogInformation($"Received {message.GetType()} event: {message}");

        // Ack the event/prevent requeue if the Connector did not create the requirement
        if (message.ConnectorRequirementId is null || message.ConnectorRequirementId.Value == Guid.Empty)
            return;

        var deleteRequirement = _mapper.Map<DeleteConnectorEntity>(message);
        try
        {
            await _requirementService.DeleteAsync(deleteRequirement);
        }
        catch (CustomNotFoundException e)
        {
            _logger.LogWarning($"Error when processing: {message}, Exception: {e}");
        }
    }
}
