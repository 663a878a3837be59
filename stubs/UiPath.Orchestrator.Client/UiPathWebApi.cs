// Stand-in for the maker's orchestrator API client (not to be used here), written from its callers:
// each operation sends its OData request through the REST client runtime and reads the JSON answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using Newtonsoft.Json;
using UiPath.Orchestrator.Client.Models;

namespace UiPath.Orchestrator.Client
{
    public partial class UiPathWebApi : ServiceClient<UiPathWebApi>
    {
        public UiPathWebApi(Uri baseUri, ServiceClientCredentials credentials, params DelegatingHandler[] handlers) : base(handlers)
        {
            BaseUri = baseUri ?? throw new ArgumentNullException(nameof(baseUri));
            Credentials = credentials ?? throw new ArgumentNullException(nameof(credentials));
            Credentials.InitializeServiceClient(this);
            InitializeOperations();
        }

        /// <summary>
        /// A client over an HTTP client that the caller built (and authenticates); not disposed with it.
        /// </summary>
        public UiPathWebApi(Uri baseUri, HttpClient httpClient) : base(httpClient, false)
        {
            BaseUri = baseUri ?? throw new ArgumentNullException(nameof(baseUri));
            InitializeOperations();
        }

        private void InitializeOperations()
        {
            Alerts = new Alerts(this);
            Buckets = new Buckets(this);
            Folders = new Folders(this);
            FoldersNavigation = new FoldersNavigation(this);
            Settings = new Settings(this);
            Assets = new Assets(this);
            Jobs = new Jobs(this);
            QueueDefinitions = new QueueDefinitions(this);
            QueueItems = new QueueItems(this);
            Releases = new Releases(this);
        }

        public Uri BaseUri { get; set; }
        public ServiceClientCredentials Credentials { get; private set; }

        public virtual Alerts Alerts { get; private set; }
        public virtual Assets Assets { get; private set; }
        public virtual Jobs Jobs { get; private set; }
        public virtual QueueDefinitions QueueDefinitions { get; private set; }
        public virtual QueueItems QueueItems { get; private set; }
        public virtual Releases Releases { get; private set; }
        public virtual Buckets Buckets { get; private set; }
        public virtual Folders Folders { get; private set; }
        public virtual FoldersNavigation FoldersNavigation { get; private set; }
        public virtual Settings Settings { get; private set; }

        /// <summary>
        /// The folder header of a request made in a folder; null when no folder is given.
        /// </summary>
        internal static Dictionary<string, List<string>> FolderHeader(long? folderId)
        {
            return folderId == null ? null : new Dictionary<string, List<string>> { ["X-UIPATH-OrganizationUnitId"] = new List<string> { folderId.Value.ToString() } };
        }

        internal static string Query(string expand, string filter, string select, string orderby, int? top, int? skip, bool? count)
        {
            var parts = new List<string>();
            void Add(string name, object value)
            {
                if (value != null)
                    parts.Add(name + "=" + Uri.EscapeDataString(value is bool b ? (b ? "true" : "false") : value.ToString()));
            }
            Add("$expand", expand);
            Add("$filter", filter);
            Add("$select", select);
            Add("$orderby", orderby);
            Add("$top", top);
            Add("$skip", skip);
            Add("$count", count);
            return parts.Count == 0 ? string.Empty : "?" + string.Join("&", parts);
        }

        /// <summary>
        /// Sends the request with the given headers and body; a status outside 2xx throws
        /// HttpOperationException with the response.
        /// </summary>
        internal async Task<HttpOperationResponse<T>> SendAsync<T>(HttpMethod method, string relativePath, object body,
            Dictionary<string, List<string>> customHeaders, CancellationToken cancellationToken)
        {
            var url = new Uri(BaseUri.AbsoluteUri.TrimEnd('/') + "/" + relativePath);
            var request = new HttpRequestMessage(method, url);
            if (customHeaders != null)
                foreach (var header in customHeaders)
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }), Encoding.UTF8, "application/json");
            cancellationToken.ThrowIfCancellationRequested();
            var response = await HttpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
            var content = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                throw new HttpOperationException($"Operation returned an invalid status code '{response.StatusCode}'")
                {
                    Request = new HttpRequestMessageWrapper(request, null),
                    Response = new HttpResponseMessageWrapper(response, content)
                };
            }
            var result = new HttpOperationResponse<T> { Request = request, Response = response };
            if (!string.IsNullOrEmpty(content) && typeof(T) != typeof(object))
                result.Body = JsonConvert.DeserializeObject<T>(content);
            return result;
        }
    }

    public abstract class Operations
    {
        protected Operations(UiPathWebApi client) { Client = client; }

        public UiPathWebApi Client { get; private set; }
    }

    public class Alerts : Operations
    {
        public Alerts(UiPathWebApi client) : base(client) { }

        public async Task<HttpOperationResponse> RaiseProcessAlertWithHttpMessagesAsync(Parameters parameters,
            Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return await Client.SendAsync<object>(HttpMethod.Post, "odata/Alerts/UiPath.Server.Configuration.OData.RaiseProcessAlert", parameters, customHeaders, cancellationToken);
        }
    }

    public class Assets : Operations
    {
        public Assets(UiPathWebApi client) : base(client) { }

        public Task<HttpOperationResponse<ODataResponseList<AssetDto>>> GetAssetsWithHttpMessagesAsync(string expand = null, string filter = null,
            string select = null, string orderby = null, int? top = null, int? skip = null, bool? count = null,
            Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Client.SendAsync<ODataResponseList<AssetDto>>(HttpMethod.Get, "odata/Assets" + UiPathWebApi.Query(expand, filter, select, orderby, top, skip, count), null, customHeaders, cancellationToken);
        }

        public async Task<HttpOperationResponse> PutByIdWithHttpMessagesAsync(long id, AssetDto assetDto,
            Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return await Client.SendAsync<object>(HttpMethod.Put, $"odata/Assets({id})", assetDto, customHeaders, cancellationToken);
        }
    }

    public static class FolderOperations
    {
        public static async Task<ODataResponseListAssetDto> GetAssetsAsync(this Assets operations, string expand = null, string filter = null,
            string select = null, string orderby = null, int? top = null, int? skip = null, bool? count = null, long? folderId = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            return (await operations.Client.SendAsync<ODataResponseListAssetDto>(HttpMethod.Get, "odata/Assets" + UiPathWebApi.Query(expand, filter, select, orderby, top, skip, count), null, UiPathWebApi.FolderHeader(folderId), cancellationToken)).Body;
        }

        public static async Task<ODataResponseListReleaseDto> GetReleasesAsync(this Releases operations, string expand = null, string filter = null,
            string select = null, string orderby = null, int? top = null, int? skip = null, bool? count = null, long? folderId = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            return (await operations.Client.SendAsync<ODataResponseListReleaseDto>(HttpMethod.Get, "odata/Releases" + UiPathWebApi.Query(expand, filter, select, orderby, top, skip, count), null, UiPathWebApi.FolderHeader(folderId), cancellationToken)).Body;
        }

        public static async Task<ODataResponseListQueueDefinitionDto> GetQueueDefinitionsAsync(this QueueDefinitions operations, string expand = null, string filter = null,
            string select = null, string orderby = null, int? top = null, int? skip = null, bool? count = null, long? folderId = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            return (await operations.Client.SendAsync<ODataResponseListQueueDefinitionDto>(HttpMethod.Get, "odata/QueueDefinitions" + UiPathWebApi.Query(expand, filter, select, orderby, top, skip, count), null, UiPathWebApi.FolderHeader(folderId), cancellationToken)).Body;
        }

        public static async Task<QueueDefinitionDto> GetByIdAsync(this QueueDefinitions operations, long id, string expand = null, string select = null,
            long? orgUnitId = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return (await operations.Client.SendAsync<QueueDefinitionDto>(HttpMethod.Get, $"odata/QueueDefinitions({id})" + UiPathWebApi.Query(expand, null, select, null, null, null, null), null, UiPathWebApi.FolderHeader(orgUnitId), cancellationToken)).Body;
        }
    }

    public class Buckets : Operations
    {
        public Buckets(UiPathWebApi client) : base(client) { }

        public async Task<ODataResponseListBucketDto> GetBucketsAsync(string expand = null, string filter = null, string select = null,
            string orderby = null, int? top = null, int? skip = null, bool? count = null, long? folderId = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            return (await Client.SendAsync<ODataResponseListBucketDto>(HttpMethod.Get, "odata/Buckets" + UiPathWebApi.Query(expand, filter, select, orderby, top, skip, count), null, UiPathWebApi.FolderHeader(folderId), cancellationToken)).Body;
        }

        /// <summary>
        /// The files of a bucket under a directory (recursively when asked), optionally matching a name pattern.
        /// </summary>
        public Task<HttpOperationResponse<ODataResponseListBlobFileDto>> GetFilesByKeyWithHttpMessagesAsync(long key, string directory = null,
            bool? recursive = null, string fileNameGlob = null, string expand = null, string select = null, long? folderId = null,
            Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var query = new List<string>();
            if (directory != null) query.Add("directory=" + Uri.EscapeDataString(directory));
            if (recursive != null) query.Add("recursive=" + (recursive.Value ? "true" : "false"));
            if (fileNameGlob != null) query.Add("fileNameGlob=" + Uri.EscapeDataString(fileNameGlob));
            var odata = UiPathWebApi.Query(expand, null, select, null, null, null, null);
            if (odata.Length > 0) query.Add(odata.Substring(1));
            var headers = UiPathWebApi.FolderHeader(folderId) ?? new Dictionary<string, List<string>>();
            if (customHeaders != null)
                foreach (var header in customHeaders)
                    headers[header.Key] = header.Value;
            return Client.SendAsync<ODataResponseListBlobFileDto>(HttpMethod.Get, $"odata/Buckets({key})/UiPath.Server.Configuration.OData.GetFiles" + (query.Count == 0 ? "" : "?" + string.Join("&", query)), null, headers, cancellationToken);
        }
    }

    public class Folders : Operations
    {
        public Folders(UiPathWebApi client) : base(client) { }

        public async Task<ODataResponseListFolderDto> GetFoldersAsync(string expand = null, string filter = null, string select = null,
            string orderby = null, int? top = null, int? skip = null, bool? count = null, CancellationToken ct = default(CancellationToken))
        {
            return (await Client.SendAsync<ODataResponseListFolderDto>(HttpMethod.Get, "odata/Folders" + UiPathWebApi.Query(expand, filter, select, orderby, top, skip, count), null, null, ct)).Body;
        }
    }

    public class FoldersNavigation : Operations
    {
        public FoldersNavigation(UiPathWebApi client) : base(client) { }

        /// <summary>
        /// Every folder that the current user can see, page by page until the server has no more.
        /// </summary>
        public async Task<IList<ExtendedFolderDto>> GetAllFoldersForCurrentUserAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            const int take = 1000;
            var folders = new List<ExtendedFolderDto>();
            for (var skip = 0; ; skip += take)
            {
                var page = (await Client.SendAsync<PageResultDto<ExtendedFolderDto>>(HttpMethod.Get, $"api/FoldersNavigation/GetAllFoldersForCurrentUser?take={take}&skip={skip}", null, null, cancellationToken)).Body;
                if (page?.PageItems == null)
                    return folders;
                folders.AddRange(page.PageItems);
                if (page.PageItems.Count < take || (page.Count != null && folders.Count >= page.Count))
                    return folders;
            }
        }
    }

    public class PageResultDto<T>
    {
        public long? Count { get; set; }
        public IList<T> PageItems { get; set; }
    }

    public class Settings : Operations
    {
        public Settings(UiPathWebApi client) : base(client) { }

        public Task<HttpOperationResponse<ResponseDictionaryDto>> GetTimezonesWithHttpMessagesAsync(
            Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Client.SendAsync<ResponseDictionaryDto>(HttpMethod.Get, "odata/Settings/UiPath.Server.Configuration.OData.GetTimezones", null, customHeaders, cancellationToken);
        }
    }

    public class Jobs : Operations
    {
        public Jobs(UiPathWebApi client) : base(client) { }

        public Task<HttpOperationResponse<ODataResponseList<JobDto>>> GetJobsWithHttpMessagesAsync(string expand = null, string filter = null,
            string select = null, string orderby = null, int? top = null, int? skip = null, bool? count = null,
            Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Client.SendAsync<ODataResponseList<JobDto>>(HttpMethod.Get, "odata/Jobs" + UiPathWebApi.Query(expand, filter, select, orderby, top, skip, count), null, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<ODataResponseList<JobDto>>> StartJobsWithHttpMessagesAsync(StartJobParameters startJobParameters,
            Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Client.SendAsync<ODataResponseList<JobDto>>(HttpMethod.Post, "odata/Jobs/UiPath.Server.Configuration.OData.StartJobs", startJobParameters, customHeaders, cancellationToken);
        }

        public async Task<HttpOperationResponse> StopJobByIdWithHttpMessagesAsync(long id, StopJobParameters stopJobParameters,
            Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return await Client.SendAsync<object>(HttpMethod.Post, $"odata/Jobs({id})/UiPath.Server.Configuration.OData.StopJob", stopJobParameters, customHeaders, cancellationToken);
        }
    }

    public class QueueDefinitions : Operations
    {
        public QueueDefinitions(UiPathWebApi client) : base(client) { }

        public Task<HttpOperationResponse<ODataResponseList<QueueDefinitionDto>>> GetQueueDefinitionsWithHttpMessagesAsync(string expand = null,
            string filter = null, string select = null, string orderby = null, int? top = null, int? skip = null, bool? count = null,
            Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Client.SendAsync<ODataResponseList<QueueDefinitionDto>>(HttpMethod.Get, "odata/QueueDefinitions" + UiPathWebApi.Query(expand, filter, select, orderby, top, skip, count), null, customHeaders, cancellationToken);
        }
    }

    public class QueueItems : Operations
    {
        public QueueItems(UiPathWebApi client) : base(client) { }

        public Task<HttpOperationResponse<ODataResponseList<QueueItemDto>>> GetQueueItemsWithHttpMessagesAsync(string expand = null,
            string filter = null, string select = null, string orderby = null, int? top = null, int? skip = null, bool? count = null,
            Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Client.SendAsync<ODataResponseList<QueueItemDto>>(HttpMethod.Get, "odata/QueueItems" + UiPathWebApi.Query(expand, filter, select, orderby, top, skip, count), null, customHeaders, cancellationToken);
        }

        public async Task<HttpOperationResponse> DeleteBulkWithHttpMessagesAsync(DeleteBulkParameters deleteBulkParameters,
            Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return await Client.SendAsync<object>(HttpMethod.Post, "odata/QueueItems/UiPathODataSvc.DeleteBulk", deleteBulkParameters, customHeaders, cancellationToken);
        }
    }

    public class Releases : Operations
    {
        public Releases(UiPathWebApi client) : base(client) { }

        public Task<HttpOperationResponse<ODataResponseList<ReleaseDto>>> GetReleasesWithHttpMessagesAsync(string expand = null, string filter = null,
            string select = null, string orderby = null, int? top = null, int? skip = null, bool? count = null,
            Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Client.SendAsync<ODataResponseList<ReleaseDto>>(HttpMethod.Get, "odata/Releases" + UiPathWebApi.Query(expand, filter, select, orderby, top, skip, count), null, customHeaders, cancellationToken);
        }
    }
}
