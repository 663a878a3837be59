using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.Semantic.Activities.Services
{
    /// <summary>
    /// Fallback config service: one lazily created default Config, with debug mode and execution
    /// cache always off.
    /// </summary>
    internal class DefaultConfigService : IConfigService
    {
        private Config? _config;

        public Config Get()
        {
            // Created on first call and reused afterwards, so callers share one instance.
            return _config ?? (_config = new Config());
        }

        /// <summary>
        /// The default config with the given JSON joined into a copy of it; the default itself stays as it is.
        /// </summary>
        public Config MergeWith(string jsonConfig)
        {
            var merged = Newtonsoft.Json.JsonConvert.DeserializeObject<Config>(Newtonsoft.Json.JsonConvert.SerializeObject(Get()));
            if (!string.IsNullOrWhiteSpace(jsonConfig))
            {
                Newtonsoft.Json.JsonConvert.PopulateObject(jsonConfig, merged);
            }
            return merged;
        }

        /// <summary>
        /// Nothing to reload for the in-memory default.
        /// </summary>
        public void Refresh()
        {
        }

        public bool IsDebugModeEnabled => false;
        public bool IsExecutionCacheEnabled => false;
    }
}
