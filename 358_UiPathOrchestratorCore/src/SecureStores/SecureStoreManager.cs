/*
 * Keeps a registry of secure store plugins, keyed by the identifier each store reports through
 * GetStoreInfo. Registering a store first initializes it with the app settings found under its own
 * configuration prefix, then adds it. After that, callers can list the registered identifiers or
 * fetch a store by identifier. A store that is not registered is simply absent from both lookups.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Castle.Core.Logging;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Extensibility.SecureStores;
using UiPath.Orchestrator.Resources.Server;

namespace UiPath.Orchestrator.Core.SecureStores
{
    public class SecureStoreManager : ISecureStoreManager
    {
        private readonly IDictionary<string, ISecureStore> _secureStores;
        private readonly ILogger _logger;
        private readonly ISettingsProvider _settingsProvider;

        public ILogger Logger { get; set; } = NullLogger.Instance;

        public SecureStoreManager(ILogger logger, ISettingsProvider settingsProvider)
        {
            _secureStores = new ConcurrentDictionary<string, ISecureStore>();
            _logger = logger;
            _settingsProvider = settingsProvider;
        }

        public void RegisterSecureStore(ISecureStore secureStore)
        {
            var infos = secureStore.GetStoreInfo();

            // A second store with an identifier that is already registered is logged as an error
            // and dropped without being initialized. The first store stays registered.
            if (_secureStores.ContainsKey(infos.Identifier))
            {
                _logger.Error(string.Format(Resource.PluginAlreadyRegistered, infos.Identifier));
                return;
            }

            secureStore.Initialize(GetConfiguration(infos.Identifier));

            _secureStores.Add(infos.Identifier, secureStore);
        }

        public IEnumerable<string> GetAvailableSecureStoreTypes()
        {
            return _secureStores.Keys;
        }

        public bool TryGetSecureStore(string identifier, out ISecureStore secureStore)
        {
            return _secureStores.TryGetValue(identifier, out secureStore);
        }
        
        private Dictionary<string, string> GetConfiguration(string identifier)
        {
            // For identifier X, a setting Plugins.SecureStores.X.Path = v becomes the entry Path =
            // v. The prefix match is case-sensitive, and settings under other identifiers are left
            // out.
            var prefix = $"Plugins.SecureStores.{identifier}.";

            return _settingsProvider
                .GetAppSettings()
                .Where(kv => kv.Key.StartsWith(prefix, StringComparison.InvariantCulture))
                .ToDictionary(kv => kv.Key.Substring(prefix.Length), kv => kv.Value);
        }
    }
}
