/*
 * Answers which option best matches a value by checking an in-memory cache, then a persisted
 * store, and only then posting to the value matching endpoint. Requests are first cleaned of blank
 * options, so the cache key is the same request that gets sent. Non-empty server answers are
 * written to both the memory cache and the persistence service. A persisted hit is copied into
 * memory so that later lookups skip the store.
 */
namespace UiPath.Semantic.Activities.Services
{
    using UiPath.Semantic.Activities.Models.Caching;
    using UiPath.Semantic.Activities.Models;
    using UiPath.Semantic.Activities.Services.Contracts;
    using UiPath.Semantic.Activities.Extensions;
    using UiPath.UIAutomationNext.Logger;
    using System.Threading;

    internal class ValueMatchingService: IValueMatchingService
    {
        /// <summary>
        /// Shape of the server's JSON reply; only Result is read.
        /// </summary>
        private record ValueMatchingResponse
        {
            public string Result { get; set; }
            public string Error { get; set; }
            public double ResponseTime { get; set; }
        }

        /// <summary>
        /// Per-instance memory cache keyed by request, built with RemoveOldItemsPolicy(512); it is
        /// consulted before the persistence service.
        /// </summary>
        private readonly ConcurrentCache<ValueMatchingRequest, string> _cache = new (new RemoveOldItemsPolicy<ValueMatchingRequest>(512));
        private readonly IPersistenceService _persistenceService;
        private readonly IHttpClient _httpClient;
        private readonly ITaggedLogger _logger;

        public ValueMatchingService(
            IHttpClientBuilder clientBuilder,
            IPersistenceService persistenceService,
            ITaggedLoggerFactory loggerFactory)
        {
            _httpClient = clientBuilder.Create("ValueMatching");
            _persistenceService = persistenceService;
            _logger = loggerFactory.Create<ValueMatchingService>();
        }

        public async Task<string> GetAsync(ValueMatchingRequest request, CancellationToken token)
        {
            _logger.Verbose?.Write("GetAsync ::: value is " + request.Value);
            // Cleaning happens before the lookup, so options ["a", " ", "b"] are looked up, posted
            // and cached as ["a", "b"].
            request = CleanRequest(request);
            var cached = await GetCachedAsync(request);
            if (cached != null)
            {
                _logger.Verbose?.Write("GetAsync ::: CACHED response is " + cached);

                return cached;
            }

            var response = await _httpClient.PostAsJsonAsync<ValueMatchingResponse>(request, "valueMatching", token);
            var result = response?.Result;
            _logger.Verbose?.Write("GetAsync ::: SERVER response is " + result);

            // A null or empty result is not cached, so the same request reaches the server again
            // next time.
            if (string.IsNullOrEmpty(result))
            {
                return null;
            }

            await AddToCacheAsync(request, result);
            return result;
        }

        private async Task<string> GetCachedAsync(ValueMatchingRequest request)
        {
            if (_cache.TryGetValue(request, out var cached))
            {
                return cached;
            }

            var persisted = await _persistenceService.GetValueMatchingAsync(request);
            if (persisted != null)
            {
                _cache.AddOrUpdate(request, persisted);
            }

            return persisted;
        }

        private async Task AddToCacheAsync(ValueMatchingRequest request, string result)
        {
            _logger.Verbose?.Write("AddToCacheAsync ::: value: " + request.Value);
            _cache.AddOrUpdate(request, result);
            await _persistenceService.SaveValueMatchingAsync(request, result);
        }

        private static ValueMatchingRequest CleanRequest(ValueMatchingRequest request)
        {
            // Null options pass through unchanged; a copy is made only when at least one option is
            // null, empty or whitespace.
            if (request.Options == null)
            {
                return request;
            }

            if (request.Options.Any(string.IsNullOrWhiteSpace))
            {
                return request.Clone(options: request.Options.Where(opt => !string.IsNullOrWhiteSpace(opt)).ToArray());
            }

            return request;
        }
    }
}
