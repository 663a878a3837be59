using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Services;

/// <summary>
/// Test executions opened in ServiceNow (ServiceNowTestExecutionService).
/// </summary>
public interface IServiceNowTestExecutionService
{
    Task<ServiceNowTestExecutionDto> CreateAsync(CreateTestExecution createTestExecution);

    Task DeleteByConnectionIdAsync(Guid connectionId);

    Task DeleteByConnectionIdAndExecutionIdAsync(Guid connectionId, Guid tmTestExecutionId);

    Task<ServiceNowTestExecutionDto?> GetByTmTestExecutionIdForConnectionAsync(Guid connectionId, Guid tmTestExecutionId);
}
