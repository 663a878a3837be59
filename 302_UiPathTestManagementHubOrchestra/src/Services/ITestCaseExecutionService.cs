/*
 * Contract for stored test case execution records. They can be looked up by Orchestrator job key,
 * by test set execution, or by unique id within a test set execution with an optional variation
 * id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Orchestrator.Services
{
    public interface ITestCaseExecutionService
    {
        Task<TestCaseExecutionDto> CreateTestCaseExecutionAsync(CreateTestCaseExecution createTestCaseExecution);
        Task<TestCaseExecutionDto> GetByJobKeyAsync(Guid jobKey);
        Task<IEnumerable<TestCaseExecutionDto>> GetByTestSetExecutionId(Guid testSetExecutionId);
        Task<TestCaseExecutionDto> GetByUniqueIdTestSetExecutionIdVariationId(Guid uniqueId, Guid testSetExecutionId, string variationId = null);
        /// <summary>
        /// Both Try methods return the record together with a bool, so callers read the outcome
        /// from the flag rather than from the record alone.
        /// </summary>
        Task<(TestCaseExecutionDto, bool)> TryUpdateTestCaseExecutionAsync(UpdateTestCaseExecution updateTestCaseExecutionStatus);
        Task<(TestCaseExecutionDto, bool)> TryUpdateTestCaseExecutionStatusAsync(UpdateTestCaseExecutionStatus updateTestCaseExecutionStatus);
        /// <summary>
        /// Marks the record found by its Orchestrator job key as fully synchronized.
        /// </summary>
        Task<TestCaseExecutionDto> MarkSynchronizationCompleteAsync(Guid jobKey);
        Task BulkDeleteAsync(IEnumerable<Guid> testCaseExecutionIds);
        /// <summary>
        /// Stores the job key and numeric execution id on the record with the given Guid.
        /// </summary>
        Task<TestCaseExecutionDto> UpdateTestCaseExecutionAsync(Guid id, Guid jobKey, long testCaseExecutionId);        
    }
}
