// Stand-in for the generated REST client of the credentials proxy: the client and its operation
// groups. Each call sends one request with a JSON body; a status outside 2xx throws
// HttpOperationException.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using Newtonsoft.Json;
using UiPath.OrchestratorCredentialsProxy.Web.Client.Current.Models;

namespace UiPath.OrchestratorCredentialsProxy.Web.Client.Current
{
    public interface ICredentialsProxyWebApi : IDisposable
    {
        Uri BaseUri { get; set; }

        ICredentialStores CredentialStores { get; }

        IHealth Health { get; }
    }

    public interface ICredentialStores
    {
        Task<HttpOperationResponse<CredentialStoreDto>> GetByCredentialstoreidentifierWithHttpMessagesAsync(string credentialStoreIdentifier, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default);

        Task<CredentialStoresDto> GetAllAsync(CancellationToken cancellationToken = default);

        Task<SecureStoreKeyDto> CreateCredentialsByCredentialstoreidentifierAsync(string credentialStoreIdentifier, CreateSecureStoreCredentialRequest body, CancellationToken cancellationToken = default);

        Task<SecureStoreKeyDto> CreateValueByCredentialstoreidentifierAsync(string credentialStoreIdentifier, CreateSecureStoreValueRequest body, CancellationToken cancellationToken = default);

        Task<SecureStoreCredentialDto> GetCredentialsByCredentialstoreidentifierAsync(string credentialStoreIdentifier, RetriveCredentialStoreCredentialRequest body, CancellationToken cancellationToken = default);

        Task<SecureStoreValueDto> GetValueByCredentialstoreidentifierAsync(string credentialStoreIdentifier, RetriveCredentialStoreValueRequest body, CancellationToken cancellationToken = default);

        Task<SecureStoreKeyDto> UpdateCredentialsByCredentialstoreidentifierAsync(string credentialStoreIdentifier, UpdateSecureStoreCredentialRequest body, CancellationToken cancellationToken = default);

        Task<SecureStoreKeyDto> UpdateValueByCredentialstoreidentifierAsync(string credentialStoreIdentifier, UpdateSecureStoreValueRequest body, CancellationToken cancellationToken = default);

        Task RemoveValueByCredentialstoreidentifierAsync(string credentialStoreIdentifier, DeleteCredentialStoreEntityRequest body, CancellationToken cancellationToken = default);

        Task ValidateByCredentialstoreidentifierAsync(string credentialStoreIdentifier, ValidateCredentialStoreRequest body, CancellationToken cancellationToken = default);
    }

    public interface IHealth
    {
        Task GetAsync(CancellationToken cancellationToken = default);

        Task HealthAuthenticatedAsync(CancellationToken cancellationToken = default);
    }

    public class CredentialsProxyWebApi : ServiceClient<CredentialsProxyWebApi>, ICredentialsProxyWebApi
    {
        public CredentialsProxyWebApi(Uri baseUri, ServiceClientCredentials credentials, params DelegatingHandler[] handlers)
            : base(handlers)
        {
            BaseUri = baseUri ?? throw new ArgumentNullException(nameof(baseUri));
            Credentials = credentials;
            Credentials?.InitializeServiceClient(this);
            CredentialStores = new CredentialStoresOperations(this);
            Health = new HealthOperations(this);
        }

        public Uri BaseUri { get; set; }

        public ServiceClientCredentials Credentials { get; }

        public ICredentialStores CredentialStores { get; }

        public IHealth Health { get; }

        internal async Task<HttpOperationResponse<T>> SendAsync<T>(HttpMethod method, string path, object body, Dictionary<string, List<string>> customHeaders, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(method, BaseUri.ToString().TrimEnd('/') + "/" + path);
            if (customHeaders != null)
            {
                foreach (var header in customHeaders)
                {
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }

            if (Credentials != null)
            {
                await Credentials.ProcessHttpRequestAsync(request, cancellationToken).ConfigureAwait(false);
            }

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

            return new HttpOperationResponse<T>
            {
                Request = request,
                Response = response,
                Body = string.IsNullOrWhiteSpace(content) ? default : JsonConvert.DeserializeObject<T>(content)
            };
        }

        internal async Task<T> BodyAsync<T>(HttpMethod method, string path, object body, CancellationToken cancellationToken)
        {
            using (var result = await SendAsync<T>(method, path, body, null, cancellationToken).ConfigureAwait(false))
            {
                return result.Body;
            }
        }
    }

    internal class CredentialStoresOperations : ICredentialStores
    {
        private readonly CredentialsProxyWebApi _client;

        public CredentialStoresOperations(CredentialsProxyWebApi client)
        {
            _client = client;
        }

        private static string Path(string credentialStoreIdentifier, string operation = null)
            => "api/CredentialStores/" + Uri.EscapeDataString(credentialStoreIdentifier) + (operation == null ? string.Empty : "/" + operation);

        public Task<HttpOperationResponse<CredentialStoreDto>> GetByCredentialstoreidentifierWithHttpMessagesAsync(string credentialStoreIdentifier, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default)
            => _client.SendAsync<CredentialStoreDto>(HttpMethod.Get, Path(credentialStoreIdentifier), null, customHeaders, cancellationToken);

        public Task<CredentialStoresDto> GetAllAsync(CancellationToken cancellationToken = default)
            => _client.BodyAsync<CredentialStoresDto>(HttpMethod.Get, "api/CredentialStores", null, cancellationToken);

        public Task<SecureStoreKeyDto> CreateCredentialsByCredentialstoreidentifierAsync(string credentialStoreIdentifier, CreateSecureStoreCredentialRequest body, CancellationToken cancellationToken = default)
            => _client.BodyAsync<SecureStoreKeyDto>(HttpMethod.Post, Path(credentialStoreIdentifier, "CreateCredentials"), body, cancellationToken);

        public Task<SecureStoreKeyDto> CreateValueByCredentialstoreidentifierAsync(string credentialStoreIdentifier, CreateSecureStoreValueRequest body, CancellationToken cancellationToken = default)
            => _client.BodyAsync<SecureStoreKeyDto>(HttpMethod.Post, Path(credentialStoreIdentifier, "CreateValue"), body, cancellationToken);

        public Task<SecureStoreCredentialDto> GetCredentialsByCredentialstoreidentifierAsync(string credentialStoreIdentifier, RetriveCredentialStoreCredentialRequest body, CancellationToken cancellationToken = default)
            => _client.BodyAsync<SecureStoreCredentialDto>(HttpMethod.Post, Path(credentialStoreIdentifier, "GetCredentials"), body, cancellationToken);

        public Task<SecureStoreValueDto> GetValueByCredentialstoreidentifierAsync(string credentialStoreIdentifier, RetriveCredentialStoreValueRequest body, CancellationToken cancellationToken = default)
            => _client.BodyAsync<SecureStoreValueDto>(HttpMethod.Post, Path(credentialStoreIdentifier, "GetValue"), body, cancellationToken);

        public Task<SecureStoreKeyDto> UpdateCredentialsByCredentialstoreidentifierAsync(string credentialStoreIdentifier, UpdateSecureStoreCredentialRequest body, CancellationToken cancellationToken = default)
            => _client.BodyAsync<SecureStoreKeyDto>(HttpMethod.Post, Path(credentialStoreIdentifier, "UpdateCredentials"), body, cancellationToken);

        public Task<SecureStoreKeyDto> UpdateValueByCredentialstoreidentifierAsync(string credentialStoreIdentifier, UpdateSecureStoreValueRequest body, CancellationToken cancellationToken = default)
            => _client.BodyAsync<SecureStoreKeyDto>(HttpMethod.Post, Path(credentialStoreIdentifier, "UpdateValue"), body, cancellationToken);

        public Task RemoveValueByCredentialstoreidentifierAsync(string credentialStoreIdentifier, DeleteCredentialStoreEntityRequest body, CancellationToken cancellationToken = default)
            => _client.BodyAsync<object>(HttpMethod.Post, Path(credentialStoreIdentifier, "RemoveValue"), body, cancellationToken);

        public Task ValidateByCredentialstoreidentifierAsync(string credentialStoreIdentifier, ValidateCredentialStoreRequest body, CancellationToken cancellationToken = default)
            => _client.BodyAsync<object>(HttpMethod.Post, Path(credentialStoreIdentifier, "Validate"), body, cancellationToken);
    }

    internal class HealthOperations : IHealth
    {
        private readonly CredentialsProxyWebApi _client;

        public HealthOperations(CredentialsProxyWebApi client)
        {
            _client = client;
        }

        public Task GetAsync(CancellationToken cancellationToken = default)
            => _client.BodyAsync<object>(HttpMethod.Get, "api/Health", null, cancellationToken);

        public Task HealthAuthenticatedAsync(CancellationToken cancellationToken = default)
            => _client.BodyAsync<object>(HttpMethod.Get, "api/Health/Authenticated", null, cancellationToken);
    }
}
