namespace UiPath.Studio.TMHApi.Utils
{
    using System;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using RestSharp;
    using UiPath.Studio.TMHApi.Authentication;

    /// <summary>
    /// Sends the API clients' requests to the test manager at BaseUri, authenticated by
    /// AuthenticationMethod; bodies and answers are JSON (Newtonsoft, so the contracts' property
    /// names hold). A failed request throws HttpRequestException.
    /// </summary>
    public class TestManagerRequestHandler
    {
        private readonly IRestClient _restClient;

        public TestManagerRequestHandler(IRestClient restClient)
        {
            _restClient = restClient;
        }

        public Uri BaseUri
        {
            get => _restClient.BaseUrl;
            set => _restClient.BaseUrl = value;
        }

        public IAuthenticationMethod AuthenticationMethod { get; set; }

        public Task<T> GetResponse<T>(string resource, Method method, CancellationToken cancellationToken = default)
        {
            return GetResponse<T>(resource, method, null, cancellationToken);
        }

        public async Task<T> GetResponse<T>(string resource, Method method, object body, CancellationToken cancellationToken = default)
        {
            var request = new RestRequest(resource, method);
            AuthenticationMethod?.HandleAuthentication(request);
            if (body != null)
            {
                request.AddParameter("application/json", JsonConvert.SerializeObject(body), ParameterType.RequestBody);
            }

            var response = await _restClient.ExecuteAsync(request, cancellationToken);
            if (!response.IsSuccessful)
            {
                throw new HttpRequestException(
                    $"{method} {resource} failed: {(int)response.StatusCode} {response.StatusDescription ?? response.ErrorMessage}",
                    response.ErrorException);
            }

            return string.IsNullOrWhiteSpace(response.Content) ? default : JsonConvert.DeserializeObject<T>(response.Content);
        }
    }
}
