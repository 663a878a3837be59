using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Services;

/// <summary>
/// Test case logs already pushed to ServiceNow (ServiceNowTestCaseLogService).
/// </summary>
public interface IServiceNowTestCaseLogService
{
    Task<ServiceNowTestCaseLogDto> CreateAsync(CreateTestCaseLog createTestCaseLog);

    Task DeleteByConnectionIdAsync(Guid connectionId);

    Task DeleteByConnectionIdAndExecutionIdAsync(Guid connectionId, Guid tmTestExecutionId);

    Task<IEnumerable<TestCaseLogDto>> GetSyncedAsync(Guid connectionId, Guid testExecutionId);
}
