/*
 * Sends JSON requests over an injected HttpClient and turns the responses into typed objects.
 * Transport failures and non-success statuses become HttpClientApiException. GetAsync and
 * PostAsync each run the client call through TryClientAction, which returns only successful
 * responses, and then stream the body through Deserialize. PostAsync first serializes its payload
 * with CreateJsonHttpContent. Initialize must run before either call, since both use the stored
 * client.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Platform.Rbac.Exceptions;

namespace UiPath.Platform.Rbac.Service.Impl
{
    internal class HttpClientWrapper : IHttpClientWrapper
    {
        /// <summary>
        /// Set by Initialize. Until then both request methods fail inside the client lambda, and
        /// the failure surfaces as the connection error from TryClientAction.
        /// </summary>
        private HttpClient _client;

        // It's easier to unit test this class if we can inject a mock http client and use it across all calls
        public void Initialize(HttpClient client) => _client = client;

        // Http GET with JSON deserialization
        public async Task<T> GetAsync<T>(string requestUri)
        {
            using var httpResponse = await TryClientAction(() => _client.GetAsync(requestUri));
            return await Deserialize<T>(httpResponse);
        }

        // Http POST with JSON deserialization
        public async Task<T> PostAsync<T>(string requestUri, object content)
        {
            var payload = CreateJsonHttpContent(content);
            using var httpResponse = await TryClientAction(() => _client.PostAsync(requestUri, payload));
            return await Deserialize<T>(httpResponse);
        }

        /// <summary>
        /// Checks in two phases. An exception thrown by the call itself, such as a network or
        /// timeout error, becomes a connection error. A response with a non-success status has its
        /// body read and its content disposed, and is then rethrown with the URI, status and body
        /// text. A successful response is returned undisposed, so the caller owns it and disposes
        /// it with its using declaration.
        /// </summary>
        private async Task<HttpResponseMessage> TryClientAction(Func<Task<HttpResponseMessage>> clientAction)
        {
            HttpResponseMessage httpResponseMessage;
            try
            {
                httpResponseMessage = await clientAction.Invoke();
            }
            catch (Exception ex)
            {
                throw new HttpClientApiException("Error encountered when connecting", ex);
            }

            try
            {
                httpResponseMessage.EnsureSuccessStatusCode();
                return httpResponseMessage;
            }
            catch (HttpRequestException ex)
            {
                var responseContent = await httpResponseMessage.Content.ReadAsStringAsync();
                httpResponseMessage?.Content?.Dispose();

                throw new HttpClientApiException(
                    message: $"The call to {httpResponseMessage.RequestMessage.RequestUri} failed with status {httpResponseMessage.StatusCode}",
                    httpResponseMessage.StatusCode,
                    ex,
                    responseContent);
            }
        }

        private HttpContent CreateJsonHttpContent(object content)
        {
            var serializedContent = JsonConvert.SerializeObject(content, DefaultSerializerSettings);
            return new StringContent(serializedContent, Encoding.UTF8, "application/json");
        }

        private async Task<T> Deserialize<T>(HttpResponseMessage response)
        {
            await using var stream = await response.Content.ReadAsStreamAsync();
            using var sr = new System.IO.StreamReader(stream);
            using var reader = new JsonTextReader(sr);
            return DefaultSerializer.Deserialize<T>(reader);
        }

        /// <summary>
        /// Dates are written as ISO strings in UTC, and null properties are left out of serialized
        /// request bodies. The same settings build DefaultSerializer, which all instances share.
        /// </summary>
        private static readonly JsonSerializerSettings DefaultSerializerSettings = new JsonSerializerSettings
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            NullValueHandling = NullValueHandling.Ignore
        };

        private static readonly JsonSerializer DefaultSerializer = JsonSerializer.CreateDefault(DefaultSerializerSettings);
    }
}
