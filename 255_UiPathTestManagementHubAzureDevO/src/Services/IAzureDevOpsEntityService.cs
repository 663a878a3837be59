using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Services;

/// <summary>
/// Webhook-fed copies of Azure DevOps work items (requirements, test cases): the calls the webhook
/// controller and the handlers make, whatever the work item kind.
/// </summary>
public interface IAzureDevOpsEntityService<TDto>
{
    Task<TDto> CreateAzureDevOpsEntityAsync(CreateAzureDevOpsEntity createAzureDevOpsEntity);

    Task<TDto> UpsertAzureDevOpsEntityAsync(UpdateAzureDevOpsEntity updateAzureDevOpsEntity);

    Task DeleteAzureDevOpsEntityAsync(DeleteAzureDevOpsEntity deleteAzureDevOpsEntity);

    Task DeleteAzureDevOpsEntitiesByConnectionAsync(Guid connectionId);

    Task UpdateTmEntityIdAsync(UpdateTmEntityId updateTmEntityId);

    Task DeleteAsync(DeleteConnectorEntity deleteConnectorEntity);
}
