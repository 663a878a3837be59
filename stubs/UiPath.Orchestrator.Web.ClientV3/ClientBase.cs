// Stand-in for the server's generated REST client: the shared request code of its clients. Each
// call sends one request to the server's OData or API route (relative to the HTTP client's base
// address), with Newtonsoft JSON bodies; a status other than success throws the REST runtime's
// HttpOperationException carrying the request and the response.
using System.Net.Http.Headers;
using System.Text;
using Microsoft.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.Orchestrator.Web.ClientV3
{
    /// <summary>
    /// Per-client settings of the generated clients; they need none here.
    /// </summary>
    public class NSwagClientConfig
    {
        public NSwagClientConfig()
        {
        }

        public NSwagClientConfig(string baseUrl, string userAgent)
        {
            BaseUrl = baseUrl;
            UserAgent = userAgent;
        }

        public string BaseUrl { get; }
        public string UserAgent { get; }
    }

    public class FileParameter
    {
        public FileParameter(Stream data, string fileName = null, string contentType = null)
        {
            Data = data;
            FileName = fileName;
            ContentType = contentType;
        }

        public Stream Data { get; }
        public string FileName { get; }
        public string ContentType { get; }
    }

    /// <summary>
    /// An OData collection answer: its items are in Value.
    /// </summary>
    public class ODataValue<T>
    {
        [JsonProperty("@odata.count", NullValueHandling = NullValueHandling.Ignore)]
        public long? Count { get; set; }

        public List<T> Value { get; set; } = new();
    }

    public abstract class ClientBase
    {
        internal static readonly JsonSerializerSettings SerializerSettings = new()
        {
            NullValueHandling = NullValueHandling.Ignore,
            Converters = { new StringEnumConverter() },
        };

        private readonly HttpClient _httpClient;

        protected ClientBase(NSwagClientConfig configuration, HttpClient httpClient)
        {
            Configuration = configuration;
            _httpClient = httpClient;
        }

        public NSwagClientConfig Configuration { get; }

        protected static (string, object)[] Query(params (string Name, object Value)[] parameters) => parameters;

        protected static HttpContent Json(object body)
            => new StringContent(JsonConvert.SerializeObject(body, SerializerSettings), Encoding.UTF8, "application/json");

        protected static HttpContent File(FileParameter file)
        {
            var fileContent = new StreamContent(file.Data);
            fileContent.Headers.ContentType = new MediaTypeHeaderValue(file.ContentType ?? "application/octet-stream");
            return new MultipartFormDataContent { { fileContent, "file", Path.GetFileName(file.FileName ?? "file") } };
        }

        protected async Task<HttpOperationResponse> SendAsync(HttpMethod method, string path, (string, object)[] query = null, HttpContent content = null, CancellationToken cancellationToken = default)
        {
            var response = await SendAsync<object>(method, path, query, content, cancellationToken);
            return new HttpOperationResponse { Request = response.Request, Response = response.Response };
        }

        protected async Task<HttpOperationResponse<T>> SendAsync<T>(HttpMethod method, string path, (string, object)[] query = null, HttpContent content = null, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(method, BuildUrl(path, query)) { Content = content };
            var requestBody = content is null || content is MultipartFormDataContent ? null : await content.ReadAsStringAsync(cancellationToken);
            var response = await _httpClient.SendAsync(request, cancellationToken);
            var responseBody = response.Content is null ? null : await response.Content.ReadAsStringAsync(cancellationToken);

            if (!response.IsSuccessStatusCode)
            {
                throw new HttpOperationException($"Operation returned an invalid status code '{response.StatusCode}'")
                {
                    Request = new HttpRequestMessageWrapper(request, requestBody),
                    Response = new HttpResponseMessageWrapper(response, responseBody),
                };
            }

            var result = new HttpOperationResponse<T> { Request = request, Response = response };
            if (!string.IsNullOrWhiteSpace(responseBody) && typeof(T) != typeof(object))
            {
                result.Body = JsonConvert.DeserializeObject<T>(responseBody, SerializerSettings);
            }

            return result;
        }

        private static string BuildUrl(string path, (string Name, object Value)[] query)
        {
            var parameters = (query ?? [])
                .Where(p => p.Value is not null)
                .Select(p => $"{Uri.EscapeDataString(p.Name)}={Uri.EscapeDataString(Format(p.Value))}")
                .ToList();
            return parameters.Count == 0 ? path : path + "?" + string.Join("&", parameters);
        }

        private static string Format(object value) => value switch
        {
            bool b => b ? "true" : "false",
            IFormattable f => f.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
            _ => value.ToString(),
        };
    }
}
