using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.RequestModels;
using UiPath.TestManagementHub.Orchestrator.Api.DTOs;
using UiPath.TestManagementHub.Orchestrator.Api.Utilities;

namespace UiPath.TestManagementHub.Orchestrator.Api
{
    /// <summary>
    /// The API calls. Each goes to the server's OData feeds or test automation API under the base
    /// address, with the S2S token when one is issued and, where folder keys are given, the folder
    /// headers. An answer other than success raises <see cref="HttpClientApiException"/> with its
    /// status and body.
    /// </summary>
    public partial class OrchestratorRestService
    {
        private const string FolderIdHeader = "X-UIPATH-OrganizationUnitId";
        private const string FolderKeyHeader = "X-UIPATH-FolderKey";
        private const string TestAutomationApi = "api/TestAutomation/";

        public Task<IEnumerable<OrchestratorFolderDto>> GetFoldersAsync(long? folderId = null)
            => GetValuesAsync<OrchestratorFolderDto>(folderId.HasValue ? $"odata/Folders?$filter=Id eq {folderId}" : "odata/Folders", null);

        public async Task<OrchestratorTestSetExecutionDto> GetTestSetExecutionAsync(Guid batchExecutionKey, FolderKeysDto folderKeys = null)
            => (await GetValuesAsync<OrchestratorTestSetExecutionDto>($"odata/TestSetExecutions?$filter=BatchExecutionKey eq {batchExecutionKey}&$top=1", folderKeys)).FirstOrDefault();

        public Task<IEnumerable<OrchestratorTestSetExecutionDto>> GetTestSetExecutionsAsync(long markerId, int pageSize, FolderKeysDto folderKeys = null)
            => GetValuesAsync<OrchestratorTestSetExecutionDto>($"odata/TestSetExecutions?$filter=Id gt {markerId}&$orderby=Id asc&$top={pageSize}", folderKeys);

        public Task<IEnumerable<OrchestratorTestCaseExecutionDto>> GetTestCaseExecutionsAsync(long testSetExecutionId, long markerId, int pageSize, FolderKeysDto folderKeys)
            => GetValuesAsync<OrchestratorTestCaseExecutionDto>(
                $"odata/TestCaseExecutions?$filter=TestSetExecutionId eq {testSetExecutionId} and Id gt {markerId}&$orderby=Id asc&$top={pageSize}&$expand=TestCase($expand=Definition)", folderKeys);

        public Task<IEnumerable<RobotLogDto>> GetRobotLogsAsync(Guid jobKey, FolderKeysDto folderKeys)
            => GetValuesAsync<RobotLogDto>($"odata/RobotLogs?$filter=JobKey eq {jobKey}", folderKeys);

        public Task<OrchestratorTestSetExecutionDto> GetTestSetExecutionsWithAttachmentsAsync(long testSetExecutionId, FolderKeysDto folderKeys)
            => GetAsync<OrchestratorTestSetExecutionDto>($"odata/TestSetExecutions({testSetExecutionId})?$expand=Attachments", folderKeys);

        public Task<OrchestratorTestCaseExecutionDto> GetTestCaseExecutionAsync(long testCaseExecutionId, FolderKeysDto folderKeys, IEnumerable<OrchestratorTestCaseExecutionExpandProperty> propertiesToExpand = null)
        {
            // An expanded property with its own expansions is written as Property($expand=A,B).
            var expand = string.Join(",", (propertiesToExpand ?? Enumerable.Empty<OrchestratorTestCaseExecutionExpandProperty>())
                .Select(p => p.Expand is { Length: > 0 } ? $"{p.Property}($expand={string.Join(",", p.Expand)})" : p.Property.ToString()));
            return GetAsync<OrchestratorTestCaseExecutionDto>(
                $"odata/TestCaseExecutions({testCaseExecutionId})" + (expand.Length > 0 ? "?$expand=" + expand : ""), folderKeys);
        }

        public Task<IEnumerable<TestCaseAssertionDto>> GetTestCaseAssertionsAsync(long testCaseExecutionId, FolderKeysDto folderKeys)
            => GetValuesAsync<TestCaseAssertionDto>($"odata/TestCaseAssertions?$filter=TestCaseExecutionId eq {testCaseExecutionId}", folderKeys);

        public Task<IEnumerable<TestCaseExecutionAttachmentDto>> GetTestCaseExecutionAttachmentsAsync(long testCaseExecutionId, FolderKeysDto folderKeys)
            => GetValuesAsync<TestCaseExecutionAttachmentDto>($"odata/TestCaseExecutionAttachments?$filter=TestCaseExecutionId eq {testCaseExecutionId}", folderKeys);

        public async Task<(Stream assertionScreenShot, string mimeType, long? contentLength)> GetAssertionScreenshotAsStreamByAssertionIdAsync(long testCaseAssertionId, FolderKeysDto folderKeys)
        {
            var file = await GetFileAsync($"odata/TestCaseAssertions({testCaseAssertionId})/Screenshot", folderKeys);
            return (file.Content, file.ContentType, file.ContentLength);
        }

        public async Task<(string assertionBase64ScreenShot, string mimeType)> GetAssertionScreenshotAsBase64ByAssertionIdAsync(long testCaseAssertionId, FolderKeysDto folderKeys)
        {
            var file = await GetFileAsync($"odata/TestCaseAssertions({testCaseAssertionId})/Screenshot", folderKeys);
            await using var content = file.Content;
            using var buffer = new MemoryStream();
            await content.CopyToAsync(buffer);
            return (Convert.ToBase64String(buffer.ToArray()), file.ContentType);
        }

        public Task<OrchestratorFileDto> GetTestSetExecutionAttachmentAsStreamByAttachmentIdAsync(long testSetExecutionAttachmentId, FolderKeysDto folderKeys)
            => GetFileAsync($"odata/TestSetExecutionAttachments({testSetExecutionAttachmentId})/Content", folderKeys);

        public async Task<(Stream attachmentStream, string mimeType, long? contentLength)> GetTestCaseExecutionAttachmentAsStreamByAttachmentIdAsync(long testCaseExecutionAttachmentId, FolderKeysDto folderKeys)
        {
            var file = await GetFileAsync($"odata/TestCaseExecutionAttachments({testCaseExecutionAttachmentId})/Content", folderKeys);
            return (file.Content, file.ContentType, file.ContentLength);
        }

        public Task<TestPackageInfoDto> GetPackageInfoByTestCaseUniqueIdAsync(Guid automationId)
            => GetAsync<TestPackageInfoDto>($"{TestAutomationApi}GetPackageInfoByTestCaseUniqueId?testCaseUniqueId={automationId}", null);

        public async Task<IEnumerable<TestReleaseVersionDto>> GetReleasesForPackageVersionAsync(string packageIdentifier, string version, bool throwIfNotFound = true)
        {
            var releases = (await GetAsync<IEnumerable<TestReleaseVersionDto>>(
                $"{TestAutomationApi}GetReleasesForPackageVersion?packageIdentifier={Uri.EscapeDataString(packageIdentifier ?? "")}&version={Uri.EscapeDataString(version ?? "")}", null))?.ToList() ?? new List<TestReleaseVersionDto>();
            if (releases.Count == 0 && throwIfNotFound)
            {
                throw new HttpClientApiException($"No release of package {packageIdentifier} {version}", HttpStatusCode.NotFound);
            }

            return releases;
        }

        public Task<long> CreateTestSetForReleaseVersionAsync(FolderKeysDto folderKeys, BuildTestSetRequestMessageDto buildTestSetRequestMessage)
            => SendAsync<long>(HttpMethod.Post, $"{TestAutomationApi}CreateTestSetForReleaseVersion", folderKeys, buildTestSetRequestMessage);

        public Task<long> StartTestSetExecutionWithOptionsAsync(FolderKeysDto folderKeys, TestSetKeysDto testSetKeys, TestSetExecutionOptionsDto testSetExecutionOptions)
            => SendAsync<long>(HttpMethod.Post, $"{TestAutomationApi}StartTestSetExecutionWithOptions?testSetId={testSetKeys.TestSetId}", folderKeys, testSetExecutionOptions);

        public async Task<JobDto> GetJobByKeyAsync(FolderKeysDto folderKeys, Guid jobKey)
            => (await GetValuesAsync<JobDto>($"odata/Jobs?$filter=Key eq {jobKey}&$top=1", folderKeys)).FirstOrDefault();

        public async Task<ODataPageDto<OrchestratorTestSetDto>> GetTestSetsAsync(PagingSortingSearchRequestModel pagingQuery)
        {
            var query = new StringBuilder($"odata/TestSets?$count=true&$top={pagingQuery.Top}&$skip={pagingQuery.Skip}");
            if (!string.IsNullOrWhiteSpace(pagingQuery.OrderBy))
            {
                query.Append("&$orderby=").Append(Uri.EscapeDataString(pagingQuery.OrderBy));
            }

            if (!string.IsNullOrWhiteSpace(pagingQuery.Search))
            {
                query.Append("&$filter=").Append(Uri.EscapeDataString($"contains(Name,'{pagingQuery.Search.Replace("'", "''")}')"));
            }

            var page = await GetAsync<ODataValues<OrchestratorTestSetDto>>(query.ToString(), null);
            return new ODataPageDto<OrchestratorTestSetDto> { TotalCount = page?.Count ?? 0, Data = page?.Value ?? Enumerable.Empty<OrchestratorTestSetDto>() };
        }

        /// <summary>
        /// Null when the test set does not exist (any more).
        /// </summary>
        public async Task<OrchestratorTestSetDto> GetTestSetAsync(TestSetKeysDto testSetKeys, FolderKeysDto folderKeys, bool includeTestCases = false)
        {
            try
            {
                return await GetAsync<OrchestratorTestSetDto>($"odata/TestSets({testSetKeys.TestSetId})" + (includeTestCases ? "?$expand=TestCases($expand=Definition)" : ""), folderKeys);
            }
            catch (HttpClientApiException e) when (e.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
        }

        public async Task<IEnumerable<string>> GetSupportedApiVersionsAsync()
            => (await GetAsync<SupportedVersions>("api/Status/Version", null))?.SupportedApiVersions ?? Enumerable.Empty<string>();

        public async Task<bool> IsTestAutomationEnabled()
            => (await GetAsync<FlagValue>($"{TestAutomationApi}IsEnabled", null))?.Value ?? false;

        public async Task<bool> HasTestAutomationLicense()
            => (await GetAsync<FlagValue>($"{TestAutomationApi}HasLicense", null))?.Value ?? false;

        public async Task<OrchestratorUserDto> GetUserByKey(string key)
            => (await GetValuesAsync<OrchestratorUserDto>($"odata/Users?$filter=Key eq {Uri.EscapeDataString(key ?? "")}&$top=1", null)).FirstOrDefault();

        public Uri GetTestSetUri(long testSetId) => new Uri(GetBaseUrl(), $"test/testsets?testSetId={testSetId}");

        public Task DeleteTestSetAsync(FolderKeysDto folderKeys, long testSetId)
            => SendAsync<object>(HttpMethod.Delete, $"odata/TestSets({testSetId})", folderKeys, null);

        public Task<IEnumerable<WorkflowCoverageDto>> GetTestExecutionCoverageAsync(long orchTestSetExecutionId, FolderKeysDto folderKeys)
            => GetValuesAsync<WorkflowCoverageDto>($"odata/TestSetExecutions({orchTestSetExecutionId})/Coverage", folderKeys);

        public async Task<IEnumerable<OrchestratorTestCaseExecutionDto>> ReExecuteTestCaseExecutionsAsync(FolderKeysDto folderKeys, CreateReExecution createReExecution)
            => (await SendAsync<ODataValues<OrchestratorTestCaseExecutionDto>>(HttpMethod.Post, $"{TestAutomationApi}ReExecuteTestCaseExecutions", folderKeys,
                new { createReExecution.TestCaseExecutions, createReExecution.EnforceExecutionOrder }))?.Value ?? Enumerable.Empty<OrchestratorTestCaseExecutionDto>();

        private async Task<IEnumerable<T>> GetValuesAsync<T>(string relativeUrl, FolderKeysDto folderKeys)
            => (await GetAsync<ODataValues<T>>(relativeUrl, folderKeys))?.Value ?? Enumerable.Empty<T>();

        private Task<T> GetAsync<T>(string relativeUrl, FolderKeysDto folderKeys) => SendAsync<T>(HttpMethod.Get, relativeUrl, folderKeys, null);

        private async Task<T> SendAsync<T>(HttpMethod method, string relativeUrl, FolderKeysDto folderKeys, object body)
        {
            using var response = await SendRequestAsync(method, relativeUrl, folderKeys, body);
            if (response.StatusCode == HttpStatusCode.NoContent || response.Content.Headers.ContentLength == 0)
            {
                return default;
            }

            return await response.Deserialize<T>();
        }

        private async Task<OrchestratorFileDto> GetFileAsync(string relativeUrl, FolderKeysDto folderKeys)
        {
            // The response stays open: the caller owns the content stream and disposes it.
            var response = await SendRequestAsync(HttpMethod.Get, relativeUrl, folderKeys, null);
            return new OrchestratorFileDto
            {
                Content = await response.Content.ReadAsStreamAsync(),
                ContentType = response.Content.Headers.ContentType?.MediaType,
                ContentLength = response.Content.Headers.ContentLength
            };
        }

        private async Task<HttpResponseMessage> SendRequestAsync(HttpMethod method, string relativeUrl, FolderKeysDto folderKeys, object body)
        {
            var client = _clientFactory.CreateClient(HttpClientName);
            using var request = new HttpRequestMessage(method, new Uri(GetBaseUrl(), relativeUrl));
            var token = await GetS2STokenAsync();
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }

            if (folderKeys != null)
            {
                request.Headers.Add(FolderIdHeader, folderKeys.FolderId.ToString());
                if (folderKeys.FolderKey.HasValue)
                {
                    request.Headers.Add(FolderKeyHeader, folderKeys.FolderKey.Value.ToString());
                }
            }

            if (body != null)
            {
                request.Content = new StringContent(body.Serialize(), Encoding.UTF8, "application/json");
            }

            var response = await client.SendAsync(request, _operationContextAccessor?.CancellationToken ?? default);
            if (!response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                response.Dispose();
                throw new HttpClientApiException($"{method} {relativeUrl} answered {(int)response.StatusCode}", response.StatusCode, content);
            }

            return response;
        }

        private async Task<string> GetS2STokenAsync()
        {
            var config = OrchestratorConfig;
            if (string.IsNullOrEmpty(config.ClientId) || string.IsNullOrEmpty(config.ClientSecret))
            {
                return null;
            }

            return await _cache.GetTokenForServiceAsync(S2STokenServiceName, RequestS2STokenAsync);
        }

        private sealed class ODataValues<T>
        {
            [JsonProperty("value")]
            public IEnumerable<T> Value { get; set; }

            [JsonProperty("@odata.count")]
            public int Count { get; set; }
        }

        private sealed class SupportedVersions
        {
            [JsonProperty("supportedApiVersions")]
            public IEnumerable<string> SupportedApiVersions { get; set; }
        }

        private sealed class FlagValue
        {
            [JsonProperty("value")]
            public bool Value { get; set; }
        }
    }
}
