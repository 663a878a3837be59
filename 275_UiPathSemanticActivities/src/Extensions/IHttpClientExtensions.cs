/*
 * Sends requests through IHttpClient with the caller's cancellation token and applies the standard
 * success check. The typed calls then deserialize the whole body with Newtonsoft.Json. The JSON
 * variants all go through PostJsonAsync, so ToJson serialization and the status check stay in one
 * place.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class IHttpClientExtensions
    {
        /// <summary>
        /// No body is sent. A non-success status throws before the body is read, and a body of JSON
        /// null deserializes to default(T).
        /// </summary>
        public static async Task<T> GetAsync<T>(this IHttpClient client, string endpoint, CancellationToken token)
        {
            var tmp = new HttpRequestMessage(HttpMethod.Get, endpoint);
            var response = await client.SendAsync(tmp, token);

            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        public static async Task PostAsync(this IHttpClient client, string endpoint, CancellationToken token)
        {
            var tmp = new HttpRequestMessage(HttpMethod.Post, endpoint);
            var response = await client.SendAsync(tmp, token);
            response.EnsureSuccessStatusCode();
        }

        public static async Task<T> PostAsync<T>(this IHttpClient client, string endpoint, CancellationToken token)
        {
            var tmp = new HttpRequestMessage(HttpMethod.Post, endpoint);
            var response = await client.SendAsync(tmp, token);

            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// The checked response is returned undisposed, so the caller reads its content and owns
        /// it.
        /// </summary>
        public static async Task<HttpResponseMessage> PostJsonAsync(this IHttpClient client, string json, string endpoint, CancellationToken token)
        {
            var request = HttpRequest.CreatePostJson(json, endpoint);
            var response = await client.SendAsync(request, token);
            response.EnsureSuccessStatusCode();
            return response;
        }

        /// <summary>
        /// Serializes with ToJson and returns the raw checked response.
        /// </summary>
        public static Task<HttpResponseMessage> PostAsJsonAsync(this IHttpClient client, object toSend, string endpoint, CancellationToken token) =>
            PostJsonAsync(client, toSend.ToJson(), endpoint, token);

        /// <summary>
        /// Serializes with ToJson but reads the reply with JsonConvert.
        /// </summary>
        public static async Task<TResponse> PostAsJsonAsync<TResponse>(this IHttpClient client, object toSend, string endpoint, CancellationToken token)
        {
            var response = await client.PostJsonAsync(toSend.ToJson(), endpoint, token);
            return JsonConvert.DeserializeObject<TResponse>(await response.Content.ReadAsStringAsync());
        }
    }
}
