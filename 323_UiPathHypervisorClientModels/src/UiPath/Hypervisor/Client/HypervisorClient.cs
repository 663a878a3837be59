namespace UiPath.Hypervisor.Client
{
    using Microsoft.Rest;
    using Microsoft.Rest.Serialization;
    using Models;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The client of the hypervisor service: each operation group is a property, and every request
    /// goes to <see cref="BaseUri"/> with the given credentials. A response with a failure status
    /// is thrown as an <see cref="ErrorException"/> that carries the service's <see cref="Error"/>.
    /// </summary>
    public partial class HypervisorClient : ServiceClient<HypervisorClient>
    {
        public HypervisorClient(Uri baseUri, ServiceClientCredentials credentials = null, params DelegatingHandler[] handlers) : base(handlers)
        {
            BaseUri = baseUri ?? throw new ArgumentNullException(nameof(baseUri));
            Credentials = credentials;
            Credentials?.InitializeServiceClient(this);
            SerializationSettings = CreateSettings();
            DeserializationSettings = CreateSettings();
            MachinePools = new MachinePools(this);
            Machines = new Machines(this);
            RobotUnit = new RobotUnit(this);
            Tenants = new Tenants(this);
            VpnGateways = new VpnGateways(this);
            VpnGatewayConnections = new VpnGatewayConnections(this);
        }

        /// <summary>
        /// The address of the service; operation paths are relative to it.
        /// </summary>
        public Uri BaseUri { get; set; }

        public ServiceClientCredentials Credentials { get; private set; }

        public JsonSerializerSettings SerializationSettings { get; private set; }

        public JsonSerializerSettings DeserializationSettings { get; private set; }

        public virtual IMachinePools MachinePools { get; private set; }

        public virtual IMachines Machines { get; private set; }

        public virtual IRobotUnit RobotUnit { get; private set; }

        public virtual ITenants Tenants { get; private set; }

        public virtual IVpnGateways VpnGateways { get; private set; }

        public virtual IVpnGatewayConnections VpnGatewayConnections { get; private set; }

        private static JsonSerializerSettings CreateSettings()
        {
            return new JsonSerializerSettings
            {
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                NullValueHandling = NullValueHandling.Ignore,
                ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                ContractResolver = new ReadOnlyJsonContractResolver(),
                Converters = new List<JsonConverter> { new Iso8601TimeSpanConverter() }
            };
        }

        internal async Task<HttpOperationResponse> SendAsync(HypervisorRequest request, Dictionary<string, List<string>> customHeaders, CancellationToken cancellationToken)
        {
            var (httpRequest, httpResponse) = await SendRequestAsync(request, customHeaders, cancellationToken).ConfigureAwait(false);
            return new HttpOperationResponse { Request = httpRequest, Response = httpResponse };
        }

        internal async Task<HttpOperationResponse<T>> SendAsync<T>(HypervisorRequest request, Dictionary<string, List<string>> customHeaders, CancellationToken cancellationToken)
        {
            var (httpRequest, httpResponse) = await SendRequestAsync(request, customHeaders, cancellationToken).ConfigureAwait(false);
            var result = new HttpOperationResponse<T> { Request = httpRequest, Response = httpResponse };
            string content = await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
            try
            {
                result.Body = SafeJsonConvert.DeserializeObject<T>(content, DeserializationSettings);
            }
            catch (JsonException ex)
            {
                httpRequest.Dispose();
                httpResponse.Dispose();
                throw new SerializationException("Unable to deserialize the response.", content, ex);
            }
            return result;
        }

        private async Task<(HttpRequestMessage, HttpResponseMessage)> SendRequestAsync(HypervisorRequest request, Dictionary<string, List<string>> customHeaders, CancellationToken cancellationToken)
        {
            var httpRequest = new HttpRequestMessage(request.Method, request.BuildUri(BaseUri, SerializationSettings));
            if (customHeaders != null)
            {
                foreach (var header in customHeaders)
                {
                    httpRequest.Headers.Remove(header.Key);
                    httpRequest.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            string requestContent = null;
            if (request.Body != null)
            {
                requestContent = SafeJsonConvert.SerializeObject(request.Body, SerializationSettings);
                httpRequest.Content = new StringContent(requestContent, Encoding.UTF8);
                httpRequest.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json; charset=utf-8");
            }
            if (Credentials != null)
            {
                cancellationToken.ThrowIfCancellationRequested();
                await Credentials.ProcessHttpRequestAsync(httpRequest, cancellationToken).ConfigureAwait(false);
            }
            cancellationToken.ThrowIfCancellationRequested();
            var httpResponse = await HttpClient.SendAsync(httpRequest, cancellationToken).ConfigureAwait(false);
            if (!httpResponse.IsSuccessStatusCode)
            {
                string responseContent = httpResponse.Content == null ? null : await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
                var ex = new ErrorException(string.Format("Operation returned an invalid status code '{0}'", httpResponse.StatusCode));
                try
                {
                    ex.Body = SafeJsonConvert.DeserializeObject<Error>(responseContent, DeserializationSettings);
                }
                catch (JsonException)
                {
                    // The body is not an error payload; the raw content stays in Response.
                }
                ex.Request = new HttpRequestMessageWrapper(httpRequest, requestContent);
                ex.Response = new HttpResponseMessageWrapper(httpResponse, responseContent);
                httpRequest.Dispose();
                httpResponse.Dispose();
                throw ex;
            }
            return (httpRequest, httpResponse);
        }
    }

    /// <summary>
    /// One operation's request: method, path (with the entity key already in it), the query
    /// options that are set and the JSON body, if any.
    /// </summary>
    internal sealed class HypervisorRequest
    {
        private readonly string path;
        private readonly List<KeyValuePair<string, object>> queryValues = new List<KeyValuePair<string, object>>();

        public HypervisorRequest(HttpMethod method, string path)
        {
            Method = method;
            this.path = path;
        }

        public HttpMethod Method { get; }

        public object Body { get; private set; }

        public HypervisorRequest WithBody(object body)
        {
            Body = body;
            return this;
        }

        public HypervisorRequest Query(string name, object value)
        {
            if (value != null)
            {
                queryValues.Add(new KeyValuePair<string, object>(name, value));
            }
            return this;
        }

        public HypervisorRequest ODataQuery(string select, string expand, string filter = null, string orderby = null, int? top = null, int? skip = null, bool? count = null)
        {
            return Query("$select", select).Query("$expand", expand).Query("$filter", filter).Query("$orderby", orderby)
                .Query("$top", top).Query("$skip", skip).Query("$count", count);
        }

        public Uri BuildUri(Uri baseUri, JsonSerializerSettings settings)
        {
            var query = new List<string>();
            foreach (var value in queryValues)
            {
                string text = value.Value as string ?? SafeJsonConvert.SerializeObject(value.Value, settings).Trim('"');
                query.Add(value.Key + "=" + Uri.EscapeDataString(text));
            }
            string root = baseUri.AbsoluteUri;
            string url = (root.EndsWith("/") ? root : root + "/") + path;
            return new Uri(query.Count == 0 ? url : url + "?" + string.Join("&", query));
        }
    }
}
