using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Executor.Debugger.Client.Services;

namespace UiPath.Executor.Debugger.Client.SignalR.Services
{
    /// <summary>The orchestrator's storage bucket that a debugging client uploads its project to.</summary>
    public interface IOrchestratorBucketService
    {
        void Configure(long folderId, string orchestratorUrl);

        Task<Stream> Download(long bucketId, string path, CancellationToken cancellationToken);

        Task Upload(long bucketId, string localFile, string path, CancellationToken cancellationToken);

        Task DeleteBucket(long bucketId);
    }

    /// <summary>
    /// Reads and deletes bucket files through the orchestrator's OData API, with the robot's access
    /// token and the folder as the organization unit.
    /// </summary>
    public class OrchestratorBucketService : IOrchestratorBucketService
    {
        private readonly IAccessTokenProvider _accessTokenProvider;
        private readonly HttpClient _httpClient = new HttpClient();
        private long _folderId;
        private string _orchestratorUrl;

        public OrchestratorBucketService(IAccessTokenProvider accessTokenProvider)
        {
            _accessTokenProvider = accessTokenProvider;
        }

        public void Configure(long folderId, string orchestratorUrl)
        {
            _folderId = folderId;
            _orchestratorUrl = orchestratorUrl?.TrimEnd('/');
        }

        public async Task<Stream> Download(long bucketId, string path, CancellationToken cancellationToken)
        {
            using (var request = await CreateRequestAsync(HttpMethod.Get, $"odata/Buckets({bucketId})/UiPath.Server.Configuration.OData.GetReadUri?path={Uri.EscapeDataString(path)}"))
            using (var response = await _httpClient.SendAsync(request, cancellationToken))
            {
                response.EnsureSuccessStatusCode();
                var readUri = Newtonsoft.Json.Linq.JObject.Parse(await response.Content.ReadAsStringAsync())["Uri"]?.ToString();
                return await _httpClient.GetStreamAsync(readUri);
            }
        }

        public async Task Upload(long bucketId, string localFile, string path, CancellationToken cancellationToken)
        {
            using (var request = await CreateRequestAsync(HttpMethod.Get, $"odata/Buckets({bucketId})/UiPath.Server.Configuration.OData.GetWriteUri?path={Uri.EscapeDataString(path)}"))
            using (var response = await _httpClient.SendAsync(request, cancellationToken))
            {
                response.EnsureSuccessStatusCode();
                var writeUri = Newtonsoft.Json.Linq.JObject.Parse(await response.Content.ReadAsStringAsync())["Uri"]?.ToString();
                using (var file = File.OpenRead(localFile))
                using (var upload = await _httpClient.PutAsync(writeUri, new StreamContent(file), cancellationToken))
                {
                    upload.EnsureSuccessStatusCode();
                }
            }
        }

        public async Task DeleteBucket(long bucketId)
        {
            using (var request = await CreateRequestAsync(HttpMethod.Delete, $"odata/Buckets({bucketId})"))
            using (var response = await _httpClient.SendAsync(request))
            {
                response.EnsureSuccessStatusCode();
            }
        }

        private async Task<HttpRequestMessage> CreateRequestAsync(HttpMethod method, string relativeUrl)
        {
            var request = new HttpRequestMessage(method, $"{_orchestratorUrl}/{relativeUrl}");
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", await _accessTokenProvider.GetTokenAsync(false));
            request.Headers.Add("X-UIPATH-OrganizationUnitId", _folderId.ToString());
            return request;
        }
    }
}
