/*
 * Works out which source schema elements map to which target schema elements. It tries a persisted
 * user matching first, then local inference, then a direct key-based matching, and only then asks
 * the remote service, sending along the user's earlier corrections. SaveUserSchemaMatching
 * compares a predicted matching with the user's edited one and stores the differences, so later
 * server calls can take them into account. ServerSchemaMatchingContext builds the request from
 * unique element keys and turns the returned key pairs back into schema elements. Transformations
 * attached to source elements are run through a value transformer before cached or server results
 * are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.Semantic.Activities.Services
{
    /// <summary>
    /// Combines persistence, the remote service and local shortcuts behind ISchemaMatchingService;
    /// holds no per-call state beyond its injected services.
    /// </summary>
    internal class SchemaMatchingService : ISchemaMatchingService
    {
        private readonly IPersistenceService _persistenceService;
        private readonly IHttpClient _httpClient;
        private readonly ITaggedLogger _logger;
        private readonly ISchemaElementValueTransformer _valueTransformer;

        public SchemaMatchingService(
            IHttpClientBuilder clientBuilder,
            IPersistenceService persistenceService,
            ITaggedLoggerFactory loggerFactory,
            ISchemaElementValueTransformer valueTransformer = null)
        {
            // May be null; only ApplyTransformationsAsync uses it, while the Get methods receive
            // their transformer as a parameter.
            _valueTransformer = valueTransformer;
            _httpClient = clientBuilder.Create("SchemaMatching");
            _persistenceService = persistenceService;
            // The logger comes from TryCreate, and every log call below goes through the
            // null-conditional Info property.
            loggerFactory.TryCreate(nameof(SchemaMatchingService), out _logger);
        }

        /// <summary>Runs the transformations of the matching's source elements through the value transformation service.</summary>
        public Task ApplyTransformationsAsync(SchemaMatching schemaMatching, CancellationToken token) =>
            ApplyTransformations(_valueTransformer, schemaMatching, token);

        public Task SaveUserQueryMatchingAsync(
            SchemaMatching userMatching)
            => _persistenceService.SaveUserQueryMatchingAsync(userMatching);

        /// <summary>
        /// Tries four sources in a fixed order and returns the first that succeeds, so a stored
        /// user matching always beats inference and the server. Only the cached and server paths
        /// apply transformations and set Origin here; inferred and direct matchings are returned as
        /// their factories build them.
        /// </summary>
        public async Task<SchemaMatching> GetSchemaMatchingAsync(
            Schema source,
            Schema target,
            ISchemaElementValueTransformer schemaElementValueTransformer,
            CancellationToken token)
        {
            _logger.Info?.Write("GetSchemaMatchingAsync ::: START");
            var existing = await _persistenceService.GetUserSchemaMatchingAsync(source, target);
            
            if (existing != null)
            {
                _logger.Info?.Write("GetSchemaMatchingAsync ::: found in cache - OK");
                // A stored matching still gets its source transformations re-applied, so the
                // returned elements carry transformed values.
                await ApplyTransformations(schemaElementValueTransformer, existing, token);
                _logger.Info?.Write("GetSchemaMatchingAsync ::: applied transformations from server");
                existing.Origin = SchemaMatchingOrigin.Cached;
                return existing;
            }

            if (TryInferSchemaMatching(source, target, out var inferedMatching))
            {
                _logger.Info?.Write("GetSchemaMatchingAsync ::: inferred matching detected - OK");
                return inferedMatching;
            }
            
            if (SchemaMatching.TryCreateDirectMatchingKeyBased(source, target) is { } directMatching)
            {
                _logger.Info?.Write("GetSchemaMatchingAsync ::: direct matching detected - OK");
                return directMatching;
            }

            // Earlier user corrections for this schema pair are loaded only when the server will
            // be called.
            var userMappings = await _persistenceService.GetUserMappingsAsync(source, target);
            _logger.Info?.Write("GetSchemaMatchingAsync ::: loaded user mappings");

            var schemaMatching = await GetSchemaMatchingFromServerAsync(source, target, userMappings, token);
            // The server result goes to persistence before transformations are filled in from disk
            // and applied to it.
            await _persistenceService.SaveServerSchemaMatchingAsync(schemaMatching);
            _logger.Info?.Write("GetSchemaMatchingAsync ::: got response from server");
            await _persistenceService.FillTransformationsBySimilarityAsync(schemaMatching);
            _logger.Info?.Write("GetSchemaMatchingAsync ::: loaded transformations from disk");

            await ApplyTransformations(schemaElementValueTransformer, schemaMatching, token);
            _logger.Info?.Write("GetSchemaMatchingAsync ::: applied transformations from server");
            
            _logger.Info?.Write("GetSchemaMatchingAsync ::: END");
            
            schemaMatching.Origin = SchemaMatchingOrigin.Server;
            return schemaMatching;
        }

        /// <summary>
        /// Same lookup order as GetSchemaMatchingAsync but without the server fallback, so the
        /// caller gets null when no stored, inferred or direct matching exists.
        /// </summary>
        public async Task<SchemaMatching> GetSchemaMatchingQueryAsync(
            Schema source,
            Schema target,
            ISchemaElementValueTransformer schemaElementValueTransformer,
            CancellationToken token)
        {
            _logger.Info?.Write("GetSchemaMatchingQueryAsync ::: START");
            var existing = await _persistenceService.GetUserMatchingQueryAsync(source, target);
            
            if (existing != null)
            {
                _logger.Info?.Write("GetSchemaMatchingQueryAsync ::: found in cache - OK");
                await ApplyTransformations(schemaElementValueTransformer, existing, token);
                existing.Origin = SchemaMatchingOrigin.Cached;
                return existing;
            }

            if (TryInferSchemaMatching(source, target, out var inferedMatching))
            {
                _logger.Info?.Write("GetSchemaMatchingQueryAsync ::: inferred matching detected - OK");
                return inferedMatching;
            }
            
            if (SchemaMatching.TryCreateDirectMatchingKeyBased(source, target) is { } directMatching)
            {
                _logger.Info?.Write("GetSchemaMatchingQueryAsync ::: direct matching detected - OK");
                return directMatching;
            }
            
            _logger.Info?.Write("GetSchemaMatchingQueryAsync ::: END");
            return null;
        }

        /// <summary>
        /// Records where the user's matching differs from the prediction, looking from both sides.
        /// For example, predicted A→X with user A→Y adds {A, X, Y} in both passes; predicted B→Z
        /// with no user entry for B adds {B, Z, null}; user C→W with no prediction for C adds {C,
        /// null, W}. Only the first mapping per source identifier is compared.
        /// </summary>
        public async Task SaveUserSchemaMatching(SchemaMatching predictedMatching, SchemaMatching userMatching)
        {
            var userMappings = new HashSet<SourceTargetUserMapping>();

            foreach (var predicted in predictedMatching.Mappings)
            {
                var user = userMatching.Mappings.FirstOrDefault(u => u.SourceIdentifier == predicted.SourceIdentifier);
                if (predicted.TargetIdentifier != user?.TargetIdentifier)
                {
                    userMappings.Add(new SourceTargetUserMapping
                    {
                        Source = predicted.SourceIdentifier,
                        Target = predicted.TargetIdentifier,
                        // if the user selected None, we should save the choice even if that's the same as the server,
                        // as we shouldn't suggest to empty that column
                        NewTarget = user?.TargetIdentifier,
                    });
                }
            }

            // The second pass catches user mappings whose source had no prediction, which the
            // first pass cannot see.
            foreach (var user in userMatching.Mappings)
            {
                var predictedTarget =
                    predictedMatching.Mappings.FirstOrDefault(u => u.SourceIdentifier == user.SourceIdentifier);
                if (predictedTarget?.TargetIdentifier != user.TargetIdentifier)
                {
                    userMappings.Add(new SourceTargetUserMapping
                    {
                        Source = user.SourceIdentifier,
                        Target = predictedTarget?.TargetIdentifier,
                        NewTarget = user.TargetIdentifier,
                    });
                }
            }

            // The user's matching is saved even when nothing changed; only the correction list is
            // skipped when empty.
            await _persistenceService.SaveUserSchemaMatchingAsync(userMatching);

            if (userMappings.Count == 0) // no change, don't even try creating the user mapping
            {
                return;
            }

            await _persistenceService.SaveUserMappingsAsync(userMappings);
        }

        // intentionally private for now, we would need to create a proper contract first
        private async Task<SchemaMatching> GetSchemaMatchingFromServerAsync(
            Schema source, 
            Schema target, 
            IEnumerable<SourceTargetUserMapping> userMappings,
            CancellationToken token)
        {
            // A null list is treated as no corrections, so the filter below always has a sequence
            // to work on.
            userMappings ??= Enumerable.Empty<SourceTargetUserMapping>();

            var performanceLogger = _logger.GetPerformanceLogger(nameof(GetSchemaMatchingFromServerAsync));
            performanceLogger.StepStart("CALL SERVER");
        
            // Only corrections that name a new target are sent; "None" choices stay persisted but
            // are left out of the request.
            var serverMatchingContext = new ServerSchemaMatchingContext(
                source, target, userMappings.Where(u => u.NewTarget != null));
            var payload = serverMatchingContext.ToPayload();
            HttpResponseMessage response;
            // If the POST throws, the payload is stored through persistence before the exception
            // is rethrown.
            try
            {
                response = await _httpClient.PostJsonAsync(payload, endpoint: "schemaMatching", token);
            }
            catch
            {
                await _persistenceService.SaveFailedSchemaMatchingServiceAsync(payload);
                throw;
            }
            
            // The response body is read and parsed without a status check here; the rows are then
            // resolved against the keys that were sent.
            var serverPrediction =
                JsonConvert.DeserializeObject<SchemaMatchingPrediction>(await response.Content.ReadAsStringAsync());
            var schemaMatching = serverMatchingContext.ToSchemaMatching(serverPrediction);
            performanceLogger.StepEnd("CALL SERVER");
            return schemaMatching;
        }

        /// <summary>
        /// Collects every mapping whose source element has a non-empty Transformation and sends
        /// them in one batch. When there are none it returns before touching the transformer. Each
        /// mapping whose source element is a key in the result gets the transformed element in its
        /// place; the rest keep theirs.
        /// </summary>
        private static async Task ApplyTransformations(
            ISchemaElementValueTransformer schemaElementValueTransformer,
            SchemaMatching schema,
            CancellationToken token)
        {
            var transformations = schema.Mappings
                .Where(f => !string.IsNullOrEmpty(f.SourceElement?.Transformation))
                .Select(f => new SchemaElementTransformation(f.SourceElement, f.SourceElement.Transformation))
                .ToArray();

            if (transformations.Length == 0)
            {
                return;
            }
        
            var transformedSource = await schemaElementValueTransformer.TransformElementsAsync(transformations, token);
            foreach (var mapping in schema.Mappings.Where(m => m.SourceElement != null))
            {
                if (transformedSource.TryGetValue(mapping.SourceElement, out var newSource))
                {
                    mapping.SourceElement = newSource;
                }
            }
        }

        /// <summary>
        /// Decides locally, without the server, when the answer is clear: false for a null schema
        /// or an unstructured source. An empty Excel or Google Sheet destination with a non-empty
        /// source, or an unstructured destination, gives an empty matching. One element on each
        /// side gives a direct index-based pairing, e.g. a single "Name" column to a single "Full
        /// name" column. Any other case returns false.
        /// </summary>
        public bool TryInferSchemaMatching(
            Schema sourceSchema,
            Schema destinationSchema,
            out SchemaMatching matching)
        {
            matching = null;
            if (sourceSchema is null || destinationSchema is null)
            {
                return false;
            }

            if (sourceSchema.IsUnstructured()) // shortcut when nothing useful to infer
            {
                return false;
            }

            if (destinationSchema.Technology == DetectionType.Excel &&
                destinationSchema.IsEmpty &&
                !sourceSchema.IsEmptySchema(isSource: true))
            {
                // shortcut - we know for sure we have an empty destination schema and 
                // the source schema is not empty
                matching = SchemaMatching.CreateEmptyMatching(sourceSchema, destinationSchema);
            }
            else if (destinationSchema.Technology == DetectionType.GoogleSheet &&
                     destinationSchema.IsEmpty &&
                     !sourceSchema.IsEmptySchema(isSource: true))
            {
                matching = SchemaMatching.CreateEmptyMatching(sourceSchema, destinationSchema);
            }
            else if (destinationSchema.IsUnstructured())
            {
                // destination schema is unstructured, return empty matching
                matching = SchemaMatching.CreateEmptyMatching(sourceSchema, destinationSchema);
            }            
            else if (sourceSchema.GetElements().Count() == 1 &&
                     destinationSchema.GetElements().Count() == 1)
            {
                // both schemas have a single element, there's no reason to call the server
                matching = SchemaMatching.CreateDirectMatching(sourceSchema, destinationSchema, DirectMatchingType.ByIndex);
            }

            return matching != null;
        }

        /// <summary>
        /// Holds the service's "predictions" array; each row is read as [sourceKey, targetKey,
        /// score] in ToSchemaMatching.
        /// </summary>
        private class SchemaMatchingPrediction
        {
            [JsonProperty("predictions")]
            public object[][] RawPredictions { get; set; }
        }

        /// <summary>
        /// Keeps one request's schemas and key dictionaries together, so the keys sent in the
        /// payload are the same ones used to resolve the reply.
        /// </summary>
        private class ServerSchemaMatchingContext
        {
            // [sourceKeys, destinationKeys, mappings]
            private readonly Schema _source;
            private readonly Schema _destination;
            private readonly IEnumerable<SourceTargetUserMapping> _userMappings;
            /// <summary>
            /// Unique string keys mapped to elements, built once from each schema's elements.
            /// </summary>
            private readonly IDictionary<string, ISchemaElement> _sourceElementMappings;
            private readonly IDictionary<string, ISchemaElement> _destinationElementMappings;

            public ServerSchemaMatchingContext(
                Schema source,
                Schema destination,
                IEnumerable<SourceTargetUserMapping> userMappings)
            {
                _source = source;
                _destination = destination;
                _userMappings = userMappings;

                _sourceElementMappings = _source.GetElements().GetUniqueKeys();
                _destinationElementMappings = _destination.GetElements().GetUniqueKeys();
            }

            /// <summary>
            /// Serializes compact JSON with sourceKeys and destinationKeys as arrays of {key}
            /// objects and mappings as {sourceKey, newDestination} pairs from the user corrections.
            /// </summary>
            public string ToPayload()
            {
                var mappings = _userMappings.Select(m => new { sourceKey = m.Source, newDestination = m.NewTarget }).ToArray();

                return new
                    {
                        sourceKeys = _sourceElementMappings.Keys.Select(k => new { key = k }).ToArray(),
                        destinationKeys = _destinationElementMappings.Keys.Select(k => new { key = k }).ToArray(),
                        mappings,
                    }
                    .ToJson(Formatting.None);
            }

            /// <summary>
            /// Turns each prediction row into a SchemaMatchingElement. A key the server returns
            /// that is not in the dictionaries makes the indexer throw. Origin is left for the
            /// caller to set.
            /// </summary>
            public SchemaMatching ToSchemaMatching(SchemaMatchingPrediction serverPrediction)
            {
                return new SchemaMatching
                    {
                        Mappings = serverPrediction.RawPredictions.Select(o =>
                        {
                            // A row such as ["col_a", "col_b", 0.92] gives a mapping with Score
                            // 0.92 from the source element stored under "col_a" to the destination
                            // element under "col_b".
                            var (sourceKey, targetKey) = ((string)o[0], (string)o[1]);
                            return new SchemaMatchingElement
                            {
                                Score = (double)o[2],
                                SourceElement = _sourceElementMappings[sourceKey],
                                TargetElement = _destinationElementMappings[targetKey],
                            };
                        }).ToArray(),
                        SourceSchema = _source,
                        TargetSchema = _destination,
                    };
            }
        }
    }
}
