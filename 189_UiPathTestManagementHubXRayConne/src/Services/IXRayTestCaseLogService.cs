/*
 * Contract for storing per-test-case logs of test executions: logs are created and updated from
 * command objects, and all logs belonging to one TmTestExecutionId can be read or deleted
 * together.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;
using UiPath.TestManagementHub.XRay.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.XRay.Connector.Services
{
    public interface IXRayTestCaseLogService
    {
        Task CreateXRayTestCaseLogAsync(CreateXRayTestCaseLog createXRayTestCaseLog);

        Task UpdateXRayTestCaseLogAsync(UpdateXRayTestCaseLog updateXRayTestCaseLog);

        Task DeleteXRayTestCaseLogsByTmTestExecutionIdAsync(Guid tmTestExecutionId);

        Task<IEnumerable<XRayTestCaseLogWithKey>> GetTestCaseLogsByTmTestExecutionIdAsync(Guid tmTestExecutionId);
    }
}
