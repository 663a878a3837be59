namespace UiPath.Web
{
    using Microsoft.Rest;
    using Microsoft.Rest.Serialization;
    using Newtonsoft.Json;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// What the clients of every API version share: the service address, the credentials, the JSON
    /// settings and the sending of one operation's request through the client's handler chain.
    /// </summary>
    public abstract class WebApiClientBase<TClient> : ServiceClient<TClient> where TClient : ServiceClient<TClient>
    {
        protected WebApiClientBase(Uri baseUri, ServiceClientCredentials credentials, params DelegatingHandler[] handlers) : base(handlers)
        {
            BaseUri = baseUri ?? throw new ArgumentNullException(nameof(baseUri));
            Credentials = credentials;
            Credentials?.InitializeServiceClient(this);
            SerializationSettings = CreateSettings();
            DeserializationSettings = CreateSettings();
        }

        /// <summary>
        /// The address of the web application; operation paths are relative to it.
        /// </summary>
        public Uri BaseUri { get; set; }

        public ServiceClientCredentials Credentials { get; private set; }

        public JsonSerializerSettings SerializationSettings { get; private set; }

        public JsonSerializerSettings DeserializationSettings { get; private set; }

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

        internal async Task<HttpOperationResponse> SendAsync(WebApiRequest request, Dictionary<string, List<string>> customHeaders, CancellationToken cancellationToken)
        {
            var (httpRequest, httpResponse) = await SendRequestAsync(request, customHeaders, cancellationToken).ConfigureAwait(false);
            return new HttpOperationResponse { Request = httpRequest, Response = httpResponse };
        }

        internal async Task<HttpOperationResponse<T>> SendAsync<T>(WebApiRequest request, Dictionary<string, List<string>> customHeaders, CancellationToken cancellationToken)
        {
            var (httpRequest, httpResponse) = await SendRequestAsync(request, customHeaders, cancellationToken).ConfigureAwait(false);
            var result = new HttpOperationResponse<T> { Request = httpRequest, Response = httpResponse };
            if (typeof(T) == typeof(Stream))
            {
                result.Body = (T)(object)await httpResponse.Content.ReadAsStreamAsync().ConfigureAwait(false);
                return result;
            }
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

        private async Task<(HttpRequestMessage, HttpResponseMessage)> SendRequestAsync(WebApiRequest request, Dictionary<string, List<string>> customHeaders, CancellationToken cancellationToken)
        {
            var httpRequest = new HttpRequestMessage(request.Method, request.BuildUri(BaseUri, SerializationSettings));
            foreach (var header in request.Headers)
            {
                string value = request.Format(header.Value, SerializationSettings);
                if (value != null)
                {
                    httpRequest.Headers.TryAddWithoutValidation(header.Key, value);
                }
            }
            if (customHeaders != null)
            {
                foreach (var header in customHeaders)
                {
                    httpRequest.Headers.Remove(header.Key);
                    httpRequest.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            string requestContent = null;
            if (request.FormParts.Count > 0)
            {
                var form = new MultipartFormDataContent();
                foreach (var part in request.FormParts)
                {
                    if (part.Value is Stream stream)
                    {
                        var file = new StreamContent(stream);
                        file.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                        form.Add(file, part.Key, part.Key);
                    }
                    else if (part.Value != null)
                    {
                        form.Add(new StringContent(request.Format(part.Value, SerializationSettings)), part.Key);
                    }
                }
                httpRequest.Content = form;
            }
            else if (request.HasBody)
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
                var ex = new HttpOperationException(string.Format("Operation returned an invalid status code '{0}'", httpResponse.StatusCode))
                {
                    Request = new HttpRequestMessageWrapper(httpRequest, requestContent),
                    Response = new HttpResponseMessageWrapper(httpResponse, responseContent),
                    Body = responseContent
                };
                httpRequest.Dispose();
                httpResponse.Dispose();
                throw ex;
            }
            return (httpRequest, httpResponse);
        }
    }

    /// <summary>
    /// One operation's request: method, path (with its {name} segments), query values, headers and
    /// the JSON body or the form parts.
    /// </summary>
    internal sealed class WebApiRequest
    {
        private readonly string path;
        private readonly List<KeyValuePair<string, object>> pathValues = new List<KeyValuePair<string, object>>();
        private readonly List<KeyValuePair<string, object>> queryValues = new List<KeyValuePair<string, object>>();

        public WebApiRequest(HttpMethod method, string path)
        {
            Method = method;
            this.path = path;
        }

        public HttpMethod Method { get; }

        public List<KeyValuePair<string, object>> Headers { get; } = new List<KeyValuePair<string, object>>();

        public List<KeyValuePair<string, object>> FormParts { get; } = new List<KeyValuePair<string, object>>();

        public object Body { get; private set; }

        public bool HasBody { get; private set; }

        public WebApiRequest Path(string name, object value)
        {
            pathValues.Add(new KeyValuePair<string, object>(name, value));
            return this;
        }

        public WebApiRequest Query(string name, object value)
        {
            queryValues.Add(new KeyValuePair<string, object>(name, value));
            return this;
        }

        public WebApiRequest Header(string name, object value)
        {
            Headers.Add(new KeyValuePair<string, object>(name, value));
            return this;
        }

        public WebApiRequest Form(string name, object value)
        {
            FormParts.Add(new KeyValuePair<string, object>(name, value));
            return this;
        }

        public WebApiRequest WithBody(object body)
        {
            Body = body;
            HasBody = true;
            return this;
        }

        public Uri BuildUri(Uri baseUri, JsonSerializerSettings settings)
        {
            string relative = path;
            foreach (var value in pathValues)
            {
                relative = relative.Replace("{" + value.Key + "}", Uri.EscapeDataString(Format(value.Value, settings)));
            }
            var query = new List<string>();
            foreach (var value in queryValues)
            {
                IEnumerable items = value.Value is IEnumerable list && !(value.Value is string) ? list : new[] { value.Value };
                foreach (object item in items)
                {
                    if (item != null)
                    {
                        query.Add(value.Key + "=" + Uri.EscapeDataString(Format(item, settings)));
                    }
                }
            }
            string root = baseUri.AbsoluteUri;
            string url = (root.EndsWith("/") ? root : root + "/") + relative;
            return new Uri(query.Count == 0 ? url : url + "?" + string.Join("&", query));
        }

        public string Format(object value, JsonSerializerSettings settings)
        {
            if (value == null || value is string)
            {
                return (string)value;
            }
            return SafeJsonConvert.SerializeObject(value, settings).Trim('"');
        }
    }
}
