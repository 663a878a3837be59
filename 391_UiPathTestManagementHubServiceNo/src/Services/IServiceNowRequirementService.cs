using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Services;

/// <summary>
/// Requirements copied from ServiceNow (ServiceNowRequirementService).
/// </summary>
public interface IServiceNowRequirementService : IServiceNowEntityService<ServiceNowRequirementDto>
{
    Task<IEnumerable<ServiceNowRequirementDto>> GetRequirementsByTmIds(IEnumerable<Guid> linkedTmhRequirements);
}
