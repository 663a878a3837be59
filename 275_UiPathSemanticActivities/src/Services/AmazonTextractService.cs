namespace UiPath.Semantic.Activities.Services
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using Contracts;
    using Enums;
    using Extensions;
    using Models;
    using Newtonsoft.Json;
    using UiPath.UIAutomationNext.Logger;

    /// <summary>
    /// Key-value detection by the Amazon Textract service, through the semantic proxy: the first
    /// image of the indicated data is sent, and the anchored nodes that come back become the
    /// schema's fields (the anchor text is the key, the node text the value).
    /// </summary>
    internal class AmazonTextractService : IAmazonTextractService
    {
        private readonly IHttpClient _httpClient;
        private readonly IIndicatedDataService _indicatedDataService;
        private readonly ITaggedLogger _logger;

        public AmazonTextractService(IHttpClientBuilder clientBuilder, IIndicatedDataService indicatedDataService, ITaggedLoggerFactory factory)
        {
            _httpClient = clientBuilder.Create("AmazonTextract");
            _indicatedDataService = indicatedDataService;
            _logger = factory.Create<AmazonTextractService>();
        }

        public async Task<Schema> GetSchemaAsync(AmazonTextractRequest request, CancellationToken token)
        {
            try
            {
                // Nothing captured means nothing to detect: the schema is empty.
                var image = (await _indicatedDataService.GetFirstImageAsync(request, false, token))?.FirstOrDefault();
                if (image is null)
                {
                    _logger.Info?.Write("No image to send to Amazon Textract.");
                    return new Schema(DetectionType.KeyValue, Array.Empty<SchemaElement>(), null, Array.Empty<RawUiNodeElement>());
                }

                var message = new HttpRequestMessage(HttpMethod.Post, ProxyEndpoints.AWS) { Content = new StringContent(image.Base64) };
                message.Headers.AddMegapixels(image.Size);

                var response = await _httpClient.SendAsync(message, token);
                response.EnsureSuccessStatusCode(DetectionType.KeyValue);
                var responseBody = await response.Content.ReadAsStringAsync();

                var rawElements = JsonConvert.DeserializeObject<RawUiNodeElement[]>(responseBody) ?? Array.Empty<RawUiNodeElement>();
                var elements = rawElements
                               .Where(e => e.Anchor != null)
                               .Select(e => new SchemaElement(e.Anchor!.Text) { Value = e.Text, Bounds = e.Area })
                               .ToArray();

                return new Schema(DetectionType.KeyValue, elements, null, rawElements);
            }
            catch (Exception e)
            {
                e.Trace(TraceEventType.Error);
                throw;
            }
        }
    }
}
