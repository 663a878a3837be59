/*
 * Declares the asynchronous calls a client of the Orchestrator REST API offers: reading folders,
 * test set and test case executions, robot logs, assertions, attachments, coverage, packages, jobs
 * and users, and creating, starting, re-executing and deleting test sets. Most calls take a
 * FolderKeysDto to scope the request to a folder, and in two of them it defaults to null.
 * Screenshots and test case attachments come back as a stream with a MIME type and a length that
 * may be null, or as Base64 text with a MIME type. Only GetBaseUrl and GetTestSetUri return a
 * value directly rather than a Task.
 */
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.RequestModels;
using UiPath.TestManagementHub.Orchestrator.Api.DTOs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.Orchestrator.Api
{
    public interface IOrchestratorRestService
    {
        Task<IEnumerable<OrchestratorFolderDto>> GetFoldersAsync(long? folderId = null);

        Task<OrchestratorTestSetExecutionDto> GetTestSetExecutionAsync(Guid batchExecutionKey, FolderKeysDto folderKeys = null);

        /// <summary>
        /// Results are requested with a marker id and a page size. Folder keys are optional here
        /// but required by the test case variant below.
        /// </summary>
        Task<IEnumerable<OrchestratorTestSetExecutionDto>> GetTestSetExecutionsAsync(long markerId, int pageSize, FolderKeysDto folderKeys = null);

        Task<IEnumerable<OrchestratorTestCaseExecutionDto>> GetTestCaseExecutionsAsync(long testSetExecutionId, long markerId, int pageSize, FolderKeysDto folderKeys);

        Task<IEnumerable<RobotLogDto>> GetRobotLogsAsync(Guid jobKey, FolderKeysDto folderKeys);

        Task<OrchestratorTestSetExecutionDto> GetTestSetExecutionsWithAttachmentsAsync(long testSetExecutionId, FolderKeysDto folderKeys);

        Task<OrchestratorTestCaseExecutionDto> GetTestCaseExecutionAsync(long testCaseExecutionId, FolderKeysDto folderKeys, IEnumerable<OrchestratorTestCaseExecutionExpandProperty> propertiesToExpand = null);

        Task<IEnumerable<TestCaseAssertionDto>> GetTestCaseAssertionsAsync(long testCaseExecutionId, FolderKeysDto folderKeys);

        Task<IEnumerable<TestCaseExecutionAttachmentDto>> GetTestCaseExecutionAttachmentsAsync(long testCaseExecutionId, FolderKeysDto folderKeys);

        /// <summary>
        /// The content length is a nullable long, so callers must cope with a stream whose size is
        /// not given.
        /// </summary>
        Task<(Stream assertionScreenShot, string mimeType, long? contentLength)> GetAssertionScreenshotAsStreamByAssertionIdAsync(long testCaseAssertionId, FolderKeysDto folderKeys);

        /// <summary>
        /// Takes the same arguments as the stream variant but returns the image as Base64 text with
        /// its MIME type.
        /// </summary>
        Task<(string assertionBase64ScreenShot, string mimeType)> GetAssertionScreenshotAsBase64ByAssertionIdAsync(long testCaseAssertionId, FolderKeysDto folderKeys);

        /// <summary>
        /// Unlike the test case attachment call below, this returns a single OrchestratorFileDto
        /// rather than a tuple.
        /// </summary>
        Task<OrchestratorFileDto> GetTestSetExecutionAttachmentAsStreamByAttachmentIdAsync(long testSetExecutionAttachmentId, FolderKeysDto folderKeys);

        Task<(Stream attachmentStream, string mimeType, long? contentLength)> GetTestCaseExecutionAttachmentAsStreamByAttachmentIdAsync(long testCaseExecutionAttachmentId, FolderKeysDto folderKeys);

        Task<TestPackageInfoDto> GetPackageInfoByTestCaseUniqueIdAsync(Guid automationId);

        /// <summary>
        /// The throwIfNotFound flag is true unless the caller passes false.
        /// </summary>
        Task<IEnumerable<TestReleaseVersionDto>> GetReleasesForPackageVersionAsync(string packageIdentifier, string version, bool throwIfNotFound = true);

        Task<long> CreateTestSetForReleaseVersionAsync(FolderKeysDto folderKeys, BuildTestSetRequestMessageDto buildTestSetRequestMessage);

        Task<long> StartTestSetExecutionWithOptionsAsync(FolderKeysDto folderKeys, TestSetKeysDto testSetKeys, TestSetExecutionOptionsDto testSetExecutionOptions);

        Task<JobDto> GetJobByKeyAsync(FolderKeysDto folderKeys, Guid jobKey);

        /// <summary>
        /// Takes no folder keys. Paging, sorting and search come from the request model, and the
        /// result is wrapped in an OData page.
        /// </summary>
        Task<ODataPageDto<OrchestratorTestSetDto>> GetTestSetsAsync(PagingSortingSearchRequestModel pagingQuery);

        Task<OrchestratorTestSetDto> GetTestSetAsync(TestSetKeysDto testSetKeys, FolderKeysDto folderKeys, bool includeTestCases = false);

        Task<IEnumerable<string>> GetSupportedApiVersionsAsync();

        Task<bool> IsS2SEnabledAsync();

        /// <summary>
        /// This method, HasTestAutomationLicense and GetUserByKey return a Task but lack the Async
        /// suffix the other members use.
        /// </summary>
        Task<bool> IsTestAutomationEnabled();

        Task<bool> HasTestAutomationLicense();

        Task<OrchestratorUserDto> GetUserByKey(string key);

        /// <summary>
        /// GetBaseUrl and GetTestSetUri return a Uri directly. GetTestSetUri builds it from a
        /// single test set id.
        /// </summary>
        Uri GetBaseUrl();

        Uri GetTestSetUri(long testSetId);

        Task DeleteTestSetAsync(FolderKeysDto folderKeys, long testSetId);

        Task<IEnumerable<WorkflowCoverageDto>> GetTestExecutionCoverageAsync(long orchTestSetExecutionId, FolderKeysDto folderKeys);

        Task<IEnumerable<OrchestratorTestCaseExecutionDto>> ReExecuteTestCaseExecutionsAsync(FolderKeysDto folderKeys, CreateReExecution createReExecution);
    }
}
