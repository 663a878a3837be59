/*
 * Contract for create, read, update and delete on stored Orchestrator synchronization tasks by
 * numeric task id. It also counts a parent's active children and the tasks tied to one test set
 * execution.
 */
using System.Threading.Tasks;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Orchestrator.Services;
public interface IOrchestratorSynchronizationTaskService
{
    Task<OrchestratorSynchronizationTaskDto> GetAsync(long taskId);
    Task<OrchestratorSynchronizationTaskDto> CreateAsync(CreateOrchestratorSynchronizationTask createORSyncTask);
    Task<OrchestratorSynchronizationTaskDto> UpdateAsync(UpdateOrchestratorSynchronizationTask updateORSyncTask);
    Task DeleteAsync(DeleteOrchestratorSynchronizationTask deleteORSyncTask);
    /// <summary>
    /// Counts only the children under this parent that are still active.
    /// </summary>
    Task<int> GetActiveChildrenCount(long parentTaskId);
    Task<int> GetTasksCountForTestSetExecutionId(long testSetExecutionId);
}
