using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using Newtonsoft.Json;
using UiPath.DU.AiFabricClient;
using UiPath.DU.AiFabricClient.Model;

namespace UiPath.DU.Integration.AiFabric
{
    /// <summary>
    /// Calls the AI Fabric service's REST API (v1) at its endpoint, with the platform's bearer token.
    /// A status other than success throws <see cref="HttpOperationException"/> with the response.
    /// </summary>
    internal sealed class AiFabricClient : IAiFabricClient, IMLSkillsAPIs, IAuditLogsAPIs
    {
        private static readonly HttpClient s_httpClient = new HttpClient();
        private readonly Uri _endpoint;
        private readonly string _accessToken;

        public AiFabricClient(Uri endpoint, string accessToken)
        {
            _endpoint = endpoint ?? throw new ArgumentNullException(nameof(endpoint));
            _accessToken = accessToken;
        }

        public IMLSkillsAPIs MlSkillsApi => this;

        public IAuditLogsAPIs AuditLogsAPIs => this;

        public Task<PageListingDtoOfMLSkillDto> GetMLSkillsAsync(AiFabricQueryOptions queryOptions, string name = null, CancellationToken cancellationToken = default)
        {
            var query = new List<string>();
            if (name != null)
            {
                query.Add("name=" + Uri.EscapeDataString(name));
            }

            if (queryOptions?.Top is int top)
            {
                query.Add("pageNum=1");
                query.Add("pageSize=" + top);
            }

            var path = "v1/mlskills" + (query.Count > 0 ? "?" + string.Join("&", query) : string.Empty);
            return SendAsync<PageListingDtoOfMLSkillDto>(new HttpRequestMessage(HttpMethod.Get, Resolve(path)), cancellationToken);
        }

        public Task<MLLogDto> CreateAuditLogAsync(AuditLogMessage auditLogMessage, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, Resolve("v1/mllogs"))
            {
                Content = new StringContent(JsonConvert.SerializeObject(auditLogMessage), Encoding.UTF8, "application/json"),
            };
            return SendAsync<MLLogDto>(request, cancellationToken);
        }

        private Uri Resolve(string path)
        {
            var baseUri = _endpoint.AbsoluteUri.EndsWith("/", StringComparison.Ordinal) ? _endpoint : new Uri(_endpoint.AbsoluteUri + "/");
            return new Uri(baseUri, path);
        }

        private async Task<T> SendAsync<T>(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            using (request)
            {
                if (!string.IsNullOrEmpty(_accessToken))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _accessToken);
                }

                using (var response = await s_httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false))
                {
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new HttpOperationException($"AI Fabric returned the status code '{response.StatusCode}'")
                        {
                            Request = new HttpRequestMessageWrapper(request, null),
                            Response = new HttpResponseMessageWrapper(response, content),
                        };
                    }

                    return JsonConvert.DeserializeObject<T>(content);
                }
            }
        }
    }
}
