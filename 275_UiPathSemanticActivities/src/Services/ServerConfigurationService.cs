/*
 * Supplies server configuration sections keyed by ServerConfigurationKey. LoadAsync fetches the
 * whole set once, decrypts it and keeps it. GetAsync serves each key through its own cache that
 * expires after one hour. That cache's loader first reads the loaded set, and only when the value
 * is missing does it request the per-key endpoint. Errors are sent to telemetry instead of being
 * thrown, so callers receive null.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Attributes;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Services;

namespace UiPath.Semantic.Activities.Services
{
    internal class ServerConfigurationService : IServerConfigurationService
    {
        private readonly IHttpClient _httpClient;
        private readonly ITelemetryService _telemetryService;
        private readonly ConcurrentDictionary<ServerConfigurationKey, ICacheWithExpiration> _configurationCache;

        private ServerConfigurations _serverConfigurations;

        public ServerConfigurationService(IHttpClientBuilder clientBuilder, ITelemetryService telemetryService)
        {
            _httpClient = clientBuilder.Create(nameof(ServerConfigurationService));
            // Non-critical operation, don't attempt to fetch auth token
            if (_httpClient != null)
            {
                _httpClient.RequiresAuthentication = false;
            }
            _telemetryService = telemetryService;
            _configurationCache = new ConcurrentDictionary<ServerConfigurationKey, ICacheWithExpiration>();
        }

        public void Initialize(bool isIntegratedMode)
        {
            if (_httpClient != null)
            {
                // After Initialize(true), requests are sent with authentication; the constructor
                // leaves it off until then.
                _httpClient.RequiresAuthentication = isIntegratedMode;
            }
        }

        public async Task LoadAsync()
        {
            try
            {
                var serverConfigurations = await _httpClient.GetAsync<ServerConfigurations>("configuration", CancellationToken.None);
                // If this fails, _serverConfigurations keeps its prior value (null if never
                // loaded) and the exception goes to telemetry without being awaited.
                _serverConfigurations = serverConfigurations.Decrypt();
            }
            catch (System.Exception ex)
            {
                _telemetryService.SendExceptionAsync(ex).DoNotAwait();
            }
        }

        public async Task<T> GetAsync<T>(ServerConfigurationKey key, CancellationToken token) where T : class
        {
            try
            {
                // GetOrAdd keeps one cache per key with a 3,600,000 ms (one-hour) lifetime, so the
                // first T requested for a key fixes that cache's type. The cache result is cast to
                // Task<object>. Any exception, including from that cast, ends in the catch, and
                // "as T" yields null on a type mismatch.
                var configuration = await (Task<object>)_configurationCache.GetOrAdd(key, k => new CacheWithExpiration<T>(tkn => GetFromServerAsync<T>(k, tkn), (int)TimeSpan.FromHours(1).TotalMilliseconds)).GetAsync(token);
                return configuration as T;
            }
            catch (System.Exception ex)
            {
                _telemetryService.SendExceptionAsync(ex).DoNotAwait();
                return default;
            }
        }

        private async Task<T> GetFromServerAsync<T>(ServerConfigurationKey key, CancellationToken token) where T : class
        {
            // The HTTP request is made only when LoadAsync has not stored a set or the loaded
            // property for the key is null.
            var configuration = GetCached<T>(key);
            if (configuration != null)
            {
                return configuration;
            }

            var serverConfigurations = await _httpClient.GetAsync<ServerConfigurations>($"configuration/{key}", token);
            return Get<T>(serverConfigurations, key).Decrypt();
        }

        private T GetCached<T>(ServerConfigurationKey key) where T : class
        {
            return Get<T>(_serverConfigurations, key);
        }

        /// <summary>
        /// Reflection finds the first public instance property whose ServerConfigAttribute key
        /// matches, and returns its value as T. A null set returns null before the lookup. An
        /// unmarked key throws InvalidOperationException, which GetAsync catches.
        /// </summary>
        private static T Get<T>(ServerConfigurations configurations, ServerConfigurationKey key) where T : class
        {
            if (configurations == null)
            {
                return default;
            }

            var configurationProperty = typeof(ServerConfigurations).GetProperties(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(p =>
            {
                var attribute = p.GetCustomAttribute<ServerConfigAttribute>();
                if (attribute is null)
                {
                    return false;
                }

                return attribute.Key == key;
            });

            if (configurationProperty is not null)
            {
                return configurationProperty.GetValue(configurations) as T;
            }
            throw new System.InvalidOperationException($"No property marked with ServerConfigAttribute found for key {key}");
        }

    }
}
