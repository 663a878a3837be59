/*
 * Sends a base64 image to the GoogleCloud client's processGCP endpoint and turns the returned UI
 * nodes into a key/value schema, keeping the raw nodes alongside it.
 */
namespace UiPath.Semantic.Activities.Services
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Linq;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using Contracts;
    using Enums;
    using Extensions;
    using Models;
    using Newtonsoft.Json;

    internal class GoogleCloudService : IGoogleCloudService
    {
        private readonly IHttpClient _httpClient;

        public GoogleCloudService(IHttpClientBuilder clientBuilder)
        {
            _httpClient = clientBuilder.Create("GoogleCloud");
        }

        public async Task<Schema> GetSchemaAsync(string imageBase64, Size imageSize, CancellationToken token)
        {
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Post, "processGCP") { Content = new StringContent(imageBase64) };
                // The header value is derived from the pixel size passed in, not from the length
                // of the base64 text.
                request.Headers.AddMegapixels(imageSize);

                var response = await _httpClient.SendAsync(request, token);
                response.EnsureSuccessStatusCode(DetectionType.KeyValue);
                var responseBody = await response.Content.ReadAsStringAsync();

                var rawElements = JsonConvert.DeserializeObject<RawUiNodeElement[]>(responseBody)!;
                // Only nodes with an anchor become elements: the anchor's text is the key, the
                // node's text the value, and its area the bounds.
                var elements = rawElements
                               .Where(e => e.Anchor != null)
                               .Select(e => new SchemaElement(e.Anchor!.Text) { Value = e.Text, Bounds = e.Area })
                               .ToArray();
                
                return new Schema(DetectionType.KeyValue, elements, null, rawElements);
            }
            catch (Exception e)
            {
                // Unlike the loaders that return false, any failure here, cancellation included,
                // is traced at error level and rethrown to the caller.
                e.Trace(TraceEventType.Error);
                throw;
            }
        }
    }
}
