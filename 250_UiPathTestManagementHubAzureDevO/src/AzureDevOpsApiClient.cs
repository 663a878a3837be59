/*
 * Wraps Azure DevOps REST calls for test runs, test results, work items, attachments and queries,
 * all built on the inherited Get/Post/Patch helpers with request paths rooted at the configured
 * Project. The main test flow runs in three steps. CreateTestRunsForTestExecutionAsync opens one
 * run per distinct test plan holding the given cases, CreateTestResultsForTestCaseInRunsAsync
 * posts results for a case into those runs, and SetTestRunStateAsync then updates each run's
 * state. ClientConfiguration has to be set before any call, since Project, the base URL and the
 * link URLs all read from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;
using UiPath.TestManagementHub.Common.Exceptions;

namespace UiPath.TestManagementHub.AzureDevOps.Api;

public class AzureDevOpsApiClient : AzureDevOpsHttpClient, IAzureDevOpsApiClient
{
    /// <summary>
    /// Named HttpClient registration this client asks the factory for; it is passed to the base
    /// constructor.
    /// </summary>
    public const string HttpClientName = "AzureDevOpsClient";
    private readonly ILogger<AzureDevOpsHttpClient> _logger;
    /// <summary>
    /// Query-string fragment appended to every request except the ping. Some endpoints add
    /// "-preview.1" or "-preview.2" to it, giving for example api-version=5.0-preview.2.
    /// </summary>
    private const string ApiVersion = "api-version=5.0";
    /// <summary>
    /// Priority assigned to every test result built in CreateTestResultsForTestCaseInRunsAsync.
    /// </summary>
    private const int DefaultResultPriority = 2;

    public AzureDevOpsApiClient(ILogger<AzureDevOpsHttpClient> logger, IHttpClientFactory clientFactory)
        : base(clientFactory, HttpClientName)
    {
        _logger = logger;
    }

    /// <summary>
    /// Looks up the test points of the given cases, collects the distinct plan ids they belong to
    /// and creates one run per plan. If the response or its Points list is null, the plan list is
    /// empty, no run is created and an empty sequence comes back. Example: points in plans 7, 7 and
    /// 9 yield two runs, one for plan 7 and one for plan 9.
    /// </summary>
    public async Task<IEnumerable<TestRunDto>> CreateTestRunsForTestExecutionAsync(IEnumerable<string> testCaseIds,
        string runName, string description, DateTime? executionStart, DateTime? executionFinished)
    {
        var points = await GetTestPointsForTestCasesAsync(testCaseIds);
        var planIds = points?.Points != null
            ? points.Points.Select(x => x.TestPlan.Id).Distinct()
            : Enumerable.Empty<string>();
        var testRuns = await CreateTestRunsAsync(planIds, runName, description, executionStart, executionFinished);
        return testRuns;
    }

    /// <summary>
    /// Posts one result per test point of the case into every run whose plan owns that point, and
    /// returns all created results in run order. Matching is by plan id only. A run whose plan has
    /// no point for this case is skipped without a request.
    /// </summary>
    public async Task<ICollection<TestCaseResultDto>> CreateTestResultsForTestCaseInRunsAsync(string testCaseId,
        string comment, TestResultOutcome resultOutcome, DateTime? executionStarted, DateTime? executionFinished,
        IEnumerable<TestRunDto> runs)
    {
        var points = await GetTestPointsForTestCasesAsync(new[] { testCaseId });
        var createdResults = new List<TestCaseResultDto>();

        foreach (var run in runs)
        {
            var testResults = points.Points.Where(point => point.TestPlan.Id == run.Plan.Id).Select(point =>
                new TestCaseResultDto
                {
                    Priority = DefaultResultPriority,
                    Comment = comment,
                    Outcome = resultOutcome,
                    TestPoint = new ShallowReferenceDto { Id = point.Id.ToString() },
                    StartedDate = executionStarted,
                    CompletedDate = executionFinished
                }).ToArray();

            if (testResults.Any())
            {
                var createdResult = await CreateTestResultAsync(run.Id, testResults);
                createdResults.AddRange(createdResult.Value);
            }
        }

        return createdResults;
    }

    /// <summary>
    /// Updates the state of each run in turn, allowing one retry on a 500 response. An
    /// HttpClientApiException for one run is logged and the loop moves on, so one failing run does
    /// not stop the rest; other exception types still propagate.
    /// </summary>
    public async Task SetTestRunStateAsync(IEnumerable<TestRunDto> runs, TestRunState runState)
    {
        foreach (var run in runs)
        {
            try
            {
                // The body is a fresh TestRunDto holding only the new state.
                await UpdateTestRunAsync(run.Id, new TestRunDto { State = runState }, 1);
            }
            catch (HttpClientApiException ex)
            {
                _logger.LogError($"Error completing test run. Exception: {ex}");
            }
        }
    }

    /// <summary>
    /// Creates runs one after another in planIds order, each named from runName plus the plan id:
    /// runName Nightly and plan 12 give "Nightly - Test run for plan - 12". An exception on any
    /// plan stops the loop, and runs already created stay created.
    /// </summary>
    private async Task<List<TestRunDto>> CreateTestRunsAsync(IEnumerable<string> planIds, string runName,
        string description,
        DateTime? startedDate, DateTime? completedDate)
    {
        var runs = new List<TestRunDto>();
        foreach (var planId in planIds)
        {
            var testRun =
                await CreateTestRunAsync(planId, runName + " - Test run for plan - " + planId, description,
                    startedDate, completedDate);
            runs.Add(testRun);
        }

        return runs;
    }

    /// <summary>
    /// Builds the run body, tying the run to its plan by id, and forwards it to the public
    /// CreateTestRunAsync overload.
    /// </summary>
    private async Task<TestRunDto> CreateTestRunAsync(string planId, string runName, string description,
        DateTime? startedDate, DateTime? completedDate)
    {
        var run = new TestRunDto
        {
            Name = runName,
            Comment = description,
            Plan = new ShallowReferenceDto
            {
                Id = planId
            },
            StartedDate = startedDate,
            CompletedDate = completedDate
        };

        var testRun = await CreateTestRunAsync(run);
        return testRun;
    }

    /// <summary>
    /// Posts a batch of results to one run in a single request; the reply wraps the created results
    /// in a count/value list.
    /// </summary>
    public async Task<ItemsListDto<TestCaseResultDto>> CreateTestResultAsync(string runId,
        TestCaseResultDto[] testResults)
    {
        var results = await PostAsync<ItemsListDto<TestCaseResultDto>>($"{Project}/_apis/test/Runs/{runId}/results?{ApiVersion}",
            testResults);
        return results;
    }

    /// <summary>
    /// Attaches a file, carried as a base64 stream in AttachmentDto, to one result in a run, using
    /// the preview variant of the API version.
    /// </summary>
    public async Task<TestAttachmentReferenceDto> CreateTestResultAttachmentAsync(string runId,
        string testCaseResultId, AttachmentDto attachment)
    {
        var attachmentReference =
            await PostAsync<TestAttachmentReferenceDto>($"{Project}/_apis/test/Runs/{runId}/Results/{testCaseResultId}/attachments?{ApiVersion}-preview.1",
                attachment);
        return attachmentReference;
    }

    public async Task<TestRunDto> CreateTestRunAsync(TestRunDto testRun)
    {
        var result = await PostAsync<TestRunDto>(Project + "/_apis/test/runs?" + ApiVersion, testRun);
        return result;
    }

    /// <summary>
    /// Patches a run and, on a 500 response, calls itself with one fewer retry. The exception
    /// filter matches only while maxRetries is above zero. With maxRetries 1, a second 500
    /// propagates, and any other status propagates at once. The default of 0 means no retry.
    /// </summary>
    public async Task<TestRunDto> UpdateTestRunAsync(string runId, TestRunDto testRun, int maxRetries = 0)
    {
        try
        {
            return await PatchAsync<TestRunDto>($"{Project}/_apis/test/runs/{runId}?{ApiVersion}", testRun);
        }
        catch (HttpClientApiException ex) when (ex.StatusCode == HttpStatusCode.InternalServerError && maxRetries > 0)
        {
            return await UpdateTestRunAsync(runId, testRun, maxRetries - 1);
        }
    }

    /// <summary>
    /// Lists the test suites that contain the given case id.
    /// </summary>
    public async Task<ItemsListDto<TestSuiteDto>> GetTestSuitesForTestCaseAsync(int testCaseId)
    {
        var result = await GetAsync<ItemsListDto<TestSuiteDto>>($"_apis/test/suites?testCaseId={testCaseId}&{ApiVersion}");
        return result;
    }

    /// <summary>
    /// Runs a WIQL query by posting it, wrapped in WiqlQueryDto, to the project's wiql endpoint.
    /// </summary>
    public async Task<WorkItemQueryResultDto> QueryWorkItemsAsync(string query)
    {
        var workItems = await PostAsync<WorkItemQueryResultDto>(Project + "/_apis/wit/wiql?" + ApiVersion,  new WiqlQueryDto { Query = query });
        return workItems;
    }

    /// <summary>
    /// Queries test points filtered by case ids. The same DTO type serves as both request and
    /// reply, and callers read the Points list from the reply. testCaseIds is enumerated once into
    /// a list here.
    /// </summary>
    public async Task<TestPointsQueryDto> GetTestPointsForTestCasesAsync(IEnumerable<string> testCaseIds)
    {
        var request = new TestPointsQueryDto
        {
            PointsFilter = new PointsFilterDto { TestCaseIds = testCaseIds.ToList() }
        };

        var response = await
            PostAsync<TestPointsQueryDto>(Project + "/_apis/test/points?" + ApiVersion + "-preview.2", request);

        return response;
    }

    /// <summary>
    /// Creates a work item of the given type with its title and description set through JSON Patch
    /// add operations.
    /// </summary>
    public async Task<WorkItemDto> CreateWorkItemAsync(string type, string title, string description)
    {
        var items = CreateAddWorkItemRequest(new Dictionary<string, string>
        {
            { "/fields/System.Title", title }, { "/fields/System.Description", description }
        });

        var bugWorkItem = await CreateWorkItemAsync(type, items);
        return bugWorkItem;
    }

    /// <summary>
    /// Creates a Bug, putting the description into the ReproSteps field rather than
    /// System.Description.
    /// </summary>
    public async Task<WorkItemDto> CreateBugWorkItemAsync(string title, string description)
    {
        var items = CreateAddWorkItemRequest(new Dictionary<string, string>
        {
            { "/fields/System.Title", title }, { "/fields/Microsoft.VSTS.TCM.ReproSteps", description }
        });

        var bugWorkItem = await CreateWorkItemAsync("Bug", items);
        return bugWorkItem;
    }

    public async Task<WorkItemDto> CreateWorkItemAsync(string type, PatchItemDto[] items)
    {
        // The literal $ before the type name is part of the work item create path, e.g.
        // workitems/$Bug. The body is sent as application/json-patch+json.
        var workItem = await PostAsync<WorkItemDto>($"{Project}/_apis/wit/workitems/${type}?{ApiVersion}", items,
            "application/json-patch+json");
        return workItem;
    }

    /// <summary>
    /// Turns each field path/value pair into an add operation, in the dictionary's enumeration
    /// order.
    /// </summary>
    private PatchItemDto[] CreateAddWorkItemRequest(IDictionary<string, string> fields)
    {
        var jsonWriter = fields.Select(field => new PatchItemDto
        {
            Op = "add", Path = field.Key, Value = field.Value
        }).ToArray();

        return jsonWriter;
    }

    /// <summary>
    /// Links the item to each listed item with the dependency-forward link type.
    /// </summary>
    public async Task<WorkItemDto> AddForwardLinkToWorkItemsAsync(string workItemId, string[] linkedWorkItemIds, string comment = null)
    {
        const string linkType = "System.LinkTypes.Dependency-forward";
        return await AddLinkToWorkItemsAsync(workItemId, linkedWorkItemIds, linkType, comment);
    }


    /// <summary>
    /// Builds one relation add per linked id and sends them all in a single patch of workItemId, so
    /// an empty array sends an empty patch.
    /// </summary>
    public async Task<WorkItemDto> AddLinkToWorkItemsAsync(string workItemId, string[] linkedWorkItemIds, string linkType, string comment = null)
    {
        var workItemRelations = linkedWorkItemIds.Select(id => GetLinkPatchItemDto(id, linkType, comment)).ToArray();

        var bugWorkItem = await PatchWorkItemAsync(workItemId, workItemRelations);
        return bugWorkItem;
    }

    private PatchItemDto GetLinkPatchItemDto(string linkedWorkItemId, string linkType, string comment)
    {
        // The link URL joins the scheme and authority of the configured Url to the path that
        // FormatQueryString returns for the linked item's API resource.
        var uri = new Uri(ClientConfiguration.Url);
        var uriString = FormatQueryString(uri, $"{Project}/_apis/wit/workItems/{linkedWorkItemId}");

        var patchRequest = new PatchItemDto()
        {
            Op = "add",
            Path = "/relations/-",
            Value = new ValueDto()
            {
                Rel = linkType,
                Url = new Uri($@"{uri.GetLeftPart(UriPartial.Authority)}{uriString}"),
                Attributes = new AttributesDto() { Comment = comment }
            },
        };
        return patchRequest;
    }

    /// <summary>
    /// Single-link form of AddLinkToWorkItemsAsync that builds the same relation entry inline.
    /// </summary>
    public async Task<WorkItemDto> AddLinkToWorkItemAsync(string workItemId, string linkedWorkItemId, string linkType, string comment = null)
    {
        var uri = new Uri(ClientConfiguration.Url);
        var uriString = FormatQueryString(uri, $"{Project}/_apis/wit/workItems/{linkedWorkItemId}");
        var patchItems = new[]
        {
            new PatchItemDto()
            {
                Op = "add",
                Path = "/relations/-",
                Value = new ValueDto()
                {
                    Rel = linkType,
                    Url = new Uri($@"{uri.GetLeftPart(UriPartial.Authority)}{uriString}"),
                    Attributes = new AttributesDto() { Comment = comment }

                }
            }
        };
        var workItem = await PatchWorkItemAsync(workItemId, patchItems);
        return workItem;
    }

    /// <summary>
    /// Writes three custom fields, automation id, project name and automation test name, onto the
    /// work item in one patch.
    /// </summary>
    public async Task<WorkItemDto> UpdateAutomationDetailsAsync(string workItemId, string automationId,
        string automationName, string automationProject)
    {
        const string automationIdName = "uipath.automationid";
        const string projectName = "uipath.projectname";
        const string automationTestName = "uipath.automationtestname";
        
        var items = CreateAddWorkItemRequest(new Dictionary<string, string>
        {
            { $"/fields/{automationIdName}", automationId },
            { $"/fields/{projectName}", automationProject },
            { $"/fields/{automationTestName}", automationName }
        });
        var workItem = await PatchWorkItemAsync(workItemId, items);
        return workItem;
    }

    /// <summary>
    /// Shared patch endpoint for every work item update in this class; the array is applied as JSON
    /// Patch.
    /// </summary>
    public async Task<WorkItemDto> PatchWorkItemAsync(string workItemId, PatchItemDto[] fields)
    {
        var result = await PatchAsync<WorkItemDto>($"{Project}/_apis/wit/workitems/{workItemId}?{ApiVersion}",
            fields, "application/json-patch+json");
        return result;
    }

    /// <summary>
    /// Uploads raw bytes as an octet-stream attachment, with the file name URL-escaped in the
    /// query. The content object is disposed when the method ends, after the post has completed.
    /// </summary>
    public async Task<AttachmentReferenceDto> CreateAttachmentAsync(string fileName, byte[] content)
    {
        using var attachment = new ByteArrayContent(content);
        attachment.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

        var attachmentReference =
            await PostAsyncContent<AttachmentReferenceDto>($"{Project}/_apis/wit/attachments?fileName={Uri.EscapeDataString(fileName)}&{ApiVersion}",
                attachment, "application/octet-stream");
        return attachmentReference;
    }

    /// <summary>
    /// Makes two calls in order: it uploads the bytes, then patches the work item with an
    /// AttachedFile relation pointing at the returned attachment URL. If the patch fails, the
    /// uploaded attachment stays unlinked.
    /// </summary>
    public async Task<WorkItemDto> AddAttachmentAsync(string workItemId, string fileName, byte[] content, string comment)
    {
        var attachmentReference = await CreateAttachmentAsync(fileName, content);;
        var patchItems = new[]
        {
            new PatchItemDto
            {
                Op = "add",
                Path = "/relations/-",
                Value = new ValueDto
                {
                    Rel = "AttachedFile",
                    Url = attachmentReference.Url,
                    Attributes = new AttributesDto
                    {
                        Comment = comment
                    }
                }
            }
        };

        var workItem = await PatchWorkItemAsync(workItemId, patchItems);
        return workItem;
    }

    /// <summary>
    /// Creates a query with the given name and WIQL under the folder or query identified by
    /// parentId.
    /// </summary>
    public async Task<QueryHierarchyItemDto> CreateQueryAsync(string parentId, string name, string query)
    {
        var queryHierarchyItemDto = await PostAsync<QueryHierarchyItemDto>($"{Project}/_apis/wit/queries/{parentId}?{ApiVersion}",
            new QueryDto
            {
                Name = name,
                Wiql = query
            });
        return queryHierarchyItemDto;
    }

    /// <summary>
    /// Looks up queries by the name filter, asking for at most one result with full expansion. The
    /// name goes into the URL as given.
    /// </summary>
    public async Task<QueryHierarchyItemResultDto> GetQueryAsync(string name)
    {
        var queryHierarchyItemDto =
            await GetAsync<QueryHierarchyItemResultDto>($"{Project}/_apis/wit/queries?$filter={name}&$top=1&$expand=all&{ApiVersion}");
        return queryHierarchyItemDto;
    }

    /// <summary>
    /// Fetches only the project's top-level query items, at depth 0, with full expansion.
    /// </summary>
    public async Task<QueryHierarchyItemResultDto> GetRootQueriesAsync()
    {
        var queryHierarchyItemDto =
            await GetAsync<QueryHierarchyItemResultDto>($"{Project}/_apis/wit/queries/?$depth=0&$expand=all&{ApiVersion}");
        return queryHierarchyItemDto;
    }

    /// <summary>
    /// Checks that the project is reachable by issuing a GET and discarding the body, so any
    /// failure shows only as an exception from GetAsync. It uses api-version 5.1 rather than
    /// ApiVersion.
    /// </summary>
    public async Task PingProjectAsync()
    {
        await GetAsync<JObject>($"{Project}/_apis?api-version=5.1");
    }
}
