/*
 * Files a feedback report by posting one multipart request to a feedback URL. The request carries
 * an attached file plus summary and description text fields, and the tenant ID travels in a
 * header. The URL and tenant ID are fetched from the access provider on first use and cached in
 * fields for the service's lifetime. A single HTTP client, created in the constructor, is reused
 * for every send.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.ClipboardAI.Services
{
    internal class JiraService : IJiraService
    {
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IAccessProviderService _accessProviderService;

        private readonly IHttpClient _httpClient;

        private string? _feedbackUrl;
        private string? _tenantId;

        public JiraService(IHttpClientFactory httpClientFactory, IAccessProviderService accessProviderService)
        {
            _httpClientFactory = httpClientFactory;
            _accessProviderService = accessProviderService;
            _httpClient = CreateHttpClient();
        }

        public async Task SendJiraRequestAsync(JiraRequest request, CancellationToken token)
        {
            var messageData = new Dictionary<string, string>()
            {
                ["summary"] = request.Summary,
                ["description"] = request.Description
            };

            var httpRequest = await CreateHttpRequestAsync(request.FileStream, request.FileName, messageData);
            var response = await _httpClient.SendAsync(httpRequest, token);

            // A non-success status code throws HttpRequestException to the caller, and the
            // response body is never read.
            response.EnsureSuccessStatusCode();
        }

        private async Task<HttpRequestMessage> CreateHttpRequestAsync(Stream stream, string fileName, Dictionary<string, string> formData)
        {
            var feedbackUrl = await GetFeedbackUrlAsync();
            var request = HttpRequest.CreatePostFile(stream, feedbackUrl, "multipart/form-data", "file", fileName);

            // The cast expects the file request to carry multipart content; each text field is
            // then appended beside the file part, using its dictionary key as the form field name.
            var multiContent = (MultipartFormDataContent)request.Content!;
            foreach (var item in formData)
            {
                multiContent.Add(new StringContent(item.Value, Encoding.UTF8), item.Key);
            }

            string tenantId = await GetTenantIdAsync();
            request.Headers.Add("x-uipath-tenantglobalid", tenantId);

            return request;
        }

        private IHttpClient CreateHttpClient()
        {
            return _httpClientFactory.CreateTransient(HttpClientOptions.Default);
        }

        private async Task<string> GetTenantIdAsync()
        {
            // The ??= operator caches only a non-null value, so if the provider returns null it is
            // asked again on the next request; the feedback URL below behaves the same way.
            return _tenantId ??= await _accessProviderService.GetTenantIdAsync();
        }

        private async Task<string> GetFeedbackUrlAsync()
        {
            return _feedbackUrl ??= await _accessProviderService.GetJiraFeedbackUrlAsync();
        }
    }
}
