/*
 * Extension methods that send an object as a camel-cased JSON body with POST, PUT or DELETE,
 * passing the ambient token from UiCancellationTokenProvider.Current so requests stop when that
 * token is cancelled. Each builds UTF-8 application/json content and disposes it, plus the DELETE
 * request message, after the awaited send completes.
 */
namespace UiPath.Orchestrator.Core.HttpClientSupport
{
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;

    using UiPath.Orchestrator.Core.Providers;

    public static class HttpClientExtensions
    {
        /// <summary>
        /// Shared by all three methods; the camel-case resolver turns a property UserName into
        /// "userName" in the body.
        /// </summary>
        private static readonly JsonSerializerSettings _serializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        };

        public static async Task<HttpResponseMessage> PostAsJsonAsync(this HttpClient httpClient, object content, System.Uri request)
        {
            var jsonContent = JsonConvert.SerializeObject(content, _serializerSettings);

            // The send is awaited rather than returned directly so the content is not disposed
            // while the request is still in flight.
            using var httpContent = new StringContent(jsonContent, Encoding.UTF8, "application/json");
            return await httpClient.PostAsync(request, httpContent, UiCancellationTokenProvider.Current);
        }

        public static async Task<HttpResponseMessage> PutAsJsonAsync(this HttpClient httpClient, object content, System.Uri request)
        {
            var jsonContent = JsonConvert.SerializeObject(content, _serializerSettings);

            using var httpContent = new StringContent(jsonContent, Encoding.UTF8, "application/json");
            return await httpClient.PutAsync(request, httpContent, UiCancellationTokenProvider.Current);
        }

        /// <summary>
        /// HttpClient has no DELETE method that takes a body, so the content rides on a request
        /// message sent through SendAsync; note the uri comes before the content here, unlike Post
        /// and Put.
        /// </summary>
        public static async Task<HttpResponseMessage> DeleteAsJsonAsync(this HttpClient httpClient, System.Uri requestUri, object content)
        {
            var jsonContent = JsonConvert.SerializeObject(content, _serializerSettings);

            using var httpContent = new StringContent(jsonContent, Encoding.UTF8, "application/json");
            using var httpRequestMessage = new HttpRequestMessage(HttpMethod.Delete, requestUri) { Content = httpContent };

            return await httpClient.SendAsync(httpRequestMessage, UiCancellationTokenProvider.Current);
        }
    }
}
