/*
 * Contract for test execution records. Each record is tied to a test set execution and a project
 * and grouped by batch execution key. It also publishes a synchronized event and sends a finish
 * command for a run.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Orchestrator.Services
{
    public interface ITestExecutionService
    {
        Task<Guid> CreateTestExecutionAsync(CreateTestExecution command);
        Task<bool> HasTestExecutionAsync(Guid testSetExecutionId, Guid projectId);
        Task<Guid> UpdateTestExecutionAsync(TestSetExecutionDto testSetExecution, Guid projectId);
        Task<IEnumerable<TestExecutionDto>> UpdateTestExecutionsAsync(TestSetExecutionDto testSetExecution);
        Task<IEnumerable<TestExecutionDto>> GetByBatchExecutionKeyAsync(Guid batchExecutionKey);
        Task<Guid?> GetIdByTestSetExecutionIdAndProjectId(Guid testSetExecutionId, Guid projectId);
        /// <summary>
        /// Looks up the id by project, batch and test set execution and updates the record in the
        /// same call. The returned id is nullable.
        /// </summary>
        Task<Guid?> GetIdAndUpdateAsync(Guid projectId, Guid batchExecutionKey, Guid testSetExecutionId);
        Task<Guid?> GetTestSetExecutionIdByIdAsync(Guid id);
        Task<IEnumerable<TestExecutionDto>> GetAllByTestSetExecutionIdAsync(Guid testSetExecutionId); 
        /// <summary>
        /// runId defaults to 1 here, while SendFinishCommand requires the caller to pass it.
        /// </summary>
        Task PublishOrchestratorSynchronizedEvent(Guid testExecutionId, Guid projectId, int runId = 1);
        Task SendFinishCommand(Guid testExecutionId, int runId);
    }
}
