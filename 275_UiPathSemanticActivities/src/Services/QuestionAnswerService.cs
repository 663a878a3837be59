/*
 * Answers questions about captured images in two steps. The first GetSchemaAsync overload collects
 * images through the indicated-data service and returns a lazy schema that holds them but no
 * answers. The second overload takes such a schema and a question list, then posts the images and
 * questions as JSON to the "processQA" route of the named HTTP client. It turns the "fields"
 * object in the reply into schema elements on a clone of the source. Raw replies are kept in a
 * per-instance cache keyed by the images, the questions and the legacy-model flag, so repeating a
 * question set skips the HTTP call.
 */
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationCore;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Services
{
    internal class QuestionAnswerService : IQuestionAnswerService
    {
        private readonly IHttpClient _httpClient;
        /// <summary>
        /// Stores raw JSON reply strings rather than parsed elements, so each call re-parses the
        /// cached reply.
        /// </summary>
        private readonly UiPath.UIAutomationNext.Models.ConcurrentQueueCache<CacheKey, string> _cache =
            new UiPath.UIAutomationNext.Models.ConcurrentQueueCache<CacheKey, string>(10);
        private readonly IIndicatedDataService _indicatedDataService;

        public QuestionAnswerService(IHttpClientBuilder builder, IIndicatedDataService indicatedDataService)
        {
            _indicatedDataService = indicatedDataService;
            _httpClient = builder.Create("DocumentUnderstandingService");
        }

        public async Task<Schema> GetSchemaAsync(QuestionAnswerRequest request, CancellationToken token)
        {
            var images = await _indicatedDataService.GetImagesAsync(request, token);
            var detectionData = new QuestionAnswerDetectionData { Images = images, UseLegacyModel = request.UseLegacyModel };
            // The schema carries the images but no elements; answers only appear once the
            // question-taking overload clones it.
            return new Schema(DetectionType.QuestionAnswer, null, null) { IsLazy = true, DetectionData = detectionData };
        }

        public async Task<Schema> GetSchemaAsync(Schema source, string[] questions, CancellationToken token)
        {
            // Any schema whose detection data is null or of another type yields null, so the first
            // overload must produce the source.
            if (source.DetectionData is not QuestionAnswerDetectionData detectionData) return null;
            var cacheKey = new CacheKey(detectionData, questions);
            if(!_cache.TryGetValue(cacheKey, out var result))
            {
                // The HTTP call happens only on a cache miss; the response is disposed when the
                // method ends, after its body has been read.
                using var httResponse = await _httpClient.SendAsync(GetHttpRequest(detectionData, questions), token);
                httResponse.EnsureSuccessStatusCode(DetectionType.QuestionAnswer);
                result = await httResponse.Content.ReadAsStringAsync();
                // The status check runs before the body is read or stored.
                _cache.TryAdd(cacheKey, result);
            }
            // ToArray runs the lazy iterator once, before cloning.
            var schemaElements = GetAnswers(questions, result).ToArray();
            return source.Clone(schemaElements);
        }

        private static IEnumerable<SchemaElement> GetAnswers(string[] questions, string content)
        {
            // A "null" body or a missing or non-object "fields" value leaves properties null, so
            // no elements are returned.
            var properties = ((JObject)JsonConvert.DeserializeObject(content))?.GetValue("fields") is JObject fields ? fields.Properties().ToArray() : null;
            if (properties == null) yield break;

            foreach (var result in properties)
            {
                var name = result.Name;
                // The membership test is exact, while the count below ignores case; questions with
                // no matching field produce no element.
                if (string.IsNullOrWhiteSpace(name) || !questions.Contains(name)) continue;
                var value = result.Value.SelectToken("value", false)?.ToString();
                // Repeated questions get one element each: questions ["Date","Date"] with a reply
                // field "Date" yield two elements sharing its value.
                var countFields = questions.Count(q => q.Equals(name, System.StringComparison.OrdinalIgnoreCase));
                for (int i = 0; i < countFields; i++)
                    yield return new SchemaElement(name) { Value = value };
            }
        }

        private static System.Net.Http.HttpRequestMessage GetHttpRequest(QuestionAnswerDetectionData detectionData, string[] questions)
        {
            var request = HttpRequest.CreatePostJson(new
            {
                APIVersion = "1.2",
                Base64EncodedPNG = detectionData.Images.Select(p => new { p.Base64 }).ToArray(),
                Fields = questions
            }.ToJson(), "processQA");
            // Adds up the megapixels of all images for the header, so two images of 1.0 and 0.5
            // megapixels send 1.5.
            var megapixels = detectionData.Images.Sum(p => p.Size.GetMegapixelsAsDouble());
            
            request.Headers.Add("X-UIPATH-API-VERSION", "1.2");
            // The legacy flag picks "internal", otherwise "du".
            request.Headers.Add("X-UIPATH-QA-TYPE", detectionData.UseLegacyModel ? "internal" : "du");
            request.Headers.AddMegapixels(megapixels);  
            return request;
        }

        private class CacheKey : System.IEquatable<CacheKey>
        {
            private readonly int _hashCode;
            public CacheKey(QuestionAnswerDetectionData data, string[] questions)
            {
                Data = data;
                Questions = questions ?? System.Array.Empty<string>();
                // The hash is computed once from the question strings and image base64 strings,
                // and multiplication binds before XOR. Neither array may change after
                // construction, or the stored hash goes stale.
                _hashCode = Questions.GetStringArrayHashCode() * 397 ^ data.Images.Select(i => i.Base64).GetStringArrayHashCode();
            }
        
            public QuestionAnswerDetectionData Data { get; }
            public string [] Questions { get; }
        
            /// <summary>
            /// Matching needs the same question order, equal image sequences and the same legacy
            /// flag. That flag is left out of the hash, so keys differing only by it collide but
            /// stay unequal.
            /// </summary>
            public bool Equals(CacheKey other) => other is not null && Questions.SequenceEqual(other.Questions) && 
                Data.Images.SequenceEqual(other.Data.Images) && Data.UseLegacyModel == other.Data.UseLegacyModel;
    
            public override bool Equals(object obj)
            {
                return Equals(obj as CacheKey);
            }
    
            public override int GetHashCode() => _hashCode;
        }
    }
}
