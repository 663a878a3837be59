/*
 * Turns an indicated UI element's text into a lazy schema, then answers field questions about that
 * text through an HTTP backend. The first GetSchemaAsync only gathers the document text. The
 * second sends that text with the requested field names, caches the returned key/value pairs per
 * text-and-questions pair, and builds one schema element per field. The second call needs a schema
 * whose detection data carries the document text, as the first produces.
 */
namespace UiPath.Semantic.Activities.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using Contracts;
    using Enums;
    using Extensions;
    using Models;
    using Newtonsoft.Json;
    using UiPath.UIAutomationNext.Contracts;
    using UiPath.UIAutomationNext.Enums;
    using UiPath.UIAutomationNext.Extensions;
    using UiPath.UIAutomationNext.Models;

    internal class GPTService : IGPTService
    {
        private readonly IHttpClient _httpClient;
        private readonly IDriverAsyncService _driverAsyncService;
        private readonly IConfigService _configService;
        private readonly IIndicatedDataService _indicatedDataService;
        private readonly ITelemetryService _telemetryService;
        /// <summary>
        /// Shared by all calls on this instance, so asking the same questions over the same text
        /// skips the HTTP request.
        /// </summary>
        private readonly ConcurrentQueueCache<CacheKey, GPTResponse[]> _cache = new(10);
        private readonly string _engine;

        public GPTService(IDriverAsyncService driverService, IConfigService configService, IIndicatedDataService indicatedDataService, IHttpClientBuilder clientBuilder, ITelemetryService telemetryService)
        {
            _driverAsyncService = driverService;
            _configService = configService;
            _indicatedDataService = indicatedDataService;
            _telemetryService = telemetryService;
            _httpClient = clientBuilder.Create("GPT");
            _engine = configService.Get().Settings.UniversalEngine;
            // A blank configured engine falls back to the fixed default below.
            if (string.IsNullOrWhiteSpace(_engine))
            {
                _engine = "text-davinci-002";
            }
        }


        public async Task<Schema> GetSchemaAsync(IndicateElementData data, CancellationToken token)
        {
            DocumentText? text = null;

            var hasClippingRegion = _driverAsyncService.GetClippingRegion(data.Node).HasValue;
            // Browser inner text is tried only for a browser element with no clipping region and
            // only when the setting is on. If reading it fails, the failure is reported and the
            // indicated data text, then the text read from the node, are tried in turn.
            var enableWebInnerText = !hasClippingRegion && data.BrowserType != NBrowserType.None && _configService.Get().Settings.EnableWebInnerText;

            string? innerText = null;

            try
            {
                if (enableWebInnerText && (innerText = await _driverAsyncService.GetBrowserInnerTextAsync(data.Node, token)) != null && !innerText.IsNullOrEmpty())
                {
                    text = new DocumentText(innerText!);
                }
            }
            catch (Exception e)
            {
                await _telemetryService.SendExceptionAsync(e);
            }

            if (text == null)
            {
                text = await _indicatedDataService.GetTextAsync(data, token);
            }

            if (text == null)
            {
                text = await _indicatedDataService.GetTextByNodeAsync(data.Node, data.BrowserType != NBrowserType.None, token);
            }

            return new Schema(DetectionType.GPT)
            {
                IsLazy = true,
                DetectionData = new GPTDetectionData() { Document = text },
                JsonData = enableWebInnerText ? text : null
            };
        }

        public async Task<Schema> GetSchemaAsync(Schema source, string[] destination, CancellationToken token)
        {
            // Null field names are rejected before the cache or the network is touched.
            if (destination.Any(d => d == null)) throw new ArgumentException("Unexpected null destination");
            var key = GetCacheKey(source, destination);
            if (!_cache.TryGetValue(key, out var gptResponse))
            {
                var request = GetHttpRequest(key);
                var response = await _httpClient.SendAsync(request, token);
                response.EnsureSuccessStatusCode(DetectionType.GPT);

                var responseBody = await response.Content.ReadAsStringAsync();
                gptResponse = JsonConvert.DeserializeObject<GPTResponse[]>(responseBody);

                if (gptResponse == null)
                {
                    // A body that deserializes to null returns null and leaves the cache
                    // unchanged, so the next call sends the request again.
                    return null;
                }

                _cache.TryAdd(key, gptResponse);
            }

            var elements = new List<SchemaElement>();
            foreach (var field in destination)
            {
                // Each field takes the value of the first response item with an exactly matching
                // key, or null if there is none. Elements follow the order of destination.
                elements.Add(SchemaElement.KeyValue(field, gptResponse.FirstOrDefault(a => a.Key == field)?.Value));
            }

            return source.Clone(elements);
        }

        private static CacheKey GetCacheKey(Schema source, string[] destination)
        {
            var innerText = (source.DetectionData as GPTDetectionData)?.Document;
            // Formatted text is preferred, so both the request and the cache key use it whenever
            // it is present.
            var text = innerText?.TextWithFormatting ?? innerText?.Text;
            if (text == null)
            {
                // Reached when the schema's detection data is not GPT data or carries no text.
                throw new InvalidOperationException("NO source schema text to send");
            }

            return new CacheKey(text, destination);
        }

        private HttpRequestMessage GetHttpRequest(CacheKey key)
        {
            var json = new { engine = _engine, document = key.Text, questions = key.Questions }.ToJson();
            var requestMessage = HttpRequest.CreatePostJson(json, "processGPT");
            // The token count is estimated as a quarter of the JSON length, e.g. a 2,000-character
            // body adds 500.
            requestMessage.Headers.AddTokens(json.Length / 4);
            return requestMessage;
        }

        internal class GPTResponse
        {
            public string Key { get; set; }

            public string Value { get; set; }

            public override string ToString() => "Key=" + Key + ", Value=" + Value;
        }

        /// <summary>
        /// Equality compares the text and the questions in order, so ["a","b"] and ["b","a"] are
        /// separate cache entries.
        /// </summary>
        private class CacheKey : IEquatable<CacheKey>
        {
            private readonly int _hashCode;

            public CacheKey(string text, string[] questions)
            {
                Text = text ?? string.Empty;
                // The caller's array is kept as it is and must not be changed afterwards, since
                // the hash below is fixed at construction.
                Questions = questions ?? Array.Empty<string>();
                _hashCode = unchecked(this.Text.GetHashCode() * 397) ^ this.Questions.GetStringArrayHashCode();
            }

            public string Text { get; }

            public string[] Questions { get; }

            public bool Equals(CacheKey? other) => other is not null &&
                                                   Text == other.Text &&
                                                   Questions.SequenceEqual(other.Questions);

            public override bool Equals(object? obj) => Equals(obj as CacheKey);

            public override int GetHashCode() => _hashCode;
        }
    }
}
