// Stand-in for the online services client's cloud API client: it sends the requests over HTTP with the
// signed-in user's token (the connection settings' bearer token), the default headers and the call's
// own, passes each response through the status code handler, throws CloudHttpException for one that is
// not a success and reads a JSON answer.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Studio.OnlineServices.Models;

namespace UiPath.Studio.OnlineServices.Services
{
    public class CloudApiClient : ICloudApiClient
    {
        private static readonly HttpClient SharedHttpClient = new HttpClient();

        private readonly IConnectionSettingsService _connectionSettingsService;
        private readonly HttpClient _httpClient;
        private readonly Dictionary<string, string> _defaultHeaders = new Dictionary<string, string>();
        private Func<HttpResponseMessage, Task<HttpResponseMessage>> _statusCodeHandler;

        public CloudApiClient(IConnectionSettingsService connectionSettingsService)
            : this(connectionSettingsService, SharedHttpClient)
        {
        }

        public CloudApiClient(IConnectionSettingsService connectionSettingsService, HttpClient httpClient)
        {
            _connectionSettingsService = connectionSettingsService;
            _httpClient = httpClient;
        }

        public Task<HttpResponseMessage> GetAsync(string url) =>
            SendAsync(new HttpRequestMessage(HttpMethod.Get, url), default, null, CancellationToken.None);

        public async Task<T> RequestAsync<T>(Uri uri, HttpMethod method, HttpContent content = null, TimeSpan timeout = default,
            IDictionary<string, string> headers = null, CancellationToken cancellationToken = default)
        {
            using (var response = await SendAsync(new HttpRequestMessage(method, uri) { Content = content }, timeout, headers, cancellationToken))
            {
                var body = response.Content == null ? null : await response.Content.ReadAsStringAsync();
                return string.IsNullOrWhiteSpace(body) ? default : JsonConvert.DeserializeObject<T>(body);
            }
        }

        public async Task DeleteAsync(Uri uri)
        {
            using (await SendAsync(new HttpRequestMessage(HttpMethod.Delete, uri), default, null, CancellationToken.None))
            {
            }
        }

        public void SetStatusCodeHandler(Func<HttpResponseMessage, Task<HttpResponseMessage>> handler) => _statusCodeHandler = handler;

        public void AddDefaultRequestHeader(string name, string value) => _defaultHeaders[name] = value;

        private async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, TimeSpan timeout,
            IDictionary<string, string> headers, CancellationToken cancellationToken)
        {
            var settings = await _connectionSettingsService.GetCurrentSettings(cancellationToken);
            if (!string.IsNullOrEmpty(settings?.BearerToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", settings.BearerToken);
            }

            foreach (var header in _defaultHeaders)
            {
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            if (headers != null)
            {
                foreach (var header in headers)
                {
                    request.Headers.Remove(header.Key);
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                if (timeout > TimeSpan.Zero)
                {
                    timeoutSource.CancelAfter(timeout);
                }

                var response = await _httpClient.SendAsync(request, timeoutSource.Token);
                if (_statusCodeHandler != null)
                {
                    response = await _statusCodeHandler(response);
                }

                if (!response.IsSuccessStatusCode)
                {
                    var message = response.Content == null ? null : await response.Content.ReadAsStringAsync();
                    response.Dispose();
                    throw new CloudHttpException(response.StatusCode,
                        string.IsNullOrEmpty(message) ? $"{(int)response.StatusCode} {response.ReasonPhrase}" : message);
                }

                return response;
            }
        }
    }
}
