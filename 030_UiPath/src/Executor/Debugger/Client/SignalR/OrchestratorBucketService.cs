using System;
using System.IO;
using System.IO.Abstractions;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.CoreIpc.DataContracts;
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
        private readonly IFileSystem _fileSystem;
        private long _folderId;
        private string _orchestratorUrl;

        /// <summary>The client of the orchestrator's API: each request carries the access token and the folder.</summary>
        protected readonly HttpClient _httpClient;

        public OrchestratorBucketService(IAccessTokenProvider accessTokenProvider)
            : this(accessTokenProvider, new FileSystem())
        {
        }

        public OrchestratorBucketService(IAccessTokenProvider accessTokenProvider, IFileSystem fileSystem)
        {
            _accessTokenProvider = accessTokenProvider;
            _fileSystem = fileSystem;
            _httpClient = new HttpClient(new OrchestratorRequestHandler(this));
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
                using (var file = _fileSystem.File.OpenRead(localFile))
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

        /// <summary>
        /// Where and how the bucket's file is read or written (<paramref name="uriPart"/>: GetReadUri or GetWriteUri).
        /// </summary>
        public async Task<BlobFileAccessDto> DoBlobOperation(long bucketId, string path, string uriPart, CancellationToken cancellationToken)
        {
            using (var request = await CreateRequestAsync(HttpMethod.Get, $"odata/Buckets({bucketId})/UiPath.Server.Configuration.OData.{uriPart}?path={Uri.EscapeDataString(path)}"))
            using (var response = await _httpClient.SendAsync(request, cancellationToken))
            {
                response.EnsureSuccessStatusCode();
                return Newtonsoft.Json.JsonConvert.DeserializeObject<BlobFileAccessDto>(await response.Content.ReadAsStringAsync());
            }
        }

        /// <summary>The address of the orchestrator's buckets.</summary>
        protected string GetBucketsUrl() => $"{_orchestratorUrl}/odata/Buckets";

        private Task<HttpRequestMessage> CreateRequestAsync(HttpMethod method, string relativeUrl)
        {
            return Task.FromResult(new HttpRequestMessage(method, $"{_orchestratorUrl}/{relativeUrl}"));
        }

        /// <summary>Adds the access token and the folder to each request to the orchestrator.</summary>
        private sealed class OrchestratorRequestHandler : DelegatingHandler
        {
            private readonly OrchestratorBucketService _service;

            public OrchestratorRequestHandler(OrchestratorBucketService service) : base(new HttpClientHandler())
            {
                _service = service;
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                if (_service._orchestratorUrl != null && request.RequestUri.ToString().StartsWith(_service._orchestratorUrl, StringComparison.OrdinalIgnoreCase))
                {
                    request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", await _service._accessTokenProvider.GetTokenAsync(false));
                    request.Headers.Remove("X-UIPATH-OrganizationUnitId");
                    request.Headers.Add("X-UIPATH-OrganizationUnitId", _service._folderId.ToString());
                }

                return await base.SendAsync(request, cancellationToken);
            }
        }
    }
}
