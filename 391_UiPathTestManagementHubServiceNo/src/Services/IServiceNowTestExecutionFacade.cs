using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Services;

/// <summary>
/// Synchronizes a test execution to ServiceNow (ServiceNowTestExecutionFacade).
/// </summary>
public interface IServiceNowTestExecutionFacade
{
    Task SynchronizeTestExecutionAsync(SyncTestExecution syncExecution);
}
