using UiPath.TestManagementHub.ServiceNow.Api;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Services;

/// <summary>
/// Pushes the test case logs of an execution to ServiceNow (ServiceNowResultPusher).
/// </summary>
public interface IServiceNowResultPusher
{
    Task Push(
        IServiceNowApiClient client,
        Guid connectionId,
        TestExecutionDto tmTestExecution,
        TestCaseLogDto[] tmTestCaseLogs,
        IDictionary<Guid, string> tmTestCaseIdToSysId);
}
