/*
 * Declares the async operations the program uses against one Azure DevOps project: linking,
 * creating and patching work items, building test runs and results, attaching files, and saving or
 * reading stored queries. Results come back as the DTOs from the Payloads namespace.
 */
using UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.AzureDevOps.Api;

public interface IAzureDevOpsApiClient
{
    /// <summary>
    /// Settable, so the url, project and token a client works with can be swapped after creation;
    /// the factory takes the same three values.
    /// </summary>
    IAzureDevOpsConfiguration ClientConfiguration { get; set; }
    Task<WorkItemDto> AddForwardLinkToWorkItemsAsync(string workItemId, string[] linkedWorkItemIds, string comment = null);
    Task<WorkItemDto> AddLinkToWorkItemsAsync(string workItemId, string[] linkedWorkItemIds, string linkType, string comment = null);
    Task<WorkItemDto> AddLinkToWorkItemAsync(string workItemId, string linkedWorkItemId, string linkType, string comment = null);
    Task<ItemsListDto<TestCaseResultDto>> CreateTestResultAsync(string runId, TestCaseResultDto[] testResults);
    /// <summary>
    /// The runs returned here are the input for CreateTestResultsForTestCaseInRunsAsync and
    /// SetTestRunStateAsync, which both take an IEnumerable of TestRunDto.
    /// </summary>
    Task<IEnumerable<TestRunDto>> CreateTestRunsForTestExecutionAsync(IEnumerable<string> testCaseIds, string runName, string description, DateTime? executionStart, DateTime? executionFinished);
    Task SetTestRunStateAsync(IEnumerable<TestRunDto> runs, TestRunState runState);
    Task<ICollection<TestCaseResultDto>> CreateTestResultsForTestCaseInRunsAsync(string testCaseId, string comment, TestResultOutcome resultOutcome, DateTime? executionStarted, DateTime? executionFinished, IEnumerable<TestRunDto> runs);
    Task<TestAttachmentReferenceDto> CreateTestResultAttachmentAsync(string runId, string testCaseResultId, AttachmentDto attachment);
    Task<TestRunDto> CreateTestRunAsync(TestRunDto testRun);
    Task<WorkItemDto> CreateBugWorkItemAsync(string title, string description);
    Task<WorkItemDto> CreateWorkItemAsync(string type, string title, string description);
    /// <summary>
    /// Overload taking raw patch operations, such as an item with Op set to
    /// AzureConstants.PatchAdd, instead of a title and description.
    /// </summary>
    Task<WorkItemDto> CreateWorkItemAsync(string type, PatchItemDto[] items);
    Task<WorkItemQueryResultDto> QueryWorkItemsAsync(string query);
    Task<TestPointsQueryDto> GetTestPointsForTestCasesAsync(IEnumerable<string> testCaseIds);
    /// <summary>
    /// Takes the test case id as an int, while the other methods take ids as strings.
    /// </summary>
    Task<ItemsListDto<TestSuiteDto>> GetTestSuitesForTestCaseAsync(int testCaseId);
    Task<WorkItemDto> PatchWorkItemAsync(string workItemId, PatchItemDto[] fields);
    Task<WorkItemDto> UpdateAutomationDetailsAsync(string workItemId, string automationId, string automationName, string automationProject);
    /// <summary>
    /// maxRetries defaults to 0 when the caller leaves it out.
    /// </summary>
    Task<TestRunDto> UpdateTestRunAsync(string runId, TestRunDto testRun, int maxRetries = 0);
    Task<AttachmentReferenceDto> CreateAttachmentAsync(string fileName, byte[] content);
    Task<WorkItemDto> AddAttachmentAsync(string workItemId, string fileName, byte[] content, string comment);
    Task<QueryHierarchyItemDto> CreateQueryAsync(string parentId, string name, string query);
    Task<QueryHierarchyItemResultDto> GetQueryAsync(string name);
    Task<QueryHierarchyItemResultDto> GetRootQueriesAsync();
    Task PingProjectAsync();
}
