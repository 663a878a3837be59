using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using Microsoft.Rest.Serialization;
using Newtonsoft.Json;

namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// The HTTP client of the identity service: the operation groups it exposes, and the request
    /// sender that they and the API accessors (<see cref="ScimUsers"/>, ...) go through.
    /// </summary>
    public partial class IdentityServerApi : ServiceClient<IdentityServerApi>, IIdentityServerApi, IAsynchronousClient, ISynchronousClient
    {
        public Uri BaseUri { get; set; }

        public JsonSerializerSettings SerializationSettings { get; private set; }

        public JsonSerializerSettings DeserializationSettings { get; private set; }

        public ServiceClientCredentials Credentials { get; private set; }

        public virtual IAccount Account { get; private set; }

        public virtual IAntiForgery AntiForgery { get; private set; }

        public virtual IApiResourceOperations ApiResource { get; private set; }

        public virtual IAuditQuery AuditQuery { get; private set; }

        public virtual IAuthenticationInformation AuthenticationInformation { get; private set; }

        public virtual IAuthenticationSetting AuthenticationSetting { get; private set; }

        public virtual ICheckSession CheckSession { get; private set; }

        public virtual ICisKmsConfig CisKmsConfig { get; private set; }

        public virtual IClientOperations Client { get; private set; }

        public virtual IClientSecret ClientSecret { get; private set; }

        public virtual IClientTemplate ClientTemplate { get; private set; }

        public virtual IDirectory Directory { get; private set; }

        public virtual IDirectoryConnection DirectoryConnection { get; private set; }

        public virtual IExternalApiResource ExternalApiResource { get; private set; }

        public virtual IExternalClient ExternalClient { get; private set; }

        public virtual IExternalIdentityProvider ExternalIdentityProvider { get; private set; }

        public virtual IGroup Group { get; private set; }

        public virtual IIdentityResourceOperations IdentityResource { get; private set; }

        public virtual ILanguage Language { get; private set; }

        public virtual IMessageTemplate MessageTemplate { get; private set; }

        public virtual IOrganization Organization { get; private set; }

        public virtual IPartition Partition { get; private set; }

        public virtual IPartitionMove PartitionMove { get; private set; }

        public virtual IReferenceToken ReferenceToken { get; private set; }

        public virtual IRobotAccount RobotAccount { get; private set; }

        public virtual IRobotProperties RobotProperties { get; private set; }

        public virtual IRule Rule { get; private set; }

        public virtual ISetting Setting { get; private set; }

        public virtual ISigningCredential SigningCredential { get; private set; }

        public virtual ITelemetry Telemetry { get; private set; }

        public virtual ITenantOperations Tenant { get; private set; }

        public virtual ITokenEndpoint TokenEndpoint { get; private set; }

        public virtual IUser User { get; private set; }

        public virtual IUserInvite UserInvite { get; private set; }

        public virtual IUserLoginAttempt UserLoginAttempt { get; private set; }

        public virtual IUserOrgs UserOrgs { get; private set; }

        public virtual IUserPartition UserPartition { get; private set; }

        public IdentityServerApi(params DelegatingHandler[] handlers) : base(handlers)
        {
            Initialize();
        }

        public IdentityServerApi(HttpClient httpClient, string baseUri, ServiceClientCredentials credentials, bool disposeHttpClient, HttpClientHandler handler = null, Configuration configuration = null)
            : base(httpClient, disposeHttpClient)
        {
            Initialize();
            if (baseUri != null) BaseUri = new Uri(baseUri);
            else if (configuration?.BasePath != null) BaseUri = configuration.BasePath;
            else if (httpClient.BaseAddress != null) BaseUri = httpClient.BaseAddress;
            Credentials = credentials;
            Credentials?.InitializeServiceClient(this);
        }

        private void Initialize()
        {
            Account = new Account(this);
            AntiForgery = new AntiForgery(this);
            ApiResource = new ApiResourceOperations(this);
            AuditQuery = new AuditQuery(this);
            AuthenticationInformation = new AuthenticationInformation(this);
            AuthenticationSetting = new AuthenticationSetting(this);
            CheckSession = new CheckSession(this);
            CisKmsConfig = new CisKmsConfig(this);
            Client = new ClientOperations(this);
            ClientSecret = new ClientSecret(this);
            ClientTemplate = new ClientTemplate(this);
            Directory = new Directory(this);
            DirectoryConnection = new DirectoryConnection(this);
            ExternalApiResource = new ExternalApiResource(this);
            ExternalClient = new ExternalClient(this);
            ExternalIdentityProvider = new ExternalIdentityProvider(this);
            Group = new Group(this);
            IdentityResource = new IdentityResourceOperations(this);
            Language = new Language(this);
            MessageTemplate = new MessageTemplate(this);
            Organization = new Organization(this);
            Partition = new Partition(this);
            PartitionMove = new PartitionMove(this);
            ReferenceToken = new ReferenceToken(this);
            RobotAccount = new RobotAccount(this);
            RobotProperties = new RobotProperties(this);
            Rule = new Rule(this);
            Setting = new Setting(this);
            SigningCredential = new SigningCredential(this);
            Telemetry = new Telemetry(this);
            Tenant = new TenantOperations(this);
            TokenEndpoint = new TokenEndpoint(this);
            User = new User(this);
            UserInvite = new UserInvite(this);
            UserLoginAttempt = new UserLoginAttempt(this);
            UserOrgs = new UserOrgs(this);
            UserPartition = new UserPartition(this);
            SerializationSettings = new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                NullValueHandling = NullValueHandling.Ignore,
                ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                ContractResolver = new ReadOnlyJsonContractResolver(),
                Converters = new List<JsonConverter> { new Iso8601TimeSpanConverter() }
            };
            DeserializationSettings = new JsonSerializerSettings
            {
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                NullValueHandling = NullValueHandling.Ignore,
                ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                ContractResolver = new ReadOnlyJsonContractResolver(),
                Converters = new List<JsonConverter> { new Iso8601TimeSpanConverter() }
            };
        }

        public Task<HttpOperationResponse<T>> GetAsync<T>(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default)
            => SendAsync<T>(HttpMethod.Get, path, options, configuration, true, cancellationToken);

        public Task<HttpOperationResponse<T>> PostAsync<T>(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default)
            => SendAsync<T>(HttpMethod.Post, path, options, configuration, true, cancellationToken);

        public async Task<HttpOperationResponse> PostAsync(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default)
            => await SendAsync<object>(HttpMethod.Post, path, options, configuration, false, cancellationToken).ConfigureAwait(false);

        public Task<HttpOperationResponse<T>> PutAsync<T>(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default)
            => SendAsync<T>(HttpMethod.Put, path, options, configuration, true, cancellationToken);

        public async Task<HttpOperationResponse> PutAsync(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default)
            => await SendAsync<object>(HttpMethod.Put, path, options, configuration, false, cancellationToken).ConfigureAwait(false);

        public Task<HttpOperationResponse<T>> PatchAsync<T>(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default)
            => SendAsync<T>(HttpMethod.Patch, path, options, configuration, true, cancellationToken);

        public async Task<HttpOperationResponse> PatchAsync(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default)
            => await SendAsync<object>(HttpMethod.Patch, path, options, configuration, false, cancellationToken).ConfigureAwait(false);

        public Task<HttpOperationResponse<T>> DeleteAsync<T>(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default)
            => SendAsync<T>(HttpMethod.Delete, path, options, configuration, true, cancellationToken);

        public async Task<HttpOperationResponse> DeleteAsync(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default)
            => await SendAsync<object>(HttpMethod.Delete, path, options, configuration, false, cancellationToken).ConfigureAwait(false);

        /// <summary>
        /// Sends an operation group's call: the body as JSON, the custom headers, and any status
        /// outside 2xx thrown as an <see cref="HttpOperationException"/>.
        /// </summary>
        internal async Task<HttpOperationResponse<T>> InvokeAsync<T>(HttpMethod method, string path, object body, Dictionary<string, List<string>> customHeaders, CancellationToken cancellationToken)
        {
            var options = new RequestOptions { Data = body };
            if (customHeaders != null)
            {
                foreach (var header in customHeaders)
                    options.HeaderParameters[header.Key] = header.Value;
            }

            var result = await SendAsync<T>(method, path, options, null, typeof(T) != typeof(object), cancellationToken).ConfigureAwait(false);
            if (!result.Response.IsSuccessStatusCode)
            {
                var content = result.Response.Content == null ? string.Empty : await result.Response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new HttpOperationException(string.Format("Operation returned an invalid status code '{0}'", result.Response.StatusCode))
                {
                    Request = new HttpRequestMessageWrapper(result.Request, null),
                    Response = new HttpResponseMessageWrapper(result.Response, content)
                };
            }

            return result;
        }

        private async Task<HttpOperationResponse<T>> SendAsync<T>(HttpMethod method, string path, RequestOptions options, IReadableConfiguration configuration, bool readBody, CancellationToken cancellationToken)
        {
            foreach (var parameter in options.PathParameters)
                path = path.Replace("{" + parameter.Key + "}", Uri.EscapeDataString(parameter.Value));

            var query = string.Join("&", options.QueryParameters.SelectMany(p => p.Value.Select(v => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(v))));
            var basePath = (configuration?.BasePath ?? BaseUri).ToString().TrimEnd('/');
            var request = new HttpRequestMessage(method, basePath + "/" + path.TrimStart('/') + (query.Length > 0 ? (path.Contains('?') ? "&" : "?") + query : string.Empty));

            string contentType = null;
            foreach (var header in options.HeaderParameters)
            {
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    contentType = header.Value.FirstOrDefault();
                else
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            if (options.Data != null)
            {
                request.Content = new StringContent(SafeJsonConvert.SerializeObject(options.Data, SerializationSettings), Encoding.UTF8);
                request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType ?? "application/json; charset=utf-8");
            }

            if (Credentials != null)
                await Credentials.ProcessHttpRequestAsync(request, cancellationToken).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();
            var response = await HttpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
            var result = new HttpOperationResponse<T> { Request = request, Response = response };

            if (readBody && response.IsSuccessStatusCode && response.Content != null)
            {
                var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (typeof(T) == typeof(string) && !text.TrimStart().StartsWith("\""))
                    result.Body = (T)(object)text;
                else if (!string.IsNullOrWhiteSpace(text))
                    result.Body = SafeJsonConvert.DeserializeObject<T>(text, DeserializationSettings);
            }

            return result;
        }
    }
}
