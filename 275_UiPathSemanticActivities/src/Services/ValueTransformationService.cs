/*
 * Applies text commands to values in batches, with a static cache shared by all instances.
 * GetTransformationsAsync answers cached pairs from memory and sends the remaining distinct
 * value/command pairs in one POST. It fills results from the reply, caches the error-free ones and
 * fires telemetry. It then answers blank-command transformations locally with the value unchanged.
 * TransformElementsAsync builds on it to clone schema elements with the transformed values.
 */
namespace UiPath.Semantic.Activities.Services
{
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Threading;
    using UiPath.Semantic.Activities.Extensions;
    using UiPath.Semantic.Activities.Models;
    using UiPath.Semantic.Activities.Models.Caching;
    using UiPath.Semantic.Activities.Services.Contracts;


    internal class ValueTransformationService : IValueTransformationService
    {
        /// <summary>
        /// Wrapper matching the endpoint's JSON body, an object with a Responses array.
        /// </summary>
        internal class ValueTransformationResponses
        {
            public ValueTransformationResponse[] Responses { get; set; }
        }

        /// <summary>
        /// Cache and request key made only of value and command; record equality compares both
        /// fields, so the transformation's Key does not affect caching.
        /// </summary>
        private record TransformationKey
        {
            private readonly string _value;
            private readonly string _command;

            private TransformationKey(string value, string command)
            {
                // Null becomes empty, so a null value and an empty value share one key.
                _value = value ?? string.Empty;
                _command = command ?? string.Empty;
            }

            public string Value => _value;
            public string Command => _command;

            public static TransformationKey FromTransformation(ValueTransformation transformation)
            {
                return new TransformationKey(transformation.Value, transformation.Command);
            }
        }

        /// <summary>
        /// Static, so every instance shares cached responses; built with
        /// RemoveOldItemsPolicy(1024).
        /// </summary>
        private static readonly ConcurrentCache<TransformationKey, ValueTransformationResponse> s_cache
            = new (new RemoveOldItemsPolicy<TransformationKey>(1024));

        private readonly IHttpClient _httpClient;
        private readonly ITelemetryService _telemetryService;

        public ValueTransformationService(IHttpClientBuilder clientBuilder, ITelemetryService telemetryService)
        {
            _httpClient = clientBuilder.Create(nameof(ValueTransformationService));
            _telemetryService = telemetryService;
        }

        public async Task<IReadOnlyDictionary<ValueTransformation, ValueTransformationResponse>> GetTransformationsAsync(ValueTransformation[] transformations, CancellationToken token)
        {
            var response = new Dictionary<ValueTransformation, ValueTransformationResponse>();
            var uncachedTransformations = new HashSet<TransformationKey>();
            // Only transformations with a non-blank command go to the cache or the server; blank
            // ones are handled at the end.
            var transformationsWithCommandsAndValues = transformations
                .Where(t => !string.IsNullOrWhiteSpace(t.Command))
                .ToArray();

            foreach (var transformation in transformationsWithCommandsAndValues)
            {
                var key = TransformationKey.FromTransformation(transformation);

                if (s_cache.TryGetValue(key, out var cachedResponse))
                {
                    response[transformation] = cachedResponse;
                    continue;
                }

                // A HashSet, so two transformations with equal value and command are sent once and
                // both receive that one response.
                uncachedTransformations.Add(key);
            }

            if (uncachedTransformations.Any())
            {
                var resp = await GetTransformationsInternalAsync(uncachedTransformations, token);
                var entries = new List<TransformationTelemetryEntry>();

                foreach (var transformation in transformationsWithCommandsAndValues)
                {
                    // Cache hits are also reported to telemetry, but only when some pair had to be
                    // fetched, and they carry no Error.
                    if (response.ContainsKey(transformation))
                    {
                        entries.Add(new TransformationTelemetryEntry()
                        {
                            Command = transformation.Command,
                            Key = transformation.Key,
                            Value = transformation.Value,
                        });

                        continue;
                    }

                    var key = TransformationKey.FromTransformation(transformation);

                    // A pair missing from the reply gets no entry, so that transformation is
                    // absent from the result.
                    if (resp.TryGetValue(key, out var v))
                    {
                        response[transformation] = v;
                        entries.Add(new TransformationTelemetryEntry()
                        {
                            Command = transformation.Command,
                            Key = transformation.Key,
                            Value = transformation.Value,
                            Error = v.Error,
                        });

                        // Only error-free responses are cached, so failed pairs are requested
                        // again on the next call.
                        if (string.IsNullOrEmpty(v.Error))
                        {
                            s_cache.AddOrUpdate(key, v);
                        }
                    }
                }

                if (entries.Any())
                {
                    // The telemetry task is not awaited here.
                    _telemetryService
                        .SendTransformationsAsync(entries)
                        .DoNotAwait();
                }
            }

            // Example: value "x" with command " " yields Result "x", SourceValue "x" and no Error,
            // without a server call or cache entry.
            foreach (var transformation in transformations.Where(t => string.IsNullOrWhiteSpace(t.Command)))
            {
                response[transformation] = new ValueTransformationResponse()
                {
                    SourceValue = transformation.Value,
                    Command = transformation.Command,
                    Result = transformation.Value
                };
            }

            return response;
        }

        /// <summary>
        /// Each element with its value transformed by its command (kept as the element's transformation); an element
        /// whose transformation failed or got no answer is left out, so it keeps its value.
        /// </summary>
        public async Task<Dictionary<ISchemaElement, ISchemaElement>> TransformElementsAsync(SchemaElementTransformation[] elementsTransformations, CancellationToken token)
        {
            // All element transformations go through one batched call; blank-command ones come
            // back unchanged and still produce a clone carrying their value.
            var responses = await GetTransformationsAsync(elementsTransformations.Select(t => t.Transformation).ToArray(), token);
            var result = new Dictionary<ISchemaElement, ISchemaElement>();
            foreach (var elementTransformation in elementsTransformations)
            {
                if (responses.TryGetValue(elementTransformation.Transformation, out var response) && string.IsNullOrEmpty(response.Error))
                {
                    result[elementTransformation.Element] = elementTransformation.Element.Clone(
                        value: response.Result, transformation: elementTransformation.Transformation.Command);
                }
            }

            return result;
        }

        private async Task<IReadOnlyDictionary<TransformationKey, ValueTransformationResponse>> GetTransformationsInternalAsync(IReadOnlyCollection<TransformationKey> transformations, CancellationToken token)
        {
            // Responses are paired with keys by position, relying on the reply keeping request
            // order. The same unmodified HashSet is enumerated both to build the request and for
            // Zip, so the two orders match. If the reply is shorter, Zip stops early and the
            // trailing keys get no response.
            return (await GetValueTransformations(transformations, token))
                .Zip(transformations, (response, transformation) => new { transformation, response })
                .ToDictionary(item => item.transformation, item => item.response);
        }

        private async Task<ValueTransformationResponse[]> GetValueTransformations(IEnumerable<TransformationKey> transformations, CancellationToken token)
        {
            // Anonymous payload serialized as an object holding a Pairs array of value and
            // command.
            var request = new
            {
                Pairs = transformations.Select(t => new { t.Value, t.Command }).ToArray(),
            };

            // The ReadAsStringAsync task is awaited at deserialization.
            var response = (await _httpClient
                .PostAsJsonAsync(request, "transformations", token))
                .Content
                .ReadAsStringAsync();

            return JsonConvert
                .DeserializeObject<ValueTransformationResponses>(await response)
                .Responses;
        }
    }
}
