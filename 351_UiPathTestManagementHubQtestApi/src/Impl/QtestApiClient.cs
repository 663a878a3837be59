/*
 * Wraps the v3 REST endpoints of a test-management service (projects, test cases, suites, runs,
 * logs, requirements, fields, webhooks, comments, defects, attachments) on top of
 * ConnectorHttpClient, whose GetAsync, PostAsync, PutAsync and DeleteAsync do the transport.
 * Initialize hands the configuration to the auth handler, and the client then reads its base URL
 * (Domain) and its bearer token from that handler. Request bodies go through shared Newtonsoft
 * settings. List endpoints are read page by page through two loops: one for results wrapped in an
 * Items list, one for bare JSON arrays.
 */
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Net.Mime;
using System.Security;
using UiPath.TestManagementHub.Connectors.Api.Client;
using UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;

namespace UiPath.TestManagementHub.Qtest.Api.Impl;

public class QtestApiClient: ConnectorHttpClient, IQtestApiClient
{
    public const string HttpClientName = "QtestApiClient";
    
    /// <summary>
    /// DefaultValueHandling.Ignore drops default values from request bodies as well as nulls, so a
    /// DTO whose Id is 0 or whose flag is false sends no such field at all. Dates are written in
    /// UTC with milliseconds and a trailing Z.
    /// </summary>
    private static readonly JsonSerializerSettings _qTestSerializerSettings = new ()
    {
        DateTimeZoneHandling = DateTimeZoneHandling.Utc,
        DateFormatString = "yyyy-MM-ddTHH:mm:ss.fffZ",
        NullValueHandling = NullValueHandling.Ignore,
        DefaultValueHandling = DefaultValueHandling.Ignore
    };
    
    private const string FileNameHeader = "File-Name";
    /// <summary>
    /// Shared state for every call: it holds the configuration, supplies the base URL and gives out
    /// the access and refresh tokens.
    /// </summary>
    private readonly IQtestAuthHandler _authHandler;
    /// <summary>
    /// Used by both paging loops. They stop only on an empty page, so a last page of exactly 999
    /// items costs one more request that comes back empty.
    /// </summary>
    public const int PageSize = 999;
    
    public QtestApiClient(IQtestAuthHandler authHandler, IHttpClientFactory clientFactory) : base(clientFactory, HttpClientName) =>
        _authHandler = authHandler;
    
    /// <summary>
    /// Each new client gets the current token as a Bearer Authorization header. When the token
    /// string is null or empty, no header is set and the request goes out without one.
    /// </summary>
    protected override IHttpClientWrapper CreateClient(string contentType = MediaTypeNames.Application.Json)
    {
        var client = base.CreateClient(contentType);
        var token = Token.SecureStringToString();
        if (!string.IsNullOrEmpty(token))
            client.Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return client;
    }
    
    protected override Task ValidateResponseAsync(HttpResponseMessage response) => response.ValidateResponseAsync();
    
    /// <summary>
    /// Read from the auth handler on each access, so requests follow whatever configuration was
    /// last passed to Initialize.
    /// </summary>
    protected override string BaseUrl => _authHandler.Domain;

    public void Initialize(QtestConfiguration configuration) => _authHandler.SetClientConfiguration(configuration);

    /// <summary>
    /// Returns the same token string that CreateClient attaches. The method has no await, so it
    /// blocks on the auth handler through Token and runs synchronously.
    /// </summary>
    public async Task<string> GetAccessToken() => Token.SecureStringToString();

    public async Task<string> GetRefreshToken()
    {
        var refreshToken = await _authHandler.GetRefreshToken();
        return refreshToken.SecureStringToString();
    }
    
    /// <summary>
    /// Each read blocks on GetToken through .Result, so every client creation and every
    /// GetAccessToken call asks the handler again.
    /// </summary>
    private SecureString Token => _authHandler.GetToken().Result;
    
    public Task<ProjectDto> GetProject(int projectId) => GetAsync<ProjectDto>($"api/v3/projects/{projectId}");
    
    /// <summary>
    /// The query ends with '?' because GetPagedResponse appends "page=..&amp;pageSize=.." directly
    /// to it.
    /// </summary>
    public Task<IEnumerable<TestCaseDto>> GetTestCases(int projectId) => GetPagedResponse<TestCaseDto>($"api/v3/projects/{projectId}/test-cases?");
    
    public Task<TestCaseDto> GetTestCase(int projectId, int testCaseId) => GetAsync<TestCaseDto>($"api/v3/projects/{projectId}/test-cases/{testCaseId}");

    public Task<IEnumerable<TestCaseDto>> GetTestCaseVersions(int projectId, int testCaseId) => GetAsync<IEnumerable<TestCaseDto>>($"api/v3/projects/{projectId}/test-cases/{testCaseId}/versions");
    
    public Task<IEnumerable<TestSuiteDto>> GetTestSuites(int projectId) => GetAsync<IEnumerable<TestSuiteDto>>($"api/v3/projects/{projectId}/test-suites?parentId={0}"); // parentId is mandatory for this, so 0 means project root
    
    public Task<TestLogDto> GetLastTestLog(int projectId, int testRunId) => GetAsync<TestLogDto>($"api/v3/projects/{projectId}/test-runs/{testRunId}/test-logs/last-run");
    
    public Task<TestSuiteDto> GetTestSuite(int projectId, int testSuiteId) => GetAsync<TestSuiteDto>($"api/v3/projects/{projectId}/test-suites/{testSuiteId}");
    
    /// <summary>
    /// The trailing '&amp;' lets GetPaginatedResponse add its page parameters after the filter
    /// parameters.
    /// </summary>
    public Task<IEnumerable<TestRunDto>> GetTestRuns(int projectId, int parentId, string parentType) => GetPaginatedResponse<TestRunDto>($"api/v3/projects/{projectId}/test-runs?parentId={parentId}&parentType={parentType}&");
    
    public Task<TestCaseDto> UpdateTestCase(int projectId, TestCaseDto testCase) => PutAsync<TestCaseDto>($"api/v3/projects/{projectId}/test-cases/{testCase.Id}", testCase, MediaTypeNames.Application.Json);
    
    public async Task<IEnumerable<CommentDto>> GetComments(int projectId, int testRunId)
    {
        // Reads only one page of the wrapped result. A null response or null Items list yields an
        // empty sequence.
        var result = await GetAsync<PaginatedResultDto<CommentDto>>($"api/v3/projects/{projectId}/test-runs/{testRunId}/comments");
        return result?.Items ?? [];
    }
    
    public Task<CommentDto> UpdateComment(int projectId, int testRunId, int commentId, CommentDto comment) => PutAsync<CommentDto>($"api/v3/projects/{projectId}/test-runs/{testRunId}/comments/{commentId}", comment, MediaTypeNames.Application.Json);

    public Task<WebhookDto> RegisterWebhook(WebhookDto webhook) => PostAsync<WebhookDto>("api/v3/webhooks", webhook, MediaTypeNames.Application.Json);
    
    public Task DeleteWebhook(WebhookDto webhook) => DeleteAsync($"api/v3/webhooks/{webhook.Id}");
    
    public Task<IEnumerable<WebhookDto>> GetRegisteredWebhooks() => GetAsync<IEnumerable<WebhookDto>>("api/v3/webhooks");
    
    public Task<WebhookDto> UpdateWebhook(WebhookDto webhook) => PutAsync<WebhookDto>($"api/v3/webhooks/{webhook.Id}", webhook, MediaTypeNames.Application.Json);
    
    public Task<IEnumerable<RequirementDto>> GetRequirements(int projectId) => GetPagedResponse<RequirementDto>($"api/v3/projects/{projectId}/requirements?");
    
    public Task<RequirementDto> GetRequirement(int projectId, int requirementId) => GetAsync<RequirementDto>($"api/v3/projects/{projectId}/requirements/{requirementId}");
    
    public Task<RequirementDto> UpdateRequirement(int projectId, RequirementDto requirement) => PutAsync<RequirementDto>($"api/v3/projects/{projectId}/requirements/{requirement.Id}", requirement, MediaTypeNames.Application.Json);

    public Task<TestSuiteDto> UpdateTestSuite(int projectId, TestSuiteDto testSuite) => PutAsync<TestSuiteDto>($"api/v3/projects/{projectId}/test-suites/{testSuite.Id}", testSuite, MediaTypeNames.Application.Json);

    public Task<PaginatedResultDto<T>> QuerySearch<T>(int projectId, QueryDto query) => PostAsync<PaginatedResultDto<T>>($"api/v3/projects/{projectId}/search", query, MediaTypeNames.Application.Json);

    public Task<DefectDto> CreateDefect(int projectId, DefectDto defect) => PostAsync<DefectDto>($"api/v3/projects/{projectId}/defects", defect, MediaTypeNames.Application.Json);

    public Task<TestRunDto> CreateTestRun(int projectId, string parentType, TestRunDto testRun) => PostAsync<TestRunDto>($"api/v3/projects/{projectId}/test-runs?parentType={parentType}&parentId={testRun.ParentId}", testRun, MediaTypeNames.Application.Json);

    /// <summary>
    /// The run id goes in the query string along with parentType and parentId, not in the path as
    /// it does for the other updates.
    /// </summary>
    public Task<TestRunDto> UpdateTestRun(int projectId, string parentType, TestRunDto testRun) => PutAsync<TestRunDto>($"api/v3/projects/{projectId}/test-runs?parentType={parentType}&testRunId={testRun.Id}&parentId={testRun.ParentId}" , testRun, MediaTypeNames.Application.Json);

    public Task<TestLogDto> UpdateTestLog(int projectId, int testRunId, int testLogId, TestLogDto testLog) => PutAsync<TestLogDto>($"api/v3/projects/{projectId}/test-runs/{testRunId}/test-logs/{testLogId}", testLog, MediaTypeNames.Application.Json);

    public Task<TestSuiteDto> CreateTestSuite(int projectId, TestSuiteDto testSuite) => PostAsync<TestSuiteDto>($"api/v3/projects/{projectId}/test-suites?parentId={0}", testSuite, MediaTypeNames.Application.Json);

    public Task<TestLogDto> CreateTestLog(int projectId, int testRunId, TestLogDto testLog) => PostAsync<TestLogDto>($"api/v3/projects/{projectId}/test-runs/{testRunId}/test-logs", testLog, MediaTypeNames.Application.Json);

    public Task<IEnumerable<FieldDto>> GetSiteFields(string objectType) => GetAsync<IEnumerable<FieldDto>>($"api/v3/fields/{objectType}");

    public Task<IEnumerable<FieldAllowedValueDto>> GetSiteFieldAllowedValues(string objectType, int objectId) => GetAsync<IEnumerable<FieldAllowedValueDto>>($"api/v3/fields/{objectType}/{objectId}/allowed-values");

    public Task<IEnumerable<FieldDto>> GetProjectFields(int projectId, string objectType) => GetAsync<IEnumerable<FieldDto>>($"api/v3/projects/{projectId}/settings/{objectType}/fields");

    public Task<IEnumerable<FieldAllowedValueDto>> GetProjectFieldAllowedValues(int projectId, string objectType, int objectId) =>GetAsync<IEnumerable<FieldAllowedValueDto>>($"api/v3/projects/{projectId}/settings/{objectType}/fields/{objectId}/allowed-values");

    public Task<FieldDto> CreateField(int projectId, string objectType, FieldRequestDto fieldRequest) => PostAsync<FieldDto>($"api/v3/projects/{projectId}/settings/{objectType}/fields", fieldRequest, MediaTypeNames.Application.Json);

    public Task DeleteField(int projectId, string objectType, int fieldId) => DeleteAsync($"api/v3/projects/{projectId}/settings/{objectType}/fields/{fieldId}");

    /// <summary>
    /// Sends a PUT with a null body. The approval is carried by the URL alone.
    /// </summary>
    public Task<TestCaseDto> ApproveTestCase(int projectId, int testCaseId) => PutAsync<TestCaseDto>($"api/v3/projects/{projectId}/test-cases/{testCaseId}/approve", null, MediaTypeNames.Application.Json);
    
    // query param does not support cross-compatibility between apis, so we should build style in query params
    private async Task<IEnumerable<T>> GetPaginatedResponse<T>(string query)
    {   
        // Used for endpoints that wrap each page in an object with Items. Example: page 1 returns
        // 999 items, page 2 returns 3 and page 3 returns none, so three requests are made and 1002
        // items are returned. A null response or null Items list counts as empty and ends the
        // loop.
        var allItems = new List<T>();
        var currentPage = 1;
        
        while (true)
        {
            var items = await GetAsync<PaginatedResultDto<T>>($"{query}page={currentPage}&pageSize={PageSize}");
            allItems.AddRange(items?.Items ?? []);
            currentPage++;
            if (items is { Items.Count: > 0 })
                continue;
            break;
        }
        return allItems;
    }
    
    private async Task<IEnumerable<T>> GetPagedResponse<T>(string query)
    {   
        // Used for endpoints that return each page as a bare JSON array. It ends the loop the same
        // way: a null or empty list stops it, and nothing from that response is added.
        var allItems = new List<T>();
        var currentPage = 1;
        
        while (true)
        {
            var items = await GetAsync<List<T>>($"{query}page={currentPage}&pageSize={PageSize}");
            if (items is { Count: > 0 })
                allItems.AddRange(items!);
            currentPage++;

            if(items is not { Count: > 0 }) break;
        }
        return allItems;
    }
    

    public async Task<IEnumerable<FieldAllowedValueDto>> GetTypeAllowedValuesAsync(int projectId, string objectType)
    {
        var items = await GetProjectFields(projectId, objectType);
        // Matches the label "Type" with an exact, case-sensitive comparison. SingleOrDefault
        // throws if two fields carry that label. If none does, filter is null and reading Id
        // throws on the next line. A field with a null Label makes the Equals call throw.
        var filter = items.SingleOrDefault(x => x.Label.Equals("Type"));
        return await GetProjectFieldAllowedValues(projectId, objectType, filter!.Id);
    }
    
    public async Task<AttachmentDto> AddAttachmentAsync(int projectId, string objectType, int objectId, string fileName, byte[] content, string contentType)
    {
        // The using disposes the content only after the awaited post completes.
        using var payload = new ByteArrayContent(content);
        // A null contentType falls back to application/octet-stream, so raw bytes are always sent
        // with some media type.
        payload.Headers.ContentType = new MediaTypeHeaderValue(contentType ?? MediaTypeNames.Application.Octet);
        payload.Headers.Add(FileNameHeader, fileName); // fileName must exist in a blob handle
        return await base.PostAsyncContent<AttachmentDto>($"api/v3/projects/{projectId}/{objectType}/{objectId}/blob-handles", payload, MediaTypeNames.Application.Json);
    }
    
    public Task<CommentDto> AddCommentToDefectAsync(int projectId, int defectId, CommentDto content) => PostAsync<CommentDto>($"api/v3/projects/{projectId}/defects/{defectId}/comments", content, MediaTypeNames.Application.Json);

    public Task<CommentDto> AddCommentToTestRun(int projectId, int testRunId, CommentDto content)=> PostAsync<CommentDto>($"api/v3/projects/{projectId}/test-runs/{testRunId}/comments", content, MediaTypeNames.Application.Json);

    /// <summary>
    /// Every JSON body built by the base class goes through here, so the null, default and date
    /// rules of _qTestSerializerSettings apply to all POST and PUT payloads.
    /// </summary>
    protected override string ToJsonString(object data) => JsonConvert.SerializeObject(data, _qTestSerializerSettings);
}
