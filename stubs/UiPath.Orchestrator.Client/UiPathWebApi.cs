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
            Alerts = new Alerts(this);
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
