using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Services;

/// <summary>
/// Webhook-fed copies of ServiceNow records (requirements, test cases): the calls the webhook
/// controller and the connection handler make, whatever the record type.
/// </summary>
public interface IServiceNowEntityService<TDto>
{
    Task<TDto> CreateEntityAsync(CreateEntity createEntity);

    Task<TDto> UpdateEntityAsync(UpdateEntity updateEntity);

    Task DeleteEntityAsync(DeleteEntity deleteEntity);

    Task DeleteEntitiesByConnectionAsync(Guid connectionId);

    Task UpdateTmEntityIdAsync(UpdateTmEntityId updateTmEntityId);

    Task DeleteAsync(DeleteConnectorEntity deleteConnectorEntity);
}
