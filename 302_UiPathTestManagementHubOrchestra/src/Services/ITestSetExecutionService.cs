/*
 * Declares asynchronous operations on test set executions: creation, lookups by batch execution
 * key or id that include folder data, updates, marking synchronization complete or re-execution,
 * reset, and searches for executions whose synchronization is incomplete.
 */
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Orchestrator.Services;

public interface ITestSetExecutionService
{
    Task<TestSetExecutionDto> CreateTestSetExecutionAsync(CreateTestSetExecution createTestSetExecution);
    Task<TestSetExecutionWithFolderDto> GetByBatchExecutionKeyAsync(Guid batchExecutionKey);
    Task<TestSetExecutionWithFolderDto> GetByIdAsync(Guid id);
    /// <summary>
    /// Both update methods return a success flag paired with the execution, so a caller checks the
    /// flag before relying on the returned value.
    /// </summary>
    Task<(bool success, TestSetExecutionDto testSetExecution)> TryUpdateTestSetExecutionAsync(UpdateTestSetExecution updateTestSetExecution);
    Task<(bool success, TestSetExecutionDto testSetExecution)> TryUpdateTestSetExecutionStatusAsync(UpdateTestSetExecutionStatus updateTestSetExecutionStatus);
    Task<TestSetExecutionDto> MarkSynchronizationCompleteAsync(Guid id);
    Task<TestSetExecutionDto> MarkTestSetReExecutionAsync(Guid id);
    Task<TestSetExecutionWithFolderDto> TryResetTestSetExecutionAsync(ResetTestSetExecution command);
    Task<TestSetExecutionDto> GetFirstSynchronizationIncompleteTestSetExecution(long markerId, long markerIdUpperBound);
    /// <summary>
    /// This variant yields only the execution's Guid, while the marker-id search above returns a
    /// full DTO.
    /// </summary>
    Task<Guid> GetFirstSynchronizationIncompleteTestSetExecutionBefore(DateTime markerStartTime);
    Task<TestSetExecutionIdWithFolderKeysDto> GetOrchTestSetExecutionIdWithFolderAsync(Guid testExecutionId);
}
