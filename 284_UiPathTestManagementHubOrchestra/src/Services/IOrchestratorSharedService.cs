/*
 * Shared operations for reading test execution data and checking licensing and permissions. The
 * reads chain together: first the test case execution id and folder keys are resolved, that result
 * feeds the assertion lookup, and the assertion ids with folder keys then feed the screenshot
 * stream. Robot logs, a single screenshot and the licence, S2S and admin checks stand on their
 * own.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.DTOs;
using System;
using UiPath.TestManagementHub.Orchestrator.Api.DTOs;
using System.IO;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Services;

public interface IOrchestratorSharedService
{
    /// <summary>
    /// By default a missing test case execution makes this throw. Passing false asks for no throw
    /// instead.
    /// </summary>
    Task<TestExecutionIdWithFolderKeysDto> GetTestCaseExecutionIdAndFolderKeysAsync(Guid testCaseId, Guid testExecutionId, string variationId, bool throwIfTestCaseExecutionNotFound = true);

    Task<IEnumerable<TestCaseAssertionDto>> GetAssertionsByTestCaseLogAsync(TestExecutionIdWithFolderKeysDto testExecutionInfo);

    /// <summary>
    /// Screenshots come back as an async stream, so callers consume them with await foreach one at
    /// a time.
    /// </summary>
    IAsyncEnumerable<AttachmentContentDto> GetScreenshotsByTestCaseLogAsync(List<long> assertionIds, FolderKeysDto folderKeys);

    /// <summary>
    /// Returns the screenshot content together with an integrity hash, as a tuple.
    /// </summary>
    Task<(Stream stream, string integrityHash)> GetScreenshotAsStreamByAssertionIdAsync(Guid testExecutionId, long testAssertionId);

    /// <summary>
    /// T must derive from RobotLogDto, so callers choose the concrete log shape that is returned.
    /// </summary>
    Task<IEnumerable<T>> GetRobotLogsByTestCaseLogAsync<T>(Guid testCaseId, Guid testExecutionId, string variationId) where T : RobotLogDto;
    ValueTask<bool> HasTestAutomationLicense();
    ValueTask<bool> IsS2SEnabledAsync();
    Task<bool> IsAdmin(string userKey);
}
