/*
 * Entry point for test execution work that spans executions and their test case logs.
 * XRayOrchestratorBackgroundTaskHandler calls SynchronizeTestExecutionAsync with a
 * TmTestExecutionId, and logs an HttpClientApiException thrown from it before failing the task.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;

namespace UiPath.TestManagementHub.XRay.Connector.Services
{
    public interface IXRayTestExecutionFacade
    {
        Task CreateTestExecutionAsync(CreateXRayTestExecution createXRayTestExecution);

        Task UpdateTestExecutionAsync(UpdateXRayTestExecution updateXRayTestExecution);

        Task DeleteTestExecutionsByConnectionIdAsync(Guid connectionId);

        Task CreateTestCaseLogAsync(CreateXRayTestCaseLog createXRayTestCaseLog);

        Task UpdateTestCaseLogAsync(UpdateXRayTestCaseLog updateXRayTestCaseLog);
        Task SynchronizeTestExecutionAsync(Guid testExecutionId);
    }
}
