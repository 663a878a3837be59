using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using Newtonsoft.Json;
using UiPath.ResourceCatalogService.Client.Models;

namespace UiPath.Orchestrator.ResourceCatalog.Client
{
    /// <summary>
    /// HTTP client of the catalog's tag endpoints (api/{accountId}/Tags). Bodies go as JSON; an
    /// answer other than success throws <see cref="HttpOperationException"/>, except a 404 of a
    /// single tag, which comes back with no body.
    /// </summary>
    public class ResourceCatalogServiceClient : IResourceCatalogServiceClient
    {
        public const string TenantKeyHeader = "X-Tenant-Key";

        private readonly HttpClient _httpClient;
        private readonly Uri _baseUri;

        public ResourceCatalogServiceClient(HttpClient httpClient, Uri baseUri)
        {
            _httpClient = httpClient;
            _baseUri = baseUri;
        }

        public async Task<HttpOperationResponse<LabelModelPaginationResult>> TagsGetListWithHttpMessagesAsync(string accountId, TagFilterModel filter, Dictionary<string, List<string>> customHeaders = null, string tenantKey = null, CancellationToken cancellationToken = default)
            => await SendAsync<LabelModelPaginationResult>(HttpMethod.Post, accountId, "Tags/GetList", filter, customHeaders, tenantKey, false, cancellationToken);

        public async Task<HttpOperationResponse<LabelModel>> TagsGetByIdentifierWithHttpMessagesAsync(Guid identifier, string accountId, Dictionary<string, List<string>> customHeaders = null, string tenantKey = null, CancellationToken cancellationToken = default)
            => await SendAsync<LabelModel>(HttpMethod.Get, accountId, $"Tags/{identifier}", null, customHeaders, tenantKey, true, cancellationToken);

        public async Task<HttpOperationResponse<LabelModel>> TagsPostWithHttpMessagesAsync(string accountId, LabelModel model, Dictionary<string, List<string>> customHeaders = null, string tenantKey = null, CancellationToken cancellationToken = default)
            => await SendAsync<LabelModel>(HttpMethod.Post, accountId, "Tags", model, customHeaders, tenantKey, false, cancellationToken);

        public async Task<HttpOperationResponse> TagsPutWithHttpMessagesAsync(string accountId, LabelModel model, Dictionary<string, List<string>> customHeaders = null, string tenantKey = null, CancellationToken cancellationToken = default)
            => await SendAsync<object>(HttpMethod.Put, accountId, "Tags", model, customHeaders, tenantKey, false, cancellationToken);

        public async Task<HttpOperationResponse> TagsDeleteWithHttpMessagesAsync(string accountId, LabelDeleteModel model, Dictionary<string, List<string>> customHeaders = null, string tenantKey = null, CancellationToken cancellationToken = default)
            => await SendAsync<object>(HttpMethod.Delete, accountId, "Tags", model, customHeaders, tenantKey, false, cancellationToken);

        private async Task<HttpOperationResponse<T>> SendAsync<T>(HttpMethod method, string accountId, string path, object body,
            Dictionary<string, List<string>> customHeaders, string tenantKey, bool notFoundIsAnswer, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(method, new Uri(_baseUri, $"api/{Uri.EscapeDataString(accountId)}/{path}"));
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            if (tenantKey != null)
            {
                request.Headers.TryAddWithoutValidation(TenantKeyHeader, tenantKey);
            }
            if (customHeaders != null)
            {
                foreach (var header in customHeaders)
                {
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            var response = await _httpClient.SendAsync(request, cancellationToken);
            var content = response.Content == null ? null : await response.Content.ReadAsStringAsync(cancellationToken);
            var result = new HttpOperationResponse<T> { Request = request, Response = response };

            if (response.IsSuccessStatusCode)
            {
                if (!string.IsNullOrEmpty(content) && typeof(T) != typeof(object))
                {
                    result.Body = JsonConvert.DeserializeObject<T>(content);
                }
                return result;
            }
            if (notFoundIsAnswer && response.StatusCode == HttpStatusCode.NotFound)
            {
                return result;
            }

            throw new HttpOperationException($"Operation returned an invalid status code '{response.StatusCode}'")
            {
                Request = new HttpRequestMessageWrapper(request, null),
                Response = new HttpResponseMessageWrapper(response, content)
            };
        }
    }
}
