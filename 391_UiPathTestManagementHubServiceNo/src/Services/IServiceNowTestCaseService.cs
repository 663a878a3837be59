using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Services;

/// <summary>
/// Test cases copied from ServiceNow (ServiceNowTestCaseService).
/// </summary>
public interface IServiceNowTestCaseService : IServiceNowEntityService<ServiceNowTestCaseDto>
{
    Task<ServiceNowAutomationIdResultDto> UpdateAutomationIdAsync(UpdateAutomationDetails updateAutomationDetails);

    Task<IEnumerable<ServiceNowTestCaseDto>> GetTestCasesForConnection(Guid connectionId);

    Task<IEnumerable<ServiceNowTestCaseDto>> GetTestCasesForConnectionByTmIds(Guid connectionId, IEnumerable<Guid> tmTestCaseIds);
}
