/*
 * Entry point for the Orchestrator integration. It covers reconciling and polling test sets and
 * their executions, and fetching robot logs, screenshots, attachments and coverage for an
 * execution. It also starts test case executions, external test set executions and re-executions,
 * and links, lists and deletes external test sets. Log and result lookups are keyed by test case
 * or automation id, test execution id and variation id together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.RequestModels;
using UiPath.TestManagementHub.Orchestrator.Services.Impl;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

namespace UiPath.TestManagementHub.Orchestrator.Services;
public interface IOrchestratorFacade
{
    Task ReconcileTestSetsLockedAsync();
    Task PollTestSetsLockedAsync();
    /// <summary>
    /// Unlike the other reconcile and poll calls, this one returns a nullable long, so callers must
    /// handle a null result.
    /// </summary>
    Task<long?> ReconcileTestSetExecutionsLockedAsync();
    Task PollTestSetExecutionsLockedAsync();
    /// <summary>
    /// Generic over RobotLogDto, so the caller chooses which log shape comes back.
    /// </summary>
    Task<IEnumerable<T>> GetRobotLogsByTestCaseLogAsync<T>(Guid testCaseId, Guid testExecutionId, string variationId) where T : RobotLogDto;
    Task<IEnumerable<long>> GetAssertionIdsWithScreenshotByTestCaseLogAsync(Guid testCaseId, Guid testExecutionId, string variationId);
    Task<T> GetOrchestratorTestCaseExecutionAsync<T>(Guid testCaseId, Guid testExecutionId, string variationId, OrchestratorTestCaseExecutionRequestModel requestModel);
    /// <summary>
    /// Both file methods return the content stream paired with a string, keyed by test execution id
    /// plus a numeric assertion or attachment id.
    /// </summary>
    Task<(Stream, string)> GetScreenshotAsStreamByAssertionIdAsync(Guid testExecutionId, long testAssertionId);
    Task<(Stream, string)> GetTestCaseExecutionAttachmentAsStreamByAttachmentIdAsync(Guid testExecutionId, long testCaseExecutionAttachmentId);
    Task<Guid> ExecuteTestCaseAsync(ExecuteTestCase executeTestCase);
    Task<TestExecutionResultDto> GetTestCaseExecutionResultAsync(Guid testExecutionId, Guid automationId, string variationId);
    Task<bool> AreTestSetsEnabledAsync();
    Task<PagingModelDto<T>> GetTestSetsAsync<T>(PagingSortingSearchRequestModel pagingQuery) where T : BaseTestSetDto;
    Task<LinkedTestSetDto> LinkTestSetAsync(Guid projectId, long testSetId, long folderId);
    Task<Uri> GetExternalTestSetUrlAsync(Guid linkId);
    Task<Guid> StartExecuteExternalAsync(StartExecuteExternal command);
    Task DeleteExternalTestSetAsync(DeleteExternalTestSet command);
    Task CreateAndExecuteTestSetAsync(CreateAndExecuteTestSet command);
    Task<IEnumerable<WorkflowCoverageDto>> GetTestExecutionCoverageAsync(Guid testExecutionId);
    Task StartReExecutionAsync(StartReExecution command);
    /// <summary>
    /// isAutoCancelation defaults to false. The bool result reports the outcome of syncing the
    /// re-execution for the given folder.
    /// </summary>
    Task<bool> SynchronizeReExecutionAsync(OrchestratorExecutionSyncContext orchestratorSyncContext, OrchestratorTestSetExecutionDto orchestratorTestSetExecution, FolderDto folder, bool isAutoCancelation = false);
}
