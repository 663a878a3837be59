using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Services
{
	internal static class HttpRequest
    {
        public static HttpRequestMessage CreatePostJson(string json, string endpoint) => new HttpRequestMessage(HttpMethod.Post, endpoint)
        {
            Content = new StringContent(json, Encoding.UTF8, "application/json")
        };

        public static HttpRequestMessage CreateGet(string endpoint) => new HttpRequestMessage(HttpMethod.Get, endpoint);

        /// <summary>
        /// Serialized without indentation. The other two flags are passed to the ToJson extension
        /// as given.
        /// </summary>
        public static HttpRequestMessage CreatePostJson<T>(T content, string endpoint)
          => CreatePostJson(((object)content).ToJson(Formatting.None, false, true), endpoint);
    }
}
