using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Services;

/// <summary>
/// ServiceNow connections (ServiceNowConnectionService); the token checks back the webhook calls.
/// </summary>
public interface IServiceNowConnectionService : IConnectionService<ServiceNowConnectionDto, CreateServiceNowConnection>
{
    Task<bool> CheckRequirementCapabilityByTokenAsync(string token);

    Task<bool> CheckTestCaseCapabilityByTokenAsync(string token);

    Task<IEnumerable<ServiceNowConnectionDto>> GetDefectConnectionsByTmProjectIdAsync(Guid tmProjectId);

    Task<IEnumerable<ServiceNowConnectionDto>> GetExecutionConnectionsByTmProjectIdAsync(Guid tmProjectId);
}
