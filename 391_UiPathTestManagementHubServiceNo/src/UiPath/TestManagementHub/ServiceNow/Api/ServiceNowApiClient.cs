// The hub's ServiceNow API client, written from the connector's calls: ServiceNow's REST table API
// (/api/now/table) and attachment API (/api/now/attachment/file) with basic authentication.
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.ApiClients;
using UiPath.TestManagementHub.ServiceNow.Api.Abstractions.DTOs;

namespace UiPath.TestManagementHub.ServiceNow.Api;

public interface IServiceNowApiClient
{
    Task PingAsync();

    Task<JObject[]> QueryTableAsync(string table, string query);

    Task<ResultDto> CreateDefectAsync(CreateDefectDto defect);

    Task<ResultDto> OpenTestExecutionSuiteAsync(string name, string description, string start);

    Task<TestResultsResponseDto> UpdateResultAsync(string testExecutionSuiteSysId, TestResultDto[] testResults);

    Task CloseBatchAsync(string testExecutionSuiteSysId, string runSysId);

    Task CloseTestExecutionSuiteAsync(string testExecutionSuiteSysId, string end);

    Task UploadAttachmentAsync(string table, string sysId, string fileName, byte[] content);

    Task UpdateTestCaseAutomationAsync(string testCaseSysId, Guid? automationId, string automationProjectName, string automationTestCaseName);
}

public interface IServiceNowApiClientFactory
{
    IServiceNowApiClient CreateApiClient(string url, string userName, string password);
}

public class ServiceNowApiClientFactory : IServiceNowApiClientFactory
{
    public IServiceNowApiClient CreateApiClient(string url, string userName, string password)
        => new ServiceNowApiClient(new HttpClient(), url, userName, password);
}

public class ServiceNowApiClient : IServiceNowApiClient
{
    public const string TestExecutionTable = "sn_test_management_test_execution";
    public const string TestRunTable = "sn_test_management_test_run";
    public const string TestResultTable = "sn_test_management_test_result";
    public const string TestCaseTable = "sn_test_management_test";

    private readonly HttpClient _http;
    private readonly string _url;

    public ServiceNowApiClient() : this(new HttpClient(), null, null, null)
    {
    }

    public ServiceNowApiClient(HttpClient http, string url, string userName, string password)
    {
        _http = http;
        _url = url;
        _http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        if (userName != null)
        {
            _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                Convert.ToBase64String(Encoding.UTF8.GetBytes($"{userName}:{password}")));
        }
    }

    public async Task PingAsync() => await QueryTableAsync("sys_user", "sysparm_limit=1");

    /// <summary>
    /// The query is one parameter as the callers write it ("sysparm_query=stateIN3,7"); its value
    /// is sent URL-encoded.
    /// </summary>
    public async Task<JObject[]> QueryTableAsync(string table, string query)
    {
        var separator = query.IndexOf('=') + 1;
        var parameter = separator == 0 ? query : query[..separator] + Uri.EscapeDataString(query[separator..]);
        var result = await SendAsync(HttpMethod.Get, $"api/now/table/{table}?{parameter}", null);
        return result is JArray rows ? rows.OfType<JObject>().ToArray() : Array.Empty<JObject>();
    }

    public async Task<ResultDto> CreateDefectAsync(CreateDefectDto defect)
        => (await SendAsync(HttpMethod.Post, "api/now/table/rm_defect", JObject.FromObject(defect))).ToObject<ResultDto>();

    public async Task<ResultDto> OpenTestExecutionSuiteAsync(string name, string description, string start)
        => (await SendAsync(HttpMethod.Post, $"api/now/table/{TestExecutionTable}",
            new JObject { ["name"] = name, ["description"] = description, ["start_time"] = start, ["state"] = "in_progress" })).ToObject<ResultDto>();

    /// <summary>
    /// Opens a run under the suite and stores each result in it; a result that ServiceNow refuses
    /// comes back with its error and the others still go through.
    /// </summary>
    public async Task<TestResultsResponseDto> UpdateResultAsync(string testExecutionSuiteSysId, TestResultDto[] testResults)
    {
        var run = await SendAsync(HttpMethod.Post, $"api/now/table/{TestRunTable}",
            new JObject { ["test_execution"] = testExecutionSuiteSysId, ["state"] = "in_progress" });
        var response = new TestResultsResponseDto { RunSysId = run.Value<string>("sys_id") };
        var outcomes = new List<TestResultResponseDto>();
        foreach (var testResult in testResults)
        {
            var body = JObject.FromObject(testResult);
            body["test_run"] = response.RunSysId;
            try
            {
                var created = await SendAsync(HttpMethod.Post, $"api/now/table/{TestResultTable}", body);
                outcomes.Add(new TestResultResponseDto { CorrelationId = testResult.CorrelationId, TestResultSysId = created.Value<string>("sys_id"), Status = "success" });
            }
            catch (HttpRequestException e)
            {
                outcomes.Add(new TestResultResponseDto { CorrelationId = testResult.CorrelationId, Status = "failure", Error = e.Message });
            }
        }
        response.TestResult = outcomes.ToArray();
        return response;
    }

    public Task CloseBatchAsync(string testExecutionSuiteSysId, string runSysId)
        => SendAsync(HttpMethod.Patch, $"api/now/table/{TestRunTable}/{runSysId}", new JObject { ["state"] = "complete" });

    public Task CloseTestExecutionSuiteAsync(string testExecutionSuiteSysId, string end)
        => SendAsync(HttpMethod.Patch, $"api/now/table/{TestExecutionTable}/{testExecutionSuiteSysId}",
            new JObject { ["state"] = "complete", ["end_time"] = end });

    public async Task UploadAttachmentAsync(string table, string sysId, string fileName, byte[] content)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, Address(
            $"api/now/attachment/file?table_name={Uri.EscapeDataString(table)}&table_sys_id={Uri.EscapeDataString(sysId)}&file_name={Uri.EscapeDataString(fileName)}"));
        request.Content = new ByteArrayContent(content);
        request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
        using var response = await _http.SendAsync(request);
        await response.EnsureSuccessStatusCodesAsync();
    }

    /// <summary>
    /// Writes the hub automation onto the test case's automation fields; no automation id empties
    /// all three.
    /// </summary>
    public Task UpdateTestCaseAutomationAsync(string testCaseSysId, Guid? automationId, string automationProjectName, string automationTestCaseName)
        => SendAsync(HttpMethod.Patch, $"api/now/table/{TestCaseTable}/{testCaseSysId}", new JObject
        {
            ["u_automation_id"] = automationId?.ToString() ?? string.Empty,
            ["u_automation_project_name"] = automationId is null ? string.Empty : automationProjectName ?? string.Empty,
            ["u_automation_test_case_name"] = automationId is null ? string.Empty : automationTestCaseName ?? string.Empty
        });

    /// <summary>
    /// The instance's address is read on each call, so a malformed one throws UriFormatException
    /// there, which the connector reports as such.
    /// </summary>
    private Uri Address(string path) => new(new Uri(_url.TrimEnd('/') + "/"), path);

    /// <summary>
    /// Sends a JSON request and returns the "result" member of the answer; a refused call throws
    /// HttpClientApiException with its status, and a body that is no JSON throws
    /// JsonReaderException, which the connector reads as a wrong server address.
    /// </summary>
    private async Task<JToken> SendAsync(HttpMethod method, string path, JObject body)
    {
        using var request = new HttpRequestMessage(method, Address(path));
        if (body != null)
        {
            request.Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
        }
        using var response = await _http.SendAsync(request);
        await response.EnsureSuccessStatusCodesAsync();
        var text = await response.Content.ReadAsStringAsync();
        return JToken.Parse(text)["result"];
    }
}
