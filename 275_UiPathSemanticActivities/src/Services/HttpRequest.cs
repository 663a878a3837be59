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

        /// <summary>
        /// A multipart POST (of the media type given, its boundary kept) whose first part is the stream as a file,
        /// under the part name and file name; callers add their other parts to the multipart content.
        /// </summary>
        public static HttpRequestMessage CreatePostFile(System.IO.Stream stream, string endpoint, string mediaType, string name, string fileName)
        {
            var content = new MultipartFormDataContent { { new StreamContent(stream), name, fileName } };
            content.Headers.ContentType.MediaType = mediaType;
            return new HttpRequestMessage(HttpMethod.Post, endpoint) { Content = content };
        }

        public static HttpRequestMessage CreateGet(string endpoint) => new HttpRequestMessage(HttpMethod.Get, endpoint);

        /// <summary>
        /// Serialized without indentation. The other two flags are passed to the ToJson extension
        /// as given.
        /// </summary>
        public static HttpRequestMessage CreatePostJson<T>(T content, string endpoint)
          => CreatePostJson(((object)content).ToJson(Formatting.None, false, true), endpoint);
    }
}
